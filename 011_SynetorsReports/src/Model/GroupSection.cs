using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the group header and footer sections, named after the group they belong to.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class GroupSection : ReportSection
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "GroupSection"
   , DataTypeKind.Regular
   , typeof(GroupSection)
   , typeof(ReportSection)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected GroupSection()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(GroupNameProperty);
   collection.Add(KeepTogetherProperty);
  }
  public static readonly DataProperty GroupNameProperty = DataProperty.Create(DataTypeInstance, "GroupName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty KeepTogetherProperty = DataProperty.Create(DataTypeInstance, "KeepTogether", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(GroupNameProperty, _groupName);
   writer.WriteBool(KeepTogetherProperty, _keepTogether);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 9:
    if (ReferenceEquals(prop, GroupNameProperty)) return GroupName;
    break;
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) return KeepTogether;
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
   case 12:
    if (ReferenceEquals(prop, KeepTogetherProperty)) { KeepTogether = ((bool)value); return; }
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

  public bool KeepTogether
  {
   get { return _keepTogether; }
   set
   {
    if (_keepTogether != value)
    {
     DataObjectImpl.SetValue(this, KeepTogetherProperty, value, null, ref _keepTogether);
    }
   }
  }

  private string _groupName = string.Empty;
  private bool _keepTogether;
 } // class GroupSection

} // namespace Synetors.Reports
