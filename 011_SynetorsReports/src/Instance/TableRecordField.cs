/*
 * Describes one cell of a rendered table row: the ReportItem shown in it, and its row, column and
 * span numbers. The static DataType registers the type with a factory and the five properties
 * listed in LoadTypeMembers. GetValue, SetValue and WriteValues map each property name to its
 * field, and setters pass changes to DataObjectImpl only when the value differs. Process visits
 * the cell and then the item it holds.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object for one cell of a rendered row: the item shown in it and the
    /// cell's row, column and spans.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class TableRecordField : global::Synetors.Reports.Instance.ReportItem
 {
  /// <summary>
  /// Stays above the DataProperty fields, which read it while their static initializers run in text
  /// order.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "TableRecordField"
   , DataTypeKind.Value
   , typeof(TableRecordField)
   , typeof(ReportItem)
    , null
   , t => new TableRecordField()
   , LoadTypeMembers
   , null);
  public override void Process(IPostProcessor visitor)
  {
   visitor.PostProcessReportItem(this);
   // The cell is visited before its item. This call has no null check on Item.
   this.Item.Process(visitor);
  }
  public TableRecordField()
  {
  }
  /// <summary>
  /// Five calls, matching the capacity of 5; their order is the member order of the type.
  /// </summary>
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 5;
   collection.Add(ItemProperty);
   collection.Add(RowProperty);
   collection.Add(ColumnProperty);
   collection.Add(RowSpanProperty);
   collection.Add(ColumnSpanProperty);
  }
  public static readonly DataProperty ItemProperty = DataProperty.Create(DataTypeInstance, "Item", typeof(ReportItem), null, default(DataPropertyFlags));
  public static readonly DataProperty RowProperty = DataProperty.Create(DataTypeInstance, "Row", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty ColumnProperty = DataProperty.Create(DataTypeInstance, "Column", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty RowSpanProperty = DataProperty.Create(DataTypeInstance, "RowSpan", typeof(int), 0, default(DataPropertyFlags));
  public static readonly DataProperty ColumnSpanProperty = DataProperty.Create(DataTypeInstance, "ColumnSpan", typeof(int), 0, default(DataPropertyFlags));
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   // Unlike TableRecord's Fields, Item is written whether or not it is null.
   writer.WriteDataObject(ItemProperty, _item);
   writer.WriteInt(RowProperty, _row);
   writer.WriteInt(ColumnProperty, _column);
   writer.WriteInt(RowSpanProperty, _rowSpan);
   writer.WriteInt(ColumnSpanProperty, _columnSpan);
   base.WriteValues(writer);
  }
  /// <summary>
  /// Each name length here belongs to one property only, for example "ColumnSpan" has 10
  /// characters, so each case makes a single reference test and otherwise falls through to the
  /// base.
  /// </summary>
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, RowProperty)) return Row;			break;
   case 4:
    if (ReferenceEquals(prop, ItemProperty)) return Item;			break;
   case 6:
    if (ReferenceEquals(prop, ColumnProperty)) return Column;			break;
   case 7:
    if (ReferenceEquals(prop, RowSpanProperty)) return RowSpan;			break;
   case 10:
    if (ReferenceEquals(prop, ColumnSpanProperty)) return ColumnSpan;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  /// <summary>
  /// The casts require the exact boxed type, so an int property given a long or a null value throws
  /// InvalidCastException.
  /// </summary>
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 3:
    if (ReferenceEquals(prop, RowProperty)) { Row = ((int)value); return; }			break;
   case 4:
    if (ReferenceEquals(prop, ItemProperty)) { Item = ((ReportItem)value); return; }			break;
   case 6:
    if (ReferenceEquals(prop, ColumnProperty)) { Column = ((int)value); return; }			break;
   case 7:
    if (ReferenceEquals(prop, RowSpanProperty)) { RowSpan = ((int)value); return; }			break;
   case 10:
    if (ReferenceEquals(prop, ColumnSpanProperty)) { ColumnSpan = ((int)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public ReportItem Item
  {
   get { return _item; }
   set
   {
   	// Item is a DataObject, so it goes through the data-object setter rather than the plain one
   	// the int properties use.
   	if(_item != value)
   	{
   		DataObjectImpl.SetDataObjectValue(this, ItemProperty, value, null, ref _item);
   	}
   }
  }
  public int Row
  {
   get { return _row; }
   set
   {
   	if(_row != value)
   	{
   		DataObjectImpl.SetValue(this, RowProperty, value, null, ref _row);
   	}
   }
  }
  public int Column
  {
   get { return _column; }
   set
   {
   	if(_column != value)
   	{
   		DataObjectImpl.SetValue(this, ColumnProperty, value, null, ref _column);
   	}
   }
  }
  /// <summary>
  /// Both spans start at 0, which is also the default given to their DataProperty.
  /// </summary>
  public int RowSpan
  {
   get { return _rowSpan; }
   set
   {
   	if(_rowSpan != value)
   	{
   		DataObjectImpl.SetValue(this, RowSpanProperty, value, null, ref _rowSpan);
   	}
   }
  }
  public int ColumnSpan
  {
   get { return _columnSpan; }
   set
   {
   	if(_columnSpan != value)
   	{
   		DataObjectImpl.SetValue(this, ColumnSpanProperty, value, null, ref _columnSpan);
   	}
   }
  }
  private ReportItem _item;
  private int _row;
  private int _column;
  private int _rowSpan;
  private int _columnSpan;
 } // class TableRecordField

} // namespace Synetors.Reports.Instance
