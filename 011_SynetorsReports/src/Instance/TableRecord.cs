/*
 * Describes one rendered table row as a ReportItem that the data-model layer can create, read,
 * write and copy by property name. The static DataType names the type, creates blank instances
 * through its factory, and lists its six properties through LoadTypeMembers. GetValue, SetValue
 * and WriteValues route each property to its backing field, and every change goes through
 * DataObjectImpl. Process visits the row and then each of its cells in collection order. The row
 * keeps a link to the TabularRow that defines it, and copying shares that link rather than
 * duplicating it.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for one rendered row of a table and its fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class TableRecord : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Must stay above the DataProperty fields: static initializers run in text order, and each
  /// DataProperty.Create reads DataTypeInstance.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "TableRecord"
   , DataTypeKind.Value
   , typeof(TableRecord)
   , typeof(ReportItem)
    , null
   , t => new TableRecord()
   , LoadTypeMembers
   , null);
  /// <summary>
  /// Goes through the RelatedTabularRow setter, so passing null to a new row calls nothing, because
  /// the field already holds null.
  /// </summary>
  public TableRecord(TabularRow tabularRowDef)
  {
   RelatedTabularRow = tabularRowDef;
  }
  /// <summary>
  /// The visitor sees the row before any of its cells.
  /// </summary>
  public override void Process(IPostProcessor visitor)
  {
   visitor.PostProcessReportItem(this);
   // Reading Fields creates an empty collection if there is none, so a row without cells still
   // gets one here.
   foreach (var field in this.Fields) { field.Process(visitor); }
  }
  public TableRecord()
  {
  }
  /// <summary>
  /// The order of these calls is the member order the type reports, and the capacity of 6 matches
  /// the number of Add calls.
  /// </summary>
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 6;
   collection.Add(FieldsProperty);
   collection.Add(RowProperty);
   collection.Add(ColumnsCountProperty);
   collection.Add(IsTableHeaderProperty);
   collection.Add(maxHeightProperty);
   collection.Add(RelatedTabularRowProperty);
  }
  public static readonly DataProperty FieldsProperty = DataProperty.Create(DataTypeInstance, "Fields", typeof(DataCollection<TableRecordField>), null, default(DataPropertyFlags));
  public static readonly DataProperty RowProperty = DataProperty.Create(DataTypeInstance, "Row", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty ColumnsCountProperty = DataProperty.Create(DataTypeInstance, "ColumnsCount", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty IsTableHeaderProperty = DataProperty.Create(DataTypeInstance, "IsTableHeader", typeof(bool), false, default(DataPropertyFlags));
  public static readonly DataProperty maxHeightProperty = DataProperty.Create(DataTypeInstance, "maxHeight", typeof(double), 0d, default(DataPropertyFlags));
  public static readonly DataProperty RelatedTabularRowProperty = DataProperty.Create(DataTypeInstance, "RelatedTabularRow", typeof(TabularRow), null, DataPropertyFlags.NotSetParent);
  /// <summary>
  /// The static constructor body runs after all the static initializers, so
  /// RelatedTabularRowProperty already exists when the metadata is attached.
  /// </summary>
  static TableRecord()
  {
   // The definition row is shared with the report, so a copy points at the same one.
   DataObjectImpl.AddMetadata(RelatedTabularRowProperty, new CloneRuleMetadata { Option = CloneOption.Shallow });
  }
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // The check reads the field, not the Fields getter, so a row whose cells were never touched
   // writes no Fields entry and gets no empty collection.
   if (_fields != null)
   {
    writer.WriteDataObject(FieldsProperty, _fields);
   }
   writer.WriteInt(RowProperty, _row);
   writer.WriteInt(ColumnsCountProperty, _columnsCount);
   writer.WriteBool(IsTableHeaderProperty, _isTableHeader);
   writer.WriteDouble(maxHeightProperty, _maxHeight);
   writer.WriteDataObject(RelatedTabularRowProperty, _relatedTabularRow);
   base.WriteValues(writer);
  }
  /// <summary>
  /// Switching on the name length narrows the match before the reference test, for example
  /// "ColumnsCount" has 12 characters and goes to case 12. A property from another type, or a new
  /// one not added here, falls through to the base class.
  /// </summary>
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, RowProperty)) return Row;			break;
   case 6:
    if (ReferenceEquals(prop, FieldsProperty)) return Fields;			break;
   case 9:
    if (ReferenceEquals(prop, maxHeightProperty)) return maxHeight;			break;
   case 12:
    if (ReferenceEquals(prop, ColumnsCountProperty)) return ColumnsCount;			break;
   case 13:
    if (ReferenceEquals(prop, IsTableHeaderProperty)) return IsTableHeader;			break;
   case 17:
    if (ReferenceEquals(prop, RelatedTabularRowProperty)) return RelatedTabularRow;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, RowProperty)) { Row = ((int)value); return; }			break;
   case 6:
    // Fields has no setter: the collection belongs to this row and is filled in place.
    if (ReferenceEquals(prop, FieldsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Fields");			break;
   case 9:
    if (ReferenceEquals(prop, maxHeightProperty)) { maxHeight = ((double)value); return; }			break;
   case 12:
    if (ReferenceEquals(prop, ColumnsCountProperty)) { ColumnsCount = ((int)value); return; }			break;
   case 13:
    if (ReferenceEquals(prop, IsTableHeaderProperty)) { IsTableHeader = ((bool)value); return; }			break;
   case 17:
    if (ReferenceEquals(prop, RelatedTabularRowProperty)) { RelatedTabularRow = ((TabularRow)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public DataCollection<TableRecordField> Fields
  {
   get
   {
    // Created on first read and bound to this row and FieldsProperty; the notify call tells the
    // data layer that the collection now exists.
    if (_fields == null)
    {
     _fields = new DataCollection<TableRecordField>(this, FieldsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, FieldsProperty, _fields);
    }
    return _fields;
   }
  }
  public int Row
  {
   get { return _row; }
   set
   {
   	// Assigning the current value again skips DataObjectImpl.SetValue entirely, so nothing beyond
   	// the field sees it. The other setters work the same way.
   	if(_row != value)
   	{
   		DataObjectImpl.SetValue(this, RowProperty, value, null, ref _row);
   	}
   }
  }
  public int ColumnsCount
  {
   get { return _columnsCount; }
   set
   {
   	if(_columnsCount != value)
   	{
   		DataObjectImpl.SetValue(this, ColumnsCountProperty, value, null, ref _columnsCount);
   	}
   }
  }
  public bool IsTableHeader
  {
   get { return _isTableHeader; }
   set
   {
   	if(_isTableHeader != value)
   	{
   		DataObjectImpl.SetValue(this, IsTableHeaderProperty, value, null, ref _isTableHeader);
   	}
   }
  }
  public double maxHeight
  {
   get { return _maxHeight; }
   set
   {
   	if(_maxHeight != value)
   	{
   		DataObjectImpl.SetValue(this, maxHeightProperty, value, null, ref _maxHeight);
   	}
   }
  }
  public TabularRow RelatedTabularRow
  {
   get { return _relatedTabularRow; }
   set
   {
   	if(_relatedTabularRow != value)
   	{
   		// Uses the data-object setter because the value is a DataObject, unlike the plain values
   		// above.
   		DataObjectImpl.SetDataObjectValue(this, RelatedTabularRowProperty, value, null, ref _relatedTabularRow);
   	}
   }
  }
  private DataCollection<TableRecordField> _fields;
  private int _row;
  private int _columnsCount;
  private bool _isTableHeader;
  private double _maxHeight;
  private TabularRow _relatedTabularRow;
 } // class TableRecord

} // namespace Synetors.Reports.Instance
