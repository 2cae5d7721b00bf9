using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// Data type of the ImageSizing enumeration, through which 006 saves and loads its values by name.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class ImageSizingDataType
 {
  public static readonly DataEnumType Instance;
  static ImageSizingDataType()
  {
   Instance = new DataEnumType("Synetors.Reports", "ImageSizing", typeof(ImageSizing), t => ImageSizing.FitProportional, false);
   Instance.Values.Capacity = 3;
   Instance.Values.Add(new DataEnumValue("FitProportional", (int)ImageSizing.FitProportional));
   Instance.Values.Add(new DataEnumValue("Fit", (int)ImageSizing.Fit));
   Instance.Values.Add(new DataEnumValue("Clip", (int)ImageSizing.Clip));
  }
 } // class ImageSizingDataType

} // namespace Synetors.Reports
