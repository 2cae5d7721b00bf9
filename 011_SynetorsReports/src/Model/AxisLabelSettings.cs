using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// How the labels of a chart axis look and where they stand. An empty colour leaves the chart's own colour in place.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class AxisLabelSettings : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "AxisLabelSettings"
   , DataTypeKind.Regular
   , typeof(AxisLabelSettings)
   , typeof(DataObject)
   , null
   , t => new AxisLabelSettings()
   , LoadTypeMembers
   , null);
  public AxisLabelSettings()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 15;
   collection.Add(AngleProperty);
   collection.Add(ExtentProperty);
   collection.Add(FontFamilyProperty);
   collection.Add(FontSizeProperty);
   collection.Add(FontStyleProperty);
   collection.Add(FontWeightProperty);
   collection.Add(ForegroundProperty);
   collection.Add(LocationProperty);
   collection.Add(OpacityProperty);
   collection.Add(OpacityMaskProperty);
   collection.Add(PaddingProperty);
   collection.Add(TextDecorationProperty);
   collection.Add(HorizontalTextAlignmentProperty);
   collection.Add(VerticalTextAlignmentProperty);
   collection.Add(VisibleProperty);
  }
  public static readonly DataProperty AngleProperty = DataProperty.Create(DataTypeInstance, "Angle", typeof(double), 0d, DataPropertyFlags.None);
  public static readonly DataProperty ExtentProperty = DataProperty.Create(DataTypeInstance, "Extent", MeasureDataType.Instance, new Measure(35d, Unit.Pixels), DataPropertyFlags.None);
  public static readonly DataProperty FontFamilyProperty = DataProperty.Create(DataTypeInstance, "FontFamily", typeof(string), "Arial", DataPropertyFlags.None);
  public static readonly DataProperty FontSizeProperty = DataProperty.Create(DataTypeInstance, "FontSize", MeasureDataType.Instance, new Measure(10d, Unit.Points), DataPropertyFlags.None);
  public static readonly DataProperty FontStyleProperty = DataProperty.Create(DataTypeInstance, "FontStyle", FontStyleDataType.Instance, default(FontStyle), DataPropertyFlags.None);
  public static readonly DataProperty FontWeightProperty = DataProperty.Create(DataTypeInstance, "FontWeight", FontWeightDataType.Instance, default(FontWeight), DataPropertyFlags.None);
  public static readonly DataProperty ForegroundProperty = DataProperty.Create(DataTypeInstance, "Foreground", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public static readonly DataProperty LocationProperty = DataProperty.Create(DataTypeInstance, "Location", AxisLabelsLocationDataType.Instance, default(AxisLabelsLocation), DataPropertyFlags.None);
  public static readonly DataProperty OpacityProperty = DataProperty.Create(DataTypeInstance, "Opacity", typeof(double), 1d, DataPropertyFlags.None);
  public static readonly DataProperty OpacityMaskProperty = DataProperty.Create(DataTypeInstance, "OpacityMask", ColorDataType.Instance, default(Color), DataPropertyFlags.None);
  public static readonly DataProperty PaddingProperty = DataProperty.Create(DataTypeInstance, "Padding", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty TextDecorationProperty = DataProperty.Create(DataTypeInstance, "TextDecoration", TextDecorationDataType.Instance, default(TextDecoration), DataPropertyFlags.None);
  public static readonly DataProperty HorizontalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "HorizontalTextAlignment", TextAlignDataType.Instance, default(TextAlign), DataPropertyFlags.None);
  public static readonly DataProperty VerticalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "VerticalTextAlignment", VerticalAlignDataType.Instance, default(VerticalAlign), DataPropertyFlags.None);
  public static readonly DataProperty VisibleProperty = DataProperty.Create(DataTypeInstance, "Visible", typeof(bool), true, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteDouble(AngleProperty, _angle);
   writer.WriteObject(ExtentProperty, _extent);
   writer.WriteString(FontFamilyProperty, _fontFamily);
   writer.WriteObject(FontSizeProperty, _fontSize);
   writer.WriteEnum(FontStyleProperty, (int)_fontStyle, false);
   writer.WriteEnum(FontWeightProperty, (int)_fontWeight, false);
   writer.WriteObject(ForegroundProperty, _foreground);
   writer.WriteEnum(LocationProperty, (int)_location, false);
   writer.WriteDouble(OpacityProperty, _opacity);
   writer.WriteObject(OpacityMaskProperty, _opacityMask);
   writer.WriteObject(PaddingProperty, _padding);
   writer.WriteEnum(TextDecorationProperty, (int)_textDecoration, false);
   writer.WriteEnum(HorizontalTextAlignmentProperty, (int)_horizontalTextAlignment, false);
   writer.WriteEnum(VerticalTextAlignmentProperty, (int)_verticalTextAlignment, false);
   writer.WriteBool(VisibleProperty, _visible);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, AngleProperty)) return Angle;
    break;
   case 6:
    if (ReferenceEquals(prop, ExtentProperty)) return Extent;
    break;
   case 7:
    if (ReferenceEquals(prop, OpacityProperty)) return Opacity;
    if (ReferenceEquals(prop, PaddingProperty)) return Padding;
    if (ReferenceEquals(prop, VisibleProperty)) return Visible;
    break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) return FontSize;
    if (ReferenceEquals(prop, LocationProperty)) return Location;
    break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) return FontStyle;
    break;
   case 10:
    if (ReferenceEquals(prop, FontFamilyProperty)) return FontFamily;
    if (ReferenceEquals(prop, FontWeightProperty)) return FontWeight;
    if (ReferenceEquals(prop, ForegroundProperty)) return Foreground;
    break;
   case 11:
    if (ReferenceEquals(prop, OpacityMaskProperty)) return OpacityMask;
    break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) return TextDecoration;
    break;
   case 21:
    if (ReferenceEquals(prop, VerticalTextAlignmentProperty)) return VerticalTextAlignment;
    break;
   case 23:
    if (ReferenceEquals(prop, HorizontalTextAlignmentProperty)) return HorizontalTextAlignment;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, AngleProperty)) { Angle = ((double)value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, ExtentProperty)) { Extent = ((Measure)value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, OpacityProperty)) { Opacity = ((double)value); return; }
    if (ReferenceEquals(prop, PaddingProperty)) { Padding = ((Thickness)value); return; }
    if (ReferenceEquals(prop, VisibleProperty)) { Visible = ((bool)value); return; }
    break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) { FontSize = ((Measure)value); return; }
    if (ReferenceEquals(prop, LocationProperty)) { Location = ((AxisLabelsLocation)value); return; }
    break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) { FontStyle = ((FontStyle)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, FontFamilyProperty)) { FontFamily = ((string)value); return; }
    if (ReferenceEquals(prop, FontWeightProperty)) { FontWeight = ((FontWeight)value); return; }
    if (ReferenceEquals(prop, ForegroundProperty)) { Foreground = ((Color)value); return; }
    break;
   case 11:
    if (ReferenceEquals(prop, OpacityMaskProperty)) { OpacityMask = ((Color)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) { TextDecoration = ((TextDecoration)value); return; }
    break;
   case 21:
    if (ReferenceEquals(prop, VerticalTextAlignmentProperty)) { VerticalTextAlignment = ((VerticalAlign)value); return; }
    break;
   case 23:
    if (ReferenceEquals(prop, HorizontalTextAlignmentProperty)) { HorizontalTextAlignment = ((TextAlign)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public double Angle
  {
   get { return _angle; }
   set
   {
    if (_angle != value)
    {
     DataObjectImpl.SetValue(this, AngleProperty, value, null, ref _angle);
    }
   }
  }

  public Measure Extent
  {
   get { return _extent; }
   set
   {
    if (_extent != value)
    {
     DataObjectImpl.SetValue(this, ExtentProperty, value, null, ref _extent);
    }
   }
  }

  public string FontFamily
  {
   get { return _fontFamily; }
   set
   {
    if (_fontFamily != value)
    {
     DataObjectImpl.SetValue(this, FontFamilyProperty, value, null, ref _fontFamily);
    }
   }
  }

  public Measure FontSize
  {
   get { return _fontSize; }
   set
   {
    if (_fontSize != value)
    {
     DataObjectImpl.SetValue(this, FontSizeProperty, value, null, ref _fontSize);
    }
   }
  }

  public FontStyle FontStyle
  {
   get { return _fontStyle; }
   set
   {
    if (_fontStyle != value)
    {
     DataObjectImpl.SetValue(this, FontStyleProperty, value, null, ref _fontStyle);
    }
   }
  }

  public FontWeight FontWeight
  {
   get { return _fontWeight; }
   set
   {
    if (_fontWeight != value)
    {
     DataObjectImpl.SetValue(this, FontWeightProperty, value, null, ref _fontWeight);
    }
   }
  }

  public Color Foreground
  {
   get { return _foreground; }
   set
   {
    if (!Equals(_foreground, value))
    {
     DataObjectImpl.SetValue(this, ForegroundProperty, value, null, ref _foreground);
    }
   }
  }

  public AxisLabelsLocation Location
  {
   get { return _location; }
   set
   {
    if (_location != value)
    {
     DataObjectImpl.SetValue(this, LocationProperty, value, null, ref _location);
    }
   }
  }

  public double Opacity
  {
   get { return _opacity; }
   set
   {
    if (_opacity != value)
    {
     DataObjectImpl.SetValue(this, OpacityProperty, value, null, ref _opacity);
    }
   }
  }

  public Color OpacityMask
  {
   get { return _opacityMask; }
   set
   {
    if (!Equals(_opacityMask, value))
    {
     DataObjectImpl.SetValue(this, OpacityMaskProperty, value, null, ref _opacityMask);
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

  public TextDecoration TextDecoration
  {
   get { return _textDecoration; }
   set
   {
    if (_textDecoration != value)
    {
     DataObjectImpl.SetValue(this, TextDecorationProperty, value, null, ref _textDecoration);
    }
   }
  }

  public TextAlign HorizontalTextAlignment
  {
   get { return _horizontalTextAlignment; }
   set
   {
    if (_horizontalTextAlignment != value)
    {
     DataObjectImpl.SetValue(this, HorizontalTextAlignmentProperty, value, null, ref _horizontalTextAlignment);
    }
   }
  }

  public VerticalAlign VerticalTextAlignment
  {
   get { return _verticalTextAlignment; }
   set
   {
    if (_verticalTextAlignment != value)
    {
     DataObjectImpl.SetValue(this, VerticalTextAlignmentProperty, value, null, ref _verticalTextAlignment);
    }
   }
  }

  public bool Visible
  {
   get { return _visible; }
   set
   {
    if (_visible != value)
    {
     DataObjectImpl.SetValue(this, VisibleProperty, value, null, ref _visible);
    }
   }
  }

  private double _angle;
  private Measure _extent = new Measure(35d, Unit.Pixels);
  private string _fontFamily = "Arial";
  private Measure _fontSize = new Measure(10d, Unit.Points);
  private FontStyle _fontStyle;
  private FontWeight _fontWeight;
  private Color _foreground = default(Color);
  private AxisLabelsLocation _location;
  private double _opacity = 1d;
  private Color _opacityMask = default(Color);
  private Thickness _padding = new Thickness(0d);
  private TextDecoration _textDecoration;
  private TextAlign _horizontalTextAlignment;
  private VerticalAlign _verticalTextAlignment;
  private bool _visible = true;
 } // class AxisLabelSettings

} // namespace Synetors.Reports
