using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A picture, named by ImageName (an embedded image or an address).
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Image : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Image"
   , DataTypeKind.Regular
   , typeof(Image)
   , typeof(ReportItem)
   , null
   , t => new Image()
   , LoadTypeMembers
   , null);
  public Image()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 7;
   collection.Add(ImageNameProperty);
   collection.Add(BackgroundProperty);
   collection.Add(BorderColorProperty);
   collection.Add(BorderThicknessProperty);
   collection.Add(PaddingProperty);
   collection.Add(SizingProperty);
   collection.Add(KeepTogetherProperty);
  }
  public static readonly DataProperty ImageNameProperty = DataProperty.Create(DataTypeInstance, "ImageName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty PaddingProperty = DataProperty.Create(DataTypeInstance, "Padding", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty SizingProperty = DataProperty.Create(DataTypeInstance, "Sizing", ImageSizingDataType.Instance, default(ImageSizing), DataPropertyFlags.None);
  public static readonly DataProperty KeepTogetherProperty = DataProperty.Create(DataTypeInstance, "KeepTogether", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(ImageNameProperty, _imageName);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   writer.WriteObject(PaddingProperty, _padding);
   writer.WriteEnum(SizingProperty, (int)_sizing, false);
   writer.WriteBool(KeepTogetherProperty, _keepTogether);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, SizingProperty)) return Sizing;
    break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) return Padding;
    break;
   case 9:
    if (ReferenceEquals(prop, ImageNameProperty)) return ImageName;
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) return KeepTogether;
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, SizingProperty)) { Sizing = ((ImageSizing)value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) { Padding = ((Thickness)value); return; }
    break;
   case 9:
    if (ReferenceEquals(prop, ImageNameProperty)) { ImageName = ((string)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) { KeepTogether = ((bool)value); return; }
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string ImageName
  {
   get { return _imageName; }
   set
   {
    if (_imageName != value)
    {
     DataObjectImpl.SetValue(this, ImageNameProperty, value, null, ref _imageName);
    }
   }
  }

  public Color Background
  {
   get { return _background; }
   set
   {
    if (!Equals(_background, value))
    {
     DataObjectImpl.SetValue(this, BackgroundProperty, value, null, ref _background);
    }
   }
  }

  public Color BorderColor
  {
   get { return _borderColor; }
   set
   {
    if (!Equals(_borderColor, value))
    {
     DataObjectImpl.SetValue(this, BorderColorProperty, value, null, ref _borderColor);
    }
   }
  }

  public Thickness BorderThickness
  {
   get { return _borderThickness; }
   set
   {
    if (!Equals(_borderThickness, value))
    {
     DataObjectImpl.SetValue(this, BorderThicknessProperty, value, null, ref _borderThickness);
    }
   }
  }

  public Thickness Padding
  {
   get { return _padding; }
   set
   {
    if (!Equals(_padding, value))
    {
     DataObjectImpl.SetValue(this, PaddingProperty, value, null, ref _padding);
    }
   }
  }

  public ImageSizing Sizing
  {
   get { return _sizing; }
   set
   {
    if (_sizing != value)
    {
     DataObjectImpl.SetValue(this, SizingProperty, value, null, ref _sizing);
    }
   }
  }

  public bool KeepTogether
  {
   get { return _keepTogether; }
   set
   {
    if (_keepTogether != value)
    {
     DataObjectImpl.SetValue(this, KeepTogetherProperty, value, null, ref _keepTogether);
    }
   }
  }

  private string _imageName = string.Empty;
  private Color _background = new Color("Transparent");
  private Color _borderColor = new Color("Black");
  private Thickness _borderThickness = new Thickness(0d);
  private Thickness _padding = new Thickness(0d);
  private ImageSizing _sizing;
  private bool _keepTogether;
 } // class Image

} // namespace Synetors.Reports
