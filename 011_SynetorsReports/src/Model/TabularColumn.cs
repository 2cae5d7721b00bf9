using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A column definition of a table: its width.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class TabularColumn : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "TabularColumn"
   , DataTypeKind.Regular
   , typeof(TabularColumn)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected TabularColumn()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(WidthProperty);
  }
  public static readonly DataProperty WidthProperty = DataProperty.Create(DataTypeInstance, "Width", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteObject(WidthProperty, _width);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) return Width;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 5:
    if (ReferenceEquals(prop, WidthProperty)) { Width = ((Measure)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public Measure Width
  {
   get { return _width; }
   set
   {
    if (_width != value)
    {
     DataObjectImpl.SetValue(this, WidthProperty, value, null, ref _width);
    }
   }
  }

  private Measure _width;

  /// <summary>
  /// The column's index in the table's column definitions; -1 when it is in none.
  /// </summary>
  public int ColumnNumber
  {
   get { return _owner == null ? -1 : _owner.Items.IndexOf(this); }
  }
  protected override void SetParent(DataObject parent, DataProperty property)
  {
   base.SetParent(parent, property);
   _owner = parent as TabularColumns;
  }
  protected override void UnsetParent(DataObject parent)
  {
   base.UnsetParent(parent);
   if (ReferenceEquals(_owner, parent)) _owner = null;
  }
  private TabularColumns _owner;
 } // class TabularColumn

} // namespace Synetors.Reports
