using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// The section repeated for each row of the report's data.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class DetailSection : ReportSection
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DetailSection"
   , DataTypeKind.Regular
   , typeof(DetailSection)
   , typeof(ReportSection)
   , null
   , t => new DetailSection()
   , LoadTypeMembers
   , null);
  public DetailSection()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(GroupNameProperty);
  }
  public static readonly DataProperty GroupNameProperty = DataProperty.Create(DataTypeInstance, "GroupName", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(GroupNameProperty, _groupName);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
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

  private string _groupName = string.Empty;
 } // class DetailSection

} // namespace Synetors.Reports
