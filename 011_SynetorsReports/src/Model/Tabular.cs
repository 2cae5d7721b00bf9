using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the grid items: cells placed by Cell row and column, with row and column definitions.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class Tabular : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Tabular"
   , DataTypeKind.Regular
   , typeof(Tabular)
   , typeof(ReportItem)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected Tabular()
  {
   this.RowsDefinition = new TabularRows();
   this.ColumnsDefinition = new TabularColumns();
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(CellsProperty);
   collection.Add(RowsDefinitionProperty);
   collection.Add(ColumnsDefinitionProperty);
  }
  public static readonly DataProperty CellsProperty = DataProperty.Create(DataTypeInstance, "Cells", typeof(DataCollection<ReportItem>), null, DataPropertyFlags.None);
  public static readonly DataProperty RowsDefinitionProperty = DataProperty.Create(DataTypeInstance, "RowsDefinition", typeof(TabularRows), null, DataPropertyFlags.None);
  public static readonly DataProperty ColumnsDefinitionProperty = DataProperty.Create(DataTypeInstance, "ColumnsDefinition", typeof(TabularColumns), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   if (_cells != null)
   {
    writer.WriteDataObject(CellsProperty, _cells);
   }
   if (_rowsDefinition != null)
   {
    writer.WriteDataObject(RowsDefinitionProperty, _rowsDefinition);
   }
   if (_columnsDefinition != null)
   {
    writer.WriteDataObject(ColumnsDefinitionProperty, _columnsDefinition);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, CellsProperty)) return Cells;
    break;
   case 14:
    if (ReferenceEquals(prop, RowsDefinitionProperty)) return RowsDefinition;
    break;
   case 17:
    if (ReferenceEquals(prop, ColumnsDefinitionProperty)) return ColumnsDefinition;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, CellsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Cells");
    break;
   case 14:
    if (ReferenceEquals(prop, RowsDefinitionProperty)) { RowsDefinition = ((TabularRows)value); return; }
    break;
   case 17:
    if (ReferenceEquals(prop, ColumnsDefinitionProperty)) { ColumnsDefinition = ((TabularColumns)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public DataCollection<ReportItem> Cells
  {
   get
   {
    if (_cells == null)
    {
     _cells = new DataCollection<ReportItem>(this, CellsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, CellsProperty, _cells);
    }
    return _cells;
   }
  }

  public TabularRows RowsDefinition
  {
   get { return _rowsDefinition; }
   set
   {
    if (_rowsDefinition != value)
    {
     DataObjectImpl.SetValue(this, RowsDefinitionProperty, value, null, ref _rowsDefinition);
    }
   }
  }

  public TabularColumns ColumnsDefinition
  {
   get { return _columnsDefinition; }
   set
   {
    if (_columnsDefinition != value)
    {
     DataObjectImpl.SetValue(this, ColumnsDefinitionProperty, value, null, ref _columnsDefinition);
    }
   }
  }

  private DataCollection<ReportItem> _cells;
  private TabularRows _rowsDefinition;
  private TabularColumns _columnsDefinition;

  /// <summary>
  /// The border width that new cells get.
  /// </summary>
  public static readonly Measure DefaultCellBorderThickness = new Measure(1d, Unit.Pixels);
  protected override System.Collections.IEnumerable GetChildren()
  {
   return this.Cells;
  }
 } // class Tabular

} // namespace Synetors.Reports
