using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A row definition of a table: its height and the group it belongs to. The row kind gives Type.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class TabularRow : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "TabularRow"
   , DataTypeKind.Regular
   , typeof(TabularRow)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected TabularRow()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(GroupNameProperty);
   collection.Add(HeightProperty);
  }
  public static readonly DataProperty GroupNameProperty = DataProperty.Create(DataTypeInstance, "GroupName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty HeightProperty = DataProperty.Create(DataTypeInstance, "Height", MeasureDataType.Instance, default(Measure), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(GroupNameProperty, _groupName);
   writer.WriteObject(HeightProperty, _height);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) return Height;
    break;
   case 9:
    if (ReferenceEquals(prop, GroupNameProperty)) return GroupName;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 6:
    if (ReferenceEquals(prop, HeightProperty)) { Height = ((Measure)value); return; }
    break;
   case 9:
    if (ReferenceEquals(prop, GroupNameProperty)) { GroupName = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string GroupName
  {
   get { return _groupName; }
   set
   {
    if (_groupName != value)
    {
     DataObjectImpl.SetValue(this, GroupNameProperty, value, null, ref _groupName);
    }
   }
  }

  public Measure Height
  {
   get { return _height; }
   set
   {
    if (_height != value)
    {
     DataObjectImpl.SetValue(this, HeightProperty, value, null, ref _height);
    }
   }
  }

  private string _groupName = string.Empty;
  private Measure _height;

  /// <summary>
  /// The kind of row, given by the subclass.
  /// </summary>
  public abstract RowType Type { get; }
  /// <summary>
  /// The row's index in the table's row definitions; -1 when it is in none.
  /// </summary>
  public int RowNumber
  {
   get { return _owner == null ? -1 : _owner.Items.IndexOf(this); }
  }
  protected override void SetParent(DataObject parent, DataProperty property)
  {
   base.SetParent(parent, property);
   _owner = parent as TabularRows;
  }
  protected override void UnsetParent(DataObject parent)
  {
   base.UnsetParent(parent);
   if (ReferenceEquals(_owner, parent)) _owner = null;
  }
  private TabularRows _owner;
 } // class TabularRow

} // namespace Synetors.Reports
