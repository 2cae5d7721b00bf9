/*
 * Holds the rendered form of a report image: where it loads its picture from and its box styles,
 * kept as a data object whose members are registered in a static DataType. The constructor that
 * takes a definition image copies values from it and keeps a reference to it, which
 * RelatedReportItem hands to the base class. Each property setter skips unchanged values and
 * otherwise stores through DataObjectImpl.SetValue. GetValue and SetValue map a DataProperty to
 * its property by name length and identity, and pass any other property to the base class.
 * WriteValues writes this type's values and then the base class's.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered image: where its picture comes from (embedded
    /// image name, url or bytes) and its box styles.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Image : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Declared before the DataProperty fields because static fields initialize in textual order and
  /// each of them passes this instance to DataProperty.Create. The factory lambda uses the
  /// parameterless constructor, so an instance made through the type has no definition image until
  /// RelatedImage is set.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Image"
   , DataTypeKind.Value
   , typeof(Image)
   , typeof(ReportItem)
    , null
   , t => new Image()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Copies visibility, the embedded image name, sizing and styles from the definition image.
  /// </summary>
  public Image(Synetors.Reports.Image imageDef)
  {
   // Kept by reference for RelatedReportItem. ImageName is the only picture source copied here;
   // ImageUrl and ImageBytes stay null until something sets them.
   RelatedImage = imageDef;
   // Overwrites the true that Initialize set, because the base constructor runs before this body.
   Visible = imageDef.Visible;
   ImageName = imageDef.ImageName;
   Sizing = imageDef.Sizing;
   Background = imageDef.Background;
   BorderColor = imageDef.BorderColor;
   BorderThickness = imageDef.BorderThickness;
   Padding = imageDef.Padding;
  }
  /// <summary>
  /// Reads the backing field directly; it is the same reference the RelatedImage property returns.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedImage; } }
  /// <summary>
  /// True when the image has bytes, a url or an image name to load its picture from.
  /// </summary>
  public bool HasImageSet
  {
   // Any one source is enough, and bytes are checked first. An empty byte array counts as set, but
   // an empty url or name does not. For example, ImageName "" with no url and no bytes gives
   // false.
   get { return ImageBytes != null || !string.IsNullOrEmpty(ImageUrl) || !string.IsNullOrEmpty(ImageName); }
  }
  public Image()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // Capacity 9 matches the nine members added below, so the two must change together when a
   // member is added.
   collection.Capacity = 9;
   collection.Add(ImageNameProperty);
   collection.Add(ImageUrlProperty);
   collection.Add(ImageBytesProperty);
   collection.Add(SizingProperty);
   collection.Add(BackgroundProperty);
   collection.Add(BorderColorProperty);
   collection.Add(BorderThicknessProperty);
   collection.Add(PaddingProperty);
   collection.Add(RelatedImageProperty);
  }
  /// <summary>
  /// Registered defaults are null for the strings and bytes, FitProportional for Sizing, and a
  /// default Color or Thickness for the style values.
  /// </summary>
  public static readonly DataProperty ImageNameProperty = DataProperty.Create(DataTypeInstance, "ImageName", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty ImageUrlProperty = DataProperty.Create(DataTypeInstance, "ImageUrl", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty ImageBytesProperty = DataProperty.Create(DataTypeInstance, "ImageBytes", typeof(byte[]), null, default(DataPropertyFlags));
  public static readonly DataProperty SizingProperty = DataProperty.Create(DataTypeInstance, "Sizing", ImageSizingDataType.Instance, Synetors.Reports.ImageSizing.FitProportional, default(DataPropertyFlags));
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), default(Thickness), default(DataPropertyFlags));
  public static readonly DataProperty PaddingProperty = DataProperty.Create(DataTypeInstance, "Padding", typeof(Thickness), default(Thickness), default(DataPropertyFlags));
  /// <summary>
  /// Flagged NotSetParent, unlike the value properties, and given a shallow clone rule in the
  /// static constructor.
  /// </summary>
  public static readonly DataProperty RelatedImageProperty = DataProperty.Create(DataTypeInstance, "RelatedImage", typeof(Synetors.Reports.Image), null, DataPropertyFlags.NotSetParent);
  /// <summary>
  /// Runs after every static field initializer, so RelatedImageProperty already exists when its
  /// metadata is attached.
  /// </summary>
  static Image()
  {
   // The definition item is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedImageProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // The url and name strings are written even when null. ImageBytes is the only value skipped
   // when null, so an image without bytes writes no ImageBytes entry.
   writer.WriteString(ImageNameProperty, _imageName);
   writer.WriteString(ImageUrlProperty, _imageUrl);
   if (_imageBytes != null)
   {
    writer.WriteByteArray(ImageBytesProperty, _imageBytes);
   }
   // The enum is written as its int value, together with the flags of its data type.
   writer.WriteEnum(SizingProperty, (int)_sizing, ImageSizingDataType.Instance.Flags);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   writer.WriteObject(PaddingProperty, _padding);
   writer.WriteDataObject(RelatedImageProperty, _relatedImage);
   // The base values follow this type's own.
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // The name length narrows the candidates, and ReferenceEquals then picks this type's own
   // DataProperty objects. For example, ImageBytesProperty has a 10-character name, so case 10
   // compares it with ImageBytesProperty and returns ImageBytes. A property of another type whose
   // name is also 10 characters fails both tests and reaches the base.
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, SizingProperty)) return Sizing;			break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) return Padding;			break;
   case 8:
    if (ReferenceEquals(prop, ImageUrlProperty)) return ImageUrl;			break;
   case 9:
    if (ReferenceEquals(prop, ImageNameProperty)) return ImageName;			break;
   case 10:
    if (ReferenceEquals(prop, ImageBytesProperty)) return ImageBytes;
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;			break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;			break;
   case 12:
    if (ReferenceEquals(prop, RelatedImageProperty)) return RelatedImage;			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;			break;
   }
   // Reached for ReportItem's properties and for any property not declared in this class.
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   // Uses the same dispatch as GetValue, and each value goes through the public setter, so its
   // change check applies. A null passed for a value-typed property such as Sizing fails at its
   // cast.
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, SizingProperty)) { Sizing = ((ImageSizing)value); return; }			break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) { Padding = ((Thickness)value); return; }			break;
   case 8:
    if (ReferenceEquals(prop, ImageUrlProperty)) { ImageUrl = ((string)value); return; }			break;
   case 9:
    if (ReferenceEquals(prop, ImageNameProperty)) { ImageName = ((string)value); return; }			break;
   case 10:
    if (ReferenceEquals(prop, ImageBytesProperty)) { ImageBytes = ((byte[])value); return; }
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }			break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, RelatedImageProperty)) { RelatedImage = ((Synetors.Reports.Image)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public string ImageName
  {
   get { return _imageName; }
   set
   {
   	// String != compares contents, so assigning an equal string never reaches
   	// DataObjectImpl.SetValue.
   	if(_imageName != value)
   	{
   		DataObjectImpl.SetValue(this, ImageNameProperty, value, null, ref _imageName);
   	}
   }
  }
  public string ImageUrl
  {
   get { return _imageUrl; }
   set
   {
   	if(_imageUrl != value)
   	{
   		DataObjectImpl.SetValue(this, ImageUrlProperty, value, null, ref _imageUrl);
   	}
   }
  }
  public byte[] ImageBytes
  {
   get { return _imageBytes; }
   set
   {
   	// On byte[], != compares references, so a new array holding the same bytes still counts as a
   	// change and is stored.
   	if(_imageBytes != value)
   	{
   		DataObjectImpl.SetValue(this, ImageBytesProperty, value, null, ref _imageBytes);
   	}
   }
  }
  public ImageSizing Sizing
  {
   get { return _sizing; }
   set
   {
   	if(_sizing != value)
   	{
   		DataObjectImpl.SetValue(this, SizingProperty, value, null, ref _sizing);
   	}
   }
  }
  public Color Background
  {
   get { return _background; }
   set
   {
   	// Colors and thicknesses are compared with static Equals rather than !=.
   	if(!Equals(_background, value))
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
   	if(!Equals(_borderColor, value))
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
   	if(!Equals(_borderThickness, value))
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
   	if(!Equals(_padding, value))
   	{
   		DataObjectImpl.SetValue(this, PaddingProperty, value, null, ref _padding);
   	}
   }
  }
  public Synetors.Reports.Image RelatedImage
  {
   get { return _relatedImage; }
   set
   {
   	if(_relatedImage != value)
   	{
   		// The definition image is stored with SetDataObjectValue rather than SetValue.
   		DataObjectImpl.SetDataObjectValue(this, RelatedImageProperty, value, null, ref _relatedImage);
   	}
   }
  }
  private string _imageName;
  private string _imageUrl;
  private byte[] _imageBytes;
  private ImageSizing _sizing;
  private Color _background;
  private Color _borderColor;
  private Thickness _borderThickness;
  private Thickness _padding;
  private Synetors.Reports.Image _relatedImage;
 } // class Image

} // namespace Synetors.Reports.Instance
