/*
 * Defines a data object for one series of a rendered chart: the definition series it came from, a
 * string data mapping, the Guid of a report data source and an enumerable of the series data. It
 * is made either empty by the DataType factory or from a definition Series. GetValue and SetValue
 * find the typed property by name length and then by reference, passing any other property to the
 * base class, and WriteValues writes all four values before the base ones.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for one series of a rendered chart: the definition series, the
    /// report data source it reads, and the data loaded for it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ChartSeries : global::Synetors.Models.Data.DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "ChartSeries"
   , DataTypeKind.Value
   , typeof(ChartSeries)
   , typeof(DataObject)
    , null
   , t => new ChartSeries()
   , LoadTypeMembers
   , null);
  public ChartSeries(Series seriesDef)
  {
   // Only the link is set here; DataMapping, ReportDataSourceId and DataSource keep their defaults
   // (null, Guid.Empty, null) until assigned.
   RelatedSeries = seriesDef;
  }
  public ChartSeries()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 4;
   collection.Add(DataMappingProperty);
   collection.Add(ReportDataSourceIdProperty);
   collection.Add(DataSourceProperty);
   collection.Add(RelatedSeriesProperty);
  }
  public static readonly DataProperty DataMappingProperty = DataProperty.Create(DataTypeInstance, "DataMapping", typeof(string), null, default(DataPropertyFlags));
  /// <summary>
  /// Guid is a value type, so its default is Guid.Empty rather than null.
  /// </summary>
  public static readonly DataProperty ReportDataSourceIdProperty = DataProperty.Create(DataTypeInstance, "ReportDataSourceId", typeof(Guid), Guid.Empty, default(DataPropertyFlags));
  /// <summary>
  /// The only property marked Runtime; the data is held as a plain IEnumerable, not a
  /// DataCollection.
  /// </summary>
  public static readonly DataProperty DataSourceProperty = DataProperty.Create(DataTypeInstance, "DataSource", typeof(System.Collections.IEnumerable), null, DataPropertyFlags.Runtime);
  public static readonly DataProperty RelatedSeriesProperty = DataProperty.Create(DataTypeInstance, "RelatedSeries", typeof(Series), null, DataPropertyFlags.NotSetParent);
  /// <summary>
  /// The static constructor body runs after the field initializers, so RelatedSeriesProperty exists
  /// when the shallow clone rule is attached to it.
  /// </summary>
  static ChartSeries()
  {
   // The definition series is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedSeriesProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(DataMappingProperty, _dataMapping);
   writer.WriteGuid(ReportDataSourceIdProperty, _reportDataSourceId);
   writer.WriteObject(DataSourceProperty, _dataSource);
   writer.WriteDataObject(RelatedSeriesProperty, _relatedSeries);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // Each name length here belongs to one property (DataSource 10, DataMapping 11, RelatedSeries
   // 13, ReportDataSourceId 18), so each case makes one reference check.
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, DataSourceProperty)) return DataSource;			break;
   case 11:
    if (ReferenceEquals(prop, DataMappingProperty)) return DataMapping;			break;
   case 13:
    if (ReferenceEquals(prop, RelatedSeriesProperty)) return RelatedSeries;			break;
   case 18:
    if (ReferenceEquals(prop, ReportDataSourceIdProperty)) return ReportDataSourceId;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, DataSourceProperty)) { DataSource = ((System.Collections.IEnumerable)value); return; }			break;
   case 11:
    if (ReferenceEquals(prop, DataMappingProperty)) { DataMapping = ((string)value); return; }			break;
   case 13:
    if (ReferenceEquals(prop, RelatedSeriesProperty)) { RelatedSeries = ((Series)value); return; }			break;
   case 18:
    // Unboxing needs a boxed Guid; a null value throws rather than storing Guid.Empty.
    if (ReferenceEquals(prop, ReportDataSourceIdProperty)) { ReportDataSourceId = ((Guid)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public string DataMapping
  {
   get { return _dataMapping; }
   set
   {
   	if(_dataMapping != value)
   	{
   		DataObjectImpl.SetValue(this, DataMappingProperty, value, null, ref _dataMapping);
   	}
   }
  }
  public Guid ReportDataSourceId
  {
   get { return _reportDataSourceId; }
   set
   {
   	// Guid != compares values, so setting the same id again does nothing.
   	if(_reportDataSourceId != value)
   	{
   		DataObjectImpl.SetValue(this, ReportDataSourceIdProperty, value, null, ref _reportDataSourceId);
   	}
   }
  }
  public System.Collections.IEnumerable DataSource
  {
   get { return _dataSource; }
   set
   {
   	// IEnumerable != compares references: a new list with the same items still counts as a change.
   	if(_dataSource != value)
   	{
   		DataObjectImpl.SetValue(this, DataSourceProperty, value, null, ref _dataSource);
   	}
   }
  }
  public Series RelatedSeries
  {
   get { return _relatedSeries; }
   set
   {
   	if(_relatedSeries != value)
   	{
   		// The definition series goes through SetDataObjectValue, unlike the other three
   		// properties, which use SetValue.
   		DataObjectImpl.SetDataObjectValue(this, RelatedSeriesProperty, value, null, ref _relatedSeries);
   	}
   }
  }
  private string _dataMapping;
  private Guid _reportDataSourceId;
  private System.Collections.IEnumerable _dataSource;
  private Series _relatedSeries;
 } // class ChartSeries

} // namespace Synetors.Reports.Instance
