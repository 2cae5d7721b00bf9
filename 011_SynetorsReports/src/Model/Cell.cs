using System.CodeDom.Compiler;
using Synetors.Models.Data;
namespace Synetors.Reports
{
    /// <summary>
    /// The position of an item in a tabular grid: row, column and spans, kept on the item as
    /// extension properties of this type, so that they are saved with it. The methods serve both
    /// call forms, cell.GetRow() and Cell.GetRow(cell).
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal static class Cell
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Cell"
   , DataTypeKind.Regular
   , typeof(Cell)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 4;
   collection.Add(RowProperty);
   collection.Add(ColumnProperty);
   collection.Add(RowSpanProperty);
   collection.Add(ColumnSpanProperty);
  }
  public static readonly DataProperty RowProperty = DataProperty.Create(DataTypeInstance, "Row", typeof(int), 0, DataPropertyFlags.Extension);
  public static readonly DataProperty ColumnProperty = DataProperty.Create(DataTypeInstance, "Column", typeof(int), 0, DataPropertyFlags.Extension);
  public static readonly DataProperty RowSpanProperty = DataProperty.Create(DataTypeInstance, "RowSpan", typeof(int), 1, DataPropertyFlags.Extension);
  public static readonly DataProperty ColumnSpanProperty = DataProperty.Create(DataTypeInstance, "ColumnSpan", typeof(int), 1, DataPropertyFlags.Extension);

  public static int GetRow(this DataObject item)
  {
   return (int)RowProperty.GetValue(item);
  }
  public static void SetRow(this DataObject item, int value)
  {
   RowProperty.SetValue(item, value);
  }
  public static int GetColumn(this DataObject item)
  {
   return (int)ColumnProperty.GetValue(item);
  }
  public static void SetColumn(this DataObject item, int value)
  {
   ColumnProperty.SetValue(item, value);
  }
  public static int GetRowSpan(this DataObject item)
  {
   return (int)RowSpanProperty.GetValue(item);
  }
  public static void SetRowSpan(this DataObject item, int value)
  {
   RowSpanProperty.SetValue(item, value);
  }
  public static int GetColumnSpan(this DataObject item)
  {
   return (int)ColumnSpanProperty.GetValue(item);
  }
  public static void SetColumnSpan(this DataObject item, int value)
  {
   ColumnSpanProperty.SetValue(item, value);
  }
 } // class Cell

} // namespace Synetors.Reports
