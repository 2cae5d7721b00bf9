/*
 * Represents a horizontal line in a report instance, with color, style and thickness plus a
 * reference to the Synetors.Reports.HorizontalLine definition it came from. One constructor copies
 * visibility and line settings from such a definition; the parameterless one, used by the DataType
 * factory, only sets the style to Solid. Its four members are registered as DataProperty fields,
 * reached by name through GetValue and SetValue, and written by WriteValues before the inherited
 * values. Copies point at the same definition object instead of duplicating it.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
using Synetors.Reports;
namespace Synetors.Reports.Instance
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class HorizontalLine : global::Synetors.Reports.Instance.ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "HorizontalLine"
   , DataTypeKind.Value
   , typeof(HorizontalLine)
   , typeof(ReportItem)
    , null
   , t => new HorizontalLine()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Needs a non-null definition, since its members are read right after it is stored. Initialize
  /// is not called, so LineStyle comes from the definition, and no layout or clip values are taken
  /// from it.
  /// </summary>
  public HorizontalLine(Synetors.Reports.HorizontalLine horizontalLineDef)
  {
   RelatedHorizontalLine = horizontalLineDef;
   Visible = horizontalLineDef.Visible;
   LineColor = horizontalLineDef.LineColor;
   LineStyle = horizontalLineDef.LineStyle;
   LineThickness = horizontalLineDef.LineThickness;
  }
  /// <summary>
  /// Exposes the definition through the base ReportItem property, so code that holds any report
  /// item can reach it.
  /// </summary>
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedHorizontalLine; } }
  public override ReportItem CreateNewEmptyReportItemBasedOn()
  {
   // The constructor first copies the definition's settings, then the object initializer
   // overwrites them with this line's values and adds the inherited layout, clip, paging and flag
   // values.
   return new HorizontalLine(this.RelatedHorizontalLine)
   {
    PositionXInPx = this.PositionXInPx,
    PositionYInPx = this.PositionYInPx,
    WidthInPx = this.WidthInPx,
    HeightInPx = this.HeightInPx,
    ZIndex = this.ZIndex,
    ClipX = this.ClipX,
    ClipY = this.ClipY,
    ClipW = this.ClipW,
    ClipH = this.ClipH,
    Visible = this.Visible,
    LineColor = this.LineColor,
    LineStyle = this.LineStyle,
    LineThickness = this.LineThickness,
    BelongsToPageHeader = this.BelongsToPageHeader,
    BelongsToPageFooter = this.BelongsToPageFooter,
    RequiresPostProcessing = this.RequiresPostProcessing,
    IsSearchable = this.IsSearchable,
    SplittedItem = this.SplittedItem,
    Continuation = this.Continuation
   };
  }
  public override void Process(IPostProcessor visitor)
  {
   // A line has no child items, so only the line itself goes to the post-processor.
   visitor.PostProcessReportItem(this);
  }
  public HorizontalLine()
  {
   Initialize();
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 4;
   collection.Add(LineColorProperty);
   collection.Add(LineStyleProperty);
   collection.Add(LineThicknessProperty);
   collection.Add(RelatedHorizontalLineProperty);
  }
  public static readonly DataProperty LineColorProperty = DataProperty.Create(DataTypeInstance, "LineColor", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty LineStyleProperty = DataProperty.Create(DataTypeInstance, "LineStyle", LineStyleDataType.Instance, Synetors.Reports.LineStyle.Solid, default(DataPropertyFlags));
  public static readonly DataProperty LineThicknessProperty = DataProperty.Create(DataTypeInstance, "LineThickness", MeasureDataType.Instance, new Measure(), default(DataPropertyFlags));
  /// <summary>
  /// Unlike the other three properties, this one carries data-object flags, and its setter goes
  /// through SetDataObjectValue.
  /// </summary>
  public static readonly DataProperty RelatedHorizontalLineProperty = DataProperty.Create(DataTypeInstance, "RelatedHorizontalLine", typeof(Synetors.Reports.HorizontalLine) , null, DataPropertyFlags.Serializable | DataPropertyFlags.DataObject | DataPropertyFlags.NotSetParent);
  /// <summary>
  /// Static field initializers run before this body, so RelatedHorizontalLineProperty already
  /// exists when the clone rule is attached.
  /// </summary>
  static HorizontalLine()
  {
   // The definition line is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedHorizontalLineProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(LineColorProperty, _lineColor);
   // The style is stored as its integer value together with the flags of LineStyleDataType.
   writer.WriteEnum(LineStyleProperty, (int)_lineStyle, LineStyleDataType.Instance.Flags);
   writer.WriteObject(LineThicknessProperty, _lineThickness);
   writer.WriteDataObject(RelatedHorizontalLineProperty, _relatedHorizontalLine);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // LineColor and LineStyle both have 9 letters and are told apart by reference; LineThickness
   // has 13, RelatedHorizontalLine 21. Anything else goes to the base class.
   switch (prop.Name.Length)
   {
   case 9:
    if (ReferenceEquals(prop, LineColorProperty)) return LineColor;
    if (ReferenceEquals(prop, LineStyleProperty)) return LineStyle;			break;
   case 13:
    if (ReferenceEquals(prop, LineThicknessProperty)) return LineThickness;			break;
   case 21:
    if (ReferenceEquals(prop, RelatedHorizontalLineProperty)) return RelatedHorizontalLine;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 9:
    if (ReferenceEquals(prop, LineColorProperty)) { LineColor = ((Color)value); return; }
    if (ReferenceEquals(prop, LineStyleProperty)) { LineStyle = ((LineStyle)value); return; }			break;
   case 13:
    if (ReferenceEquals(prop, LineThicknessProperty)) { LineThickness = ((Measure)value); return; }			break;
   case 21:
    if (ReferenceEquals(prop, RelatedHorizontalLineProperty)) { RelatedHorizontalLine = ((Synetors.Reports.HorizontalLine)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  private void Initialize()
  {
   // Goes through the setter, which does nothing if the field already equals Solid.
   this.LineStyle = Synetors.Reports.LineStyle.Solid;
  }
  public Color LineColor
  {
   get { return _lineColor; }
   set
   {
   	if(_lineColor != value)
   	{
   		DataObjectImpl.SetValue(this, LineColorProperty, value, null, ref _lineColor);
   	}
   }
  }
  public LineStyle LineStyle
  {
   get { return _lineStyle; }
   set
   {
   	if(_lineStyle != value)
   	{
   		DataObjectImpl.SetValue(this, LineStyleProperty, value, null, ref _lineStyle);
   	}
   }
  }
  public Measure LineThickness
  {
   get { return _lineThickness; }
   set
   {
   	if(_lineThickness != value)
   	{
   		DataObjectImpl.SetValue(this, LineThicknessProperty, value, null, ref _lineThickness);
   	}
   }
  }
  public Synetors.Reports.HorizontalLine RelatedHorizontalLine
  {
   get { return _relatedHorizontalLine; }
   set
   {
   	// Assigning the definition already held does nothing.
   	if(_relatedHorizontalLine != value)
   	{
   		DataObjectImpl.SetDataObjectValue(this, RelatedHorizontalLineProperty, value, null, ref _relatedHorizontalLine);
   	}
   }
  }
  private Color _lineColor;
  private LineStyle _lineStyle;
  private Measure _lineThickness;
  private Synetors.Reports.HorizontalLine _relatedHorizontalLine;
 } // class HorizontalLine

} // namespace Synetors.Reports.Instance
