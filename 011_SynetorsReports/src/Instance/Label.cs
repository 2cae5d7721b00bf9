/*
 * Holds the rendered form of a report label: its text and the text and box styles it is drawn
 * with, kept as a data object whose members are registered in a static DataType. The constructor
 * that takes a definition label copies its styles and keeps a reference to it as RelatedLabel,
 * which RelatedReportItem returns to the base class. Property setters skip unchanged values and
 * otherwise store through DataObjectImpl.SetValue. GetValue and SetValue map a DataProperty to its
 * property by name length and identity and pass every other property to the base class.
 * WriteValues writes all fifteen of its own values, then the base class's.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered label: its text and the text and box styles
    /// copied from the definition label (bindings may change them afterwards).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Label : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Must stay above the DataProperty fields, which read it while static fields initialize in
  /// textual order. The lambda builds instances through the parameterless constructor, which leaves
  /// RelatedLabel null and every style at its field default.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Label"
   , DataTypeKind.Value
   , typeof(Label)
   , typeof(ReportItem)
    , null
   , t => new Label()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Copies visibility and styles from the definition label; the text is set by the processor.
  /// </summary>
  public Label(Synetors.Reports.Label labelDef)
  {
   // Each assignment below goes through a setter, which calls DataObjectImpl.SetValue only when
   // the copied value differs from the current field.
   RelatedLabel = labelDef;
   // Replaces the true that Initialize set in the base constructor, which has already run by this
   // point.
   Visible = labelDef.Visible;
   Background = labelDef.Background;
   Foreground = labelDef.Foreground;
   FontFamily = labelDef.FontFamily;
   FontSize = labelDef.FontSize;
   FontStyle = labelDef.FontStyle;
   FontWeight = labelDef.FontWeight;
   TextDecoration = labelDef.TextDecoration;
   HorizontalTextAlignment = labelDef.HorizontalTextAlignment;
   VerticalTextAlignment = labelDef.VerticalTextAlignment;
   Padding = labelDef.Padding;
   BorderColor = labelDef.BorderColor;
   BorderThickness = labelDef.BorderThickness;
   // Text is not assigned here and stays null.
   CanGrow = labelDef.CanGrow;
  }
  /// <summary>
  /// Returns the backing field, so Bindings and DefinitionRect in the base class read from the
  /// definition label.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedLabel; } }
  /// <summary>
  /// Passes only this label to the post-processor; a label has no child items to hand on.
  /// </summary>
  public override void Process(IPostProcessor visitor)
  {
   visitor.PostProcessReportItem(this);
  }
  public Label()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // Capacity 15 matches the fifteen members added below and has to be kept in step with them.
   collection.Capacity = 15;
   collection.Add(TextProperty);
   collection.Add(BackgroundProperty);
   collection.Add(ForegroundProperty);
   collection.Add(FontFamilyProperty);
   collection.Add(FontSizeProperty);
   collection.Add(FontStyleProperty);
   collection.Add(FontWeightProperty);
   collection.Add(TextDecorationProperty);
   collection.Add(HorizontalTextAlignmentProperty);
   collection.Add(VerticalTextAlignmentProperty);
   collection.Add(PaddingProperty);
   collection.Add(BorderColorProperty);
   collection.Add(BorderThicknessProperty);
   collection.Add(CanGrowProperty);
   collection.Add(RelatedLabelProperty);
  }
  /// <summary>
  /// Registered defaults: null for Text and FontFamily, Normal for FontStyle and FontWeight, None
  /// for TextDecoration, Left and Top for the two alignments, and false for CanGrow.
  /// </summary>
  public static readonly DataProperty TextProperty = DataProperty.Create(DataTypeInstance, "Text", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty ForegroundProperty = DataProperty.Create(DataTypeInstance, "Foreground", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty FontFamilyProperty = DataProperty.Create(DataTypeInstance, "FontFamily", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty FontSizeProperty = DataProperty.Create(DataTypeInstance, "FontSize", MeasureDataType.Instance, new Measure(), default(DataPropertyFlags));
  public static readonly DataProperty FontStyleProperty = DataProperty.Create(DataTypeInstance, "FontStyle", FontStyleDataType.Instance, Synetors.Reports.FontStyle.Normal, default(DataPropertyFlags));
  public static readonly DataProperty FontWeightProperty = DataProperty.Create(DataTypeInstance, "FontWeight", FontWeightDataType.Instance, Synetors.Reports.FontWeight.Normal, default(DataPropertyFlags));
  public static readonly DataProperty TextDecorationProperty = DataProperty.Create(DataTypeInstance, "TextDecoration", TextDecorationDataType.Instance, Synetors.Reports.TextDecoration.None, default(DataPropertyFlags));
  public static readonly DataProperty HorizontalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "HorizontalTextAlignment", TextAlignDataType.Instance, Synetors.Reports.TextAlign.Left, default(DataPropertyFlags));
  public static readonly DataProperty VerticalTextAlignmentProperty = DataProperty.Create(DataTypeInstance, "VerticalTextAlignment", VerticalAlignDataType.Instance, Synetors.Reports.VerticalAlign.Top, default(DataPropertyFlags));
  public static readonly DataProperty PaddingProperty = DataProperty.Create(DataTypeInstance, "Padding", typeof(Thickness), default(Thickness), default(DataPropertyFlags));
  public static readonly DataProperty BorderColorProperty = DataProperty.Create(DataTypeInstance, "BorderColor", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty BorderThicknessProperty = DataProperty.Create(DataTypeInstance, "BorderThickness", typeof(Thickness), default(Thickness), default(DataPropertyFlags));
  public static readonly DataProperty CanGrowProperty = DataProperty.Create(DataTypeInstance, "CanGrow", typeof(bool), false, default(DataPropertyFlags));
  /// <summary>
  /// Flagged NotSetParent, unlike the style properties. Its clone rule is added in the static
  /// constructor.
  /// </summary>
  public static readonly DataProperty RelatedLabelProperty = DataProperty.Create(DataTypeInstance, "RelatedLabel", typeof(Synetors.Reports.Label), null, DataPropertyFlags.NotSetParent);
  /// <summary>
  /// Runs after all static field initializers, so RelatedLabelProperty exists when its metadata is
  /// attached.
  /// </summary>
  static Label()
  {
   // The definition item is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedLabelProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Every value is written, null strings included. Enums go out as their int value with their
   // data type's flags, and colors, measures and thicknesses go through WriteObject.
   writer.WriteString(TextProperty, _text);
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteObject(ForegroundProperty, _foreground);
   writer.WriteString(FontFamilyProperty, _fontFamily);
   writer.WriteObject(FontSizeProperty, _fontSize);
   writer.WriteEnum(FontStyleProperty, (int)_fontStyle, FontStyleDataType.Instance.Flags);
   writer.WriteEnum(FontWeightProperty, (int)_fontWeight, FontWeightDataType.Instance.Flags);
   writer.WriteEnum(TextDecorationProperty, (int)_textDecoration, TextDecorationDataType.Instance.Flags);
   writer.WriteEnum(HorizontalTextAlignmentProperty, (int)_horizontalTextAlignment, TextAlignDataType.Instance.Flags);
   writer.WriteEnum(VerticalTextAlignmentProperty, (int)_verticalTextAlignment, VerticalAlignDataType.Instance.Flags);
   writer.WriteObject(PaddingProperty, _padding);
   writer.WriteObject(BorderColorProperty, _borderColor);
   writer.WriteObject(BorderThicknessProperty, _borderThickness);
   // CanGrow is written even when false.
   writer.WriteBool(CanGrowProperty, _canGrow);
   writer.WriteDataObject(RelatedLabelProperty, _relatedLabel);
   // The base values are written after the label's own.
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // The name length narrows the candidates and ReferenceEquals confirms the exact property. For
   // example, FontWeightProperty has 10 characters, so case 10 tests Background, Foreground and
   // FontFamily first and returns FontWeight on the fourth test. HorizontalTextAlignment, with 23
   // characters, is the only name in case 23.
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, TextProperty)) return Text;			break;
   case 7:
    // Padding and CanGrow share a 7-character name length, so both are tested in this case.
    if (ReferenceEquals(prop, PaddingProperty)) return Padding;
    if (ReferenceEquals(prop, CanGrowProperty)) return CanGrow;			break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) return FontSize;			break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) return FontStyle;			break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    if (ReferenceEquals(prop, ForegroundProperty)) return Foreground;
    if (ReferenceEquals(prop, FontFamilyProperty)) return FontFamily;
    if (ReferenceEquals(prop, FontWeightProperty)) return FontWeight;			break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) return BorderColor;			break;
   case 12:
    if (ReferenceEquals(prop, RelatedLabelProperty)) return RelatedLabel;			break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) return TextDecoration;			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) return BorderThickness;			break;
   case 21:
    if (ReferenceEquals(prop, VerticalTextAlignmentProperty)) return VerticalTextAlignment;			break;
   case 23:
    if (ReferenceEquals(prop, HorizontalTextAlignmentProperty)) return HorizontalTextAlignment;			break;
   }
   // Reached for ReportItem's properties and for anything not declared in this class.
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   // Uses the same dispatch as GetValue. Assignments go through the public setters, so unchanged
   // values are dropped there. A null passed for a value-typed property such as CanGrow fails at
   // its cast.
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, TextProperty)) { Text = ((string)value); return; }			break;
   case 7:
    if (ReferenceEquals(prop, PaddingProperty)) { Padding = ((Thickness)value); return; }
    if (ReferenceEquals(prop, CanGrowProperty)) { CanGrow = ((bool)value); return; }			break;
   case 8:
    if (ReferenceEquals(prop, FontSizeProperty)) { FontSize = ((Measure)value); return; }			break;
   case 9:
    if (ReferenceEquals(prop, FontStyleProperty)) { FontStyle = ((FontStyle)value); return; }			break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    if (ReferenceEquals(prop, ForegroundProperty)) { Foreground = ((Color)value); return; }
    if (ReferenceEquals(prop, FontFamilyProperty)) { FontFamily = ((string)value); return; }
    if (ReferenceEquals(prop, FontWeightProperty)) { FontWeight = ((FontWeight)value); return; }			break;
   case 11:
    if (ReferenceEquals(prop, BorderColorProperty)) { BorderColor = ((Color)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, RelatedLabelProperty)) { RelatedLabel = ((Synetors.Reports.Label)value); return; }			break;
   case 14:
    if (ReferenceEquals(prop, TextDecorationProperty)) { TextDecoration = ((TextDecoration)value); return; }			break;
   case 15:
    if (ReferenceEquals(prop, BorderThicknessProperty)) { BorderThickness = ((Thickness)value); return; }			break;
   case 21:
    if (ReferenceEquals(prop, VerticalTextAlignmentProperty)) { VerticalTextAlignment = ((VerticalAlign)value); return; }			break;
   case 23:
    if (ReferenceEquals(prop, HorizontalTextAlignmentProperty)) { HorizontalTextAlignment = ((TextAlign)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public string Text
  {
   get { return _text; }
   set
   {
   	// Strings compare by contents, so setting an equal text does nothing.
   	if(_text != value)
   	{
   		DataObjectImpl.SetValue(this, TextProperty, value, null, ref _text);
   	}
   }
  }
  public Color Background
  {
   get { return _background; }
   set
   {
   	// Colors and thicknesses are compared with static Equals, while FontSize, the enums and
   	// CanGrow use !=.
   	if(!Equals(_background, value))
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
   	if(!Equals(_foreground, value))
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
   	if(_fontFamily != value)
   	{
   		// A null and a non-null family name count as different, so clearing the family is stored.
   		DataObjectImpl.SetValue(this, FontFamilyProperty, value, null, ref _fontFamily);
   	}
   }
  }
  public Measure FontSize
  {
   get { return _fontSize; }
   set
   {
   	// Measure is compared with its own != operator.
   	if(_fontSize != value)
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
   	// Enum values compare by their underlying number.
   	if(_fontStyle != value)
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
   	if(_fontWeight != value)
   	{
   		DataObjectImpl.SetValue(this, FontWeightProperty, value, null, ref _fontWeight);
   	}
   }
  }
  public TextDecoration TextDecoration
  {
   get { return _textDecoration; }
   set
   {
   	if(_textDecoration != value)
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
   	if(_horizontalTextAlignment != value)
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
   	if(_verticalTextAlignment != value)
   	{
   		DataObjectImpl.SetValue(this, VerticalTextAlignmentProperty, value, null, ref _verticalTextAlignment);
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
  public bool CanGrow
  {
   get { return _canGrow; }
   set
   {
   	// A plain bool comparison, so only a real flip of CanGrow is stored.
   	if(_canGrow != value)
   	{
   		DataObjectImpl.SetValue(this, CanGrowProperty, value, null, ref _canGrow);
   	}
   }
  }
  public Synetors.Reports.Label RelatedLabel
  {
   get { return _relatedLabel; }
   set
   {
   	if(_relatedLabel != value)
   	{
   		// The definition label is stored through SetDataObjectValue, not SetValue.
   		DataObjectImpl.SetDataObjectValue(this, RelatedLabelProperty, value, null, ref _relatedLabel);
   	}
   }
  }
  /// <summary>
  /// Backing fields start at their type defaults when the parameterless constructor is used. Only
  /// the constructors and setters change them.
  /// </summary>
  private string _text;
  private Color _background;
  private Color _foreground;
  private string _fontFamily;
  private Measure _fontSize;
  private FontStyle _fontStyle;
  private FontWeight _fontWeight;
  private TextDecoration _textDecoration;
  private TextAlign _horizontalTextAlignment;
  private VerticalAlign _verticalTextAlignment;
  private Thickness _padding;
  private Color _borderColor;
  private Thickness _borderThickness;
  private bool _canGrow;
  private Synetors.Reports.Label _relatedLabel;
 } // class Label

} // namespace Synetors.Reports.Instance
