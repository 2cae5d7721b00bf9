using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A text box: text with font, colours, borders and alignment.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Label : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Label"
   , DataTypeKind.Regular
   , typeof(Label)
   , typeof(ReportItem)
   , null
   , t => new Label()
   , LoadTypeMembers
   , null);
  public Label()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 16;
   collection.Add(TextProperty);
   collection.Add(FormatProperty);
   collection.Add(BackgroundProperty);
   collection.Add(ForegroundProperty);
   collection.Add(FontFamilyProperty);
   collection.Add(FontSizeProperty);
   collection.Add(FontStyleProperty);
   collection.Add(FontWeightProperty);
   collection.Add(PaddingProperty);
   collection.Add(BorderColorProperty);
   collection.Add(BorderThicknessProperty);
   collection.Add(CanGrowProperty);
   collection.Add(KeepTogetherProperty);
   collection.Add(HorizontalTextAlignmentProperty);
   collection.Add(VerticalTextAlignmentProperty);
   collection.Add(TextDecorationProperty);
  }
  public static readonly DataProperty TextProperty = DataProperty.Create(DataTypeInstance, "Text", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty FormatProperty = DataProperty.Create(DataTypeInstance, "Format", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public static readonly DataProperty ForegroundProperty = DataProperty.Create(DataTypeInstance, "Foreground", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty FontFamilyProperty = DataProperty.Create(DataTypeInstance, "FontFamily", typeof(string), "Arial", DataPropertyFlags.None);
  public static readonly DataProperty FontSizeProperty = DataProperty.Create(DataTypeInstance, "FontSize", MeasureDataType.Instance, new Measure(10d, Unit.Points), DataPropertyFlags.None);
  public static readonly DataProperty FontStyleProperty = DataProperty.Create(DataTypeInstance, "FontStyle", FontStyleDataType.Instance, default(FontStyle), DataPropertyFlags.None);
  public static readonly DataProperty FontWeightProperty = DataProperty.Create(DataTypeInstance, "FontWeight", FontWeightDataType.Instance, default(FontWeight), DataPropertyFlags.None);
  public static readonly DataProperty PaddingProperty = DataProperty.Create(DataTypeInstance, "Padding", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color("Black"), DataPropertyFlags.None);
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), new Thickness(0d), DataPropertyFlags.None);
  public static readonly DataProperty CanGrowProperty = DataProperty.Create(DataTypeInstance, "CanGrow", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty KeepTogetherProperty = DataProperty.Create(DataTypeInstance, "KeepTogether", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty HorizontalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "HorizontalTextAlignment", TextAlignDataType.Instance, default(TextAlign), DataPropertyFlags.None);
  public static readonly DataProperty VerticalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "VerticalTextAlignment", VerticalAlignDataType.Instance, default(VerticalAlign), DataPropertyFlags.None);
  public static readonly DataProperty TextDecorationProperty = DataProperty.Create(DataTypeInstance, "TextDecoration", TextDecorationDataType.Instance, default(TextDecoration), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(TextProperty, _text);
   writer.WriteString(FormatProperty, _format);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteObject(ForegroundProperty, _foreground);
   writer.WriteString(FontFamilyProperty, _fontFamily);
   writer.WriteObject(FontSizeProperty, _fontSize);
   writer.WriteEnum(FontStyleProperty, (int)_fontStyle, false);
   writer.WriteEnum(FontWeightProperty, (int)_fontWeight, false);
   writer.WriteObject(PaddingProperty, _padding);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   writer.WriteBool(CanGrowProperty, _canGrow);
   writer.WriteBool(KeepTogetherProperty, _keepTogether);
   writer.WriteEnum(HorizontalTextAlignmentProperty, (int)_horizontalTextAlignment, false);
   writer.WriteEnum(VerticalTextAlignmentProperty, (int)_verticalTextAlignment, false);
   writer.WriteEnum(TextDecorationProperty, (int)_textDecoration, false);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, TextProperty)) return Text;
    break;
   case 6:
    if (ReferenceEquals(prop, FormatProperty)) return Format;
    break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) return Padding;
    if (ReferenceEquals(prop, CanGrowProperty)) return CanGrow;
    break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) return FontSize;
    break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) return FontStyle;
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    if (ReferenceEquals(prop, ForegroundProperty)) return Foreground;
    if (ReferenceEquals(prop, FontFamilyProperty)) return FontFamily;
    if (ReferenceEquals(prop, FontWeightProperty)) return FontWeight;
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) return KeepTogether;
    break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) return TextDecoration;
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;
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
   case 4:
    if (ReferenceEquals(prop, TextProperty)) { Text = ((string)value); return; }
    break;
   case 6:
    if (ReferenceEquals(prop, FormatProperty)) { Format = ((string)value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) { Padding = ((Thickness)value); return; }
    if (ReferenceEquals(prop, CanGrowProperty)) { CanGrow = ((bool)value); return; }
    break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) { FontSize = ((Measure)value); return; }
    break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) { FontStyle = ((FontStyle)value); return; }
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    if (ReferenceEquals(prop, ForegroundProperty)) { Foreground = ((Color)value); return; }
    if (ReferenceEquals(prop, FontFamilyProperty)) { FontFamily = ((string)value); return; }
    if (ReferenceEquals(prop, FontWeightProperty)) { FontWeight = ((FontWeight)value); return; }
    break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) { KeepTogether = ((bool)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) { TextDecoration = ((TextDecoration)value); return; }
    break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }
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

  [FormatProperty("Format")]
  public string Text
  {
   get { return _text; }
   set
   {
    if (_text != value)
    {
     DataObjectImpl.SetValue(this, TextProperty, value, null, ref _text);
    }
   }
  }

  /// <summary>
  /// The format string ("N2", "d") that a value bound to Text is written with.
  /// </summary>
  public string Format
  {
   get { return _format; }
   set
   {
    if (_format != value)
    {
     DataObjectImpl.SetValue(this, FormatProperty, value, null, ref _format);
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

  public bool CanGrow
  {
   get { return _canGrow; }
   set
   {
    if (_canGrow != value)
    {
     DataObjectImpl.SetValue(this, CanGrowProperty, value, null, ref _canGrow);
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

  private string _text = string.Empty;
  private string _format = string.Empty;
  private Color _background = new Color("Transparent");
  private Color _foreground = new Color("Black");
  private string _fontFamily = "Arial";
  private Measure _fontSize = new Measure(10d, Unit.Points);
  private FontStyle _fontStyle;
  private FontWeight _fontWeight;
  private Thickness _padding = new Thickness(0d);
  private Color _borderColor = new Color("Black");
  private Thickness _borderThickness = new Thickness(0d);
  private bool _canGrow;
  private bool _keepTogether;
  private TextAlign _horizontalTextAlignment;
  private VerticalAlign _verticalTextAlignment;
  private TextDecoration _textDecoration;
 } // class Label

} // namespace Synetors.Reports
