using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A grouping level of a report or table: its expressions, sorting, filters and the group nested in it.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Group : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Group"
   , DataTypeKind.Regular
   , typeof(Group)
   , typeof(DataObject)
   , null
   , t => new Group()
   , LoadTypeMembers
   , null);
  public Group()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 6;
   collection.Add(NameProperty);
   collection.Add(IsDetailProperty);
   collection.Add(ChildrenProperty);
   collection.Add(GroupExpressionsProperty);
   collection.Add(SortExpressionsProperty);
   collection.Add(FiltersProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty IsDetailProperty = DataProperty.Create(DataTypeInstance, "IsDetail", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty ChildrenProperty = DataProperty.Create(DataTypeInstance, "Children", typeof(DataCollection<Group>), null, DataPropertyFlags.None);
  public static readonly DataProperty GroupExpressionsProperty = DataProperty.Create(DataTypeInstance, "GroupExpressions", typeof(DataCollection<GroupExpression>), null, DataPropertyFlags.None);
  public static readonly DataProperty SortExpressionsProperty = DataProperty.Create(DataTypeInstance, "SortExpressions", typeof(DataCollection<SortExpression>), null, DataPropertyFlags.None);
  public static readonly DataProperty FiltersProperty = DataProperty.Create(DataTypeInstance, "Filters", typeof(DataCollection<Filter>), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteBool(IsDetailProperty, _isDetail);
   if (_children != null)
   {
    writer.WriteDataObject(ChildrenProperty, _children);
   }
   if (_groupExpressions != null)
   {
    writer.WriteDataObject(GroupExpressionsProperty, _groupExpressions);
   }
   if (_sortExpressions != null)
   {
    writer.WriteDataObject(SortExpressionsProperty, _sortExpressions);
   }
   if (_filters != null)
   {
    writer.WriteDataObject(FiltersProperty, _filters);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) return Filters;
    break;
   case 8:
    if (ReferenceEquals(prop, IsDetailProperty)) return IsDetail;
    if (ReferenceEquals(prop, ChildrenProperty)) return Children;
    break;
   case 15:
    if (ReferenceEquals(prop, SortExpressionsProperty)) return SortExpressions;
    break;
   case 16:
    if (ReferenceEquals(prop, GroupExpressionsProperty)) return GroupExpressions;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) { Name = ((string)value); return; }
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Filters");
    break;
   case 8:
    if (ReferenceEquals(prop, IsDetailProperty)) { IsDetail = ((bool)value); return; }
    if (ReferenceEquals(prop, ChildrenProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Children");
    break;
   case 15:
    if (ReferenceEquals(prop, SortExpressionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("SortExpressions");
    break;
   case 16:
    if (ReferenceEquals(prop, GroupExpressionsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("GroupExpressions");
    break;
   }
   base.SetValue(prop, value);
  }

  public string Name
  {
   get { return _name; }
   set
   {
    if (_name != value)
    {
     DataObjectImpl.SetValue(this, NameProperty, value, null, ref _name);
    }
   }
  }

  public bool IsDetail
  {
   get { return _isDetail; }
   set
   {
    if (_isDetail != value)
    {
     DataObjectImpl.SetValue(this, IsDetailProperty, value, null, ref _isDetail);
    }
   }
  }

  public DataCollection<Group> Children
  {
   get
   {
    if (_children == null)
    {
     _children = new DataCollection<Group>(this, ChildrenProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ChildrenProperty, _children);
    }
    return _children;
   }
  }

  public DataCollection<GroupExpression> GroupExpressions
  {
   get
   {
    if (_groupExpressions == null)
    {
     _groupExpressions = new DataCollection<GroupExpression>(this, GroupExpressionsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, GroupExpressionsProperty, _groupExpressions);
    }
    return _groupExpressions;
   }
  }

  public DataCollection<SortExpression> SortExpressions
  {
   get
   {
    if (_sortExpressions == null)
    {
     _sortExpressions = new DataCollection<SortExpression>(this, SortExpressionsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, SortExpressionsProperty, _sortExpressions);
    }
    return _sortExpressions;
   }
  }

  public DataCollection<Filter> Filters
  {
   get
   {
    if (_filters == null)
    {
     _filters = new DataCollection<Filter>(this, FiltersProperty);
     DataObjectImpl.NotifyCollectionCreated(this, FiltersProperty, _filters);
    }
    return _filters;
   }
  }

  private string _name = string.Empty;
  private bool _isDetail;
  private DataCollection<Group> _children;
  private DataCollection<GroupExpression> _groupExpressions;
  private DataCollection<SortExpression> _sortExpressions;
  private DataCollection<Filter> _filters;
 } // class Group

} // namespace Synetors.Reports
