using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The page a report prints on: paper size, margins and orientation.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class PageSettings : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "PageSettings"
   , DataTypeKind.Regular
   , typeof(PageSettings)
   , typeof(DataObject)
   , null
   , t => new PageSettings()
   , LoadTypeMembers
   , null);
  public PageSettings()
  {
   this.PaperSize = new PaperSize();
   this.Margin = new Margin();
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(PaperSizeProperty);
   collection.Add(MarginProperty);
   collection.Add(LandscapeProperty);
  }
  public static readonly DataProperty PaperSizeProperty = DataProperty.Create(DataTypeInstance, "PaperSize", typeof(PaperSize), null, DataPropertyFlags.None);
  public static readonly DataProperty MarginProperty = DataProperty.Create(DataTypeInstance, "Margin", typeof(Margin), null, DataPropertyFlags.None);
  public static readonly DataProperty LandscapeProperty = DataProperty.Create(DataTypeInstance, "Landscape", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   if (_paperSize != null)
   {
    writer.WriteDataObject(PaperSizeProperty, _paperSize);
   }
   if (_margin != null)
   {
    writer.WriteDataObject(MarginProperty, _margin);
   }
   writer.WriteBool(LandscapeProperty, _landscape);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, MarginProperty)) return Margin;
    break;
   case 9:
    if (ReferenceEquals(prop, PaperSizeProperty)) return PaperSize;
    if (ReferenceEquals(prop, LandscapeProperty)) return Landscape;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, MarginProperty)) { Margin = ((Margin)value); return; }
    break;
   case 9:
    if (ReferenceEquals(prop, PaperSizeProperty)) { PaperSize = ((PaperSize)value); return; }
    if (ReferenceEquals(prop, LandscapeProperty)) { Landscape = ((bool)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public PaperSize PaperSize
  {
   get { return _paperSize; }
   set
   {
    if (_paperSize != value)
    {
     DataObjectImpl.SetValue(this, PaperSizeProperty, value, null, ref _paperSize);
    }
   }
  }

  public Margin Margin
  {
   get { return _margin; }
   set
   {
    if (_margin != value)
    {
     DataObjectImpl.SetValue(this, MarginProperty, value, null, ref _margin);
    }
   }
  }

  public bool Landscape
  {
   get { return _landscape; }
   set
   {
    if (_landscape != value)
    {
     DataObjectImpl.SetValue(this, LandscapeProperty, value, null, ref _landscape);
    }
   }
  }

  private PaperSize _paperSize;
  private Margin _margin;
  private bool _landscape;

  /// <summary>
  /// The page width as printed: the paper height in landscape.
  /// </summary>
  public Measure OrientedWidth
  {
   get { return this.Landscape ? this.PaperSize.Height : this.PaperSize.Width; }
  }
  /// <summary>
  /// The page height as printed: the paper width in landscape.
  /// </summary>
  public Measure OrientedHeight
  {
   get { return this.Landscape ? this.PaperSize.Width : this.PaperSize.Height; }
  }
 } // class PageSettings

} // namespace Synetors.Reports
