using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A horizontal band of the report that holds report items.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Section : ReportItem
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Section"
   , DataTypeKind.Regular
   , typeof(Section)
   , typeof(ReportItem)
   , null
   , t => new Section()
   , LoadTypeMembers
   , null);
  public Section()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(ChildrenProperty);
   collection.Add(BackgroundProperty);
  }
  public static readonly DataProperty ChildrenProperty = DataProperty.Create(DataTypeInstance, "Children", typeof(DataCollection<ReportItem>), null, DataPropertyFlags.None);
  public static readonly DataProperty BackgroundProperty = DataProperty.Create(DataTypeInstance, "Background", ColorDataType.Instance, new Color("Transparent"), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   if (_children != null)
   {
    writer.WriteDataObject(ChildrenProperty, _children);
   }
   writer.WriteObject(BackgroundProperty, _background);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 8:
    if (ReferenceEquals(prop, ChildrenProperty)) return Children;
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) return Background;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 8:
    if (ReferenceEquals(prop, ChildrenProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Children");
    break;
   case 10:
    if (ReferenceEquals(prop, BackgroundProperty)) { Background = ((Color)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public DataCollection<ReportItem> Children
  {
   get
   {
    if (_children == null)
    {
     _children = new DataCollection<ReportItem>(this, ChildrenProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ChildrenProperty, _children);
    }
    return _children;
   }
  }

  public Color Background
  {
   get { return _background; }
   set
   {
    if (!Equals(_background, value))
    {
     DataObjectImpl.SetValue(this, BackgroundProperty, value, null, ref _background);
    }
   }
  }

  private DataCollection<ReportItem> _children;
  private Color _background = new Color("Transparent");

  /// <summary>
  /// The section's items; the same list as the typed Children property.
  /// </summary>
  protected override System.Collections.IEnumerable GetChildren()
  {
   return this.Children;
  }
 } // class Section

} // namespace Synetors.Reports
