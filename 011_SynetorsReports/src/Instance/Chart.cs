/*
 * Defines the rendered form of a chart report item as a data object: a collection of series, a
 * background color and a link back to the definition chart. The definition constructor copies
 * visibility and background from that chart, and Process hands the item to the Chart overload of
 * the post-processor. GetValue and SetValue map each DataProperty to its typed property by name
 * length and reference, and WriteValues writes the series only once they have been created.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for a rendered chart: its series with their data, and its
    /// background; axes and legend are read from the definition chart.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Chart : global::Synetors.Reports.Instance.ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "Chart"
   , DataTypeKind.Value
   , typeof(Chart)
   , typeof(ReportItem)
    , null
   , t => new Chart()
   , LoadTypeMembers
   , null);
  public Chart(Synetors.Reports.Chart chartDef)
  {
   // chartDef must not be null, since its Visible and Background are read at once;
   // RelatedReportItem later returns this same definition.
   RelatedChart = chartDef;
   Visible = chartDef.Visible;
   Background = chartDef.Background;
  }
  public override Synetors.Reports.ReportItem RelatedReportItem { get { return _relatedChart; } }
  public override void Process(IPostProcessor visitor)
  {
   // Passing this as a Chart selects the Chart overload of IPostProcessor rather than the
   // ReportItem one.
   visitor.PostProcessReportItem(this);
  }
  public Chart()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(ChartSeriesProperty);
   collection.Add(BackgroundProperty);
   collection.Add(RelatedChartProperty);
  }
  public static readonly DataProperty ChartSeriesProperty = DataProperty.Create(DataTypeInstance, "ChartSeries", typeof(DataCollection<ChartSeries>), null, default(DataPropertyFlags));
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color(), default(DataPropertyFlags));
  public static readonly DataProperty RelatedChartProperty = DataProperty.Create(DataTypeInstance, "RelatedChart", typeof(Synetors.Reports.Chart), null, DataPropertyFlags.NotSetParent);
  /// <summary>
  /// The static constructor body runs after all static field initializers, so RelatedChartProperty
  /// already exists when the clone rule is attached.
  /// </summary>
  static Chart()
  {
   // The definition item is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedChartProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Reading ChartSeries here would create an empty collection, so a chart whose series were never
   // read writes nothing for them.
   if (_chartSeries != null)
   {
    writer.WriteDataObject(ChartSeriesProperty, _chartSeries);
   }
   writer.WriteObject(BackgroundProperty, _background);
   writer.WriteDataObject(RelatedChartProperty, _relatedChart);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;			break;
   case 11:
    if (ReferenceEquals(prop, ChartSeriesProperty)) return ChartSeries;			break;
   case 12:
    if (ReferenceEquals(prop, RelatedChartProperty)) return RelatedChart;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 10:
    // The cast unboxes, so value must be a boxed Color; null fails here.
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }			break;
   case 11:
    // The collection is built only by the ChartSeries getter, so setting it through SetValue
    // throws instead.
    if (ReferenceEquals(prop, ChartSeriesProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("ChartSeries");			break;
   case 12:
    if (ReferenceEquals(prop, RelatedChartProperty)) { RelatedChart = ((Synetors.Reports.Chart)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public DataCollection<ChartSeries> ChartSeries
  {
   get
   {
    // Built on first read with this chart and its property, then reported through
    // NotifyCollectionCreated; every later read returns the same collection.
    if (_chartSeries == null)
    {
     _chartSeries = new DataCollection<ChartSeries>(this, ChartSeriesProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ChartSeriesProperty, _chartSeries);
    }
    return _chartSeries;
   }
  }
  public Color Background
  {
   get { return _background; }
   set
   {
   	// Equals compares the boxed colors by value, so assigning the same color again does not call
   	// SetValue.
   	if(!Equals(_background, value))
   	{
   		DataObjectImpl.SetValue(this, BackgroundProperty, value, null, ref _background);
   	}
   }
  }
  public Synetors.Reports.Chart RelatedChart
  {
   get { return _relatedChart; }
   set
   {
   	// Reference comparison: a different definition object is stored even if it looks the same.
   	if(_relatedChart != value)
   	{
   		DataObjectImpl.SetDataObjectValue(this, RelatedChartProperty, value, null, ref _relatedChart);
   	}
   }
  }
  private DataCollection<ChartSeries> _chartSeries;
  private Color _background;
  private Synetors.Reports.Chart _relatedChart;
 } // class Chart

} // namespace Synetors.Reports.Instance
