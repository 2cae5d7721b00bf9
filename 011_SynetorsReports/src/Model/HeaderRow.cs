using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A table header row.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class HeaderRow : TabularRow
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "HeaderRow"
   , DataTypeKind.Regular
   , typeof(HeaderRow)
   , typeof(TabularRow)
   , null
   , t => new HeaderRow()
   , LoadTypeMembers
   , null);
  public HeaderRow()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(RepeatInNewPageProperty);
  }
  public static readonly DataProperty RepeatInNewPageProperty = DataProperty.Create(DataTypeInstance, "RepeatInNewPage", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteBool(RepeatInNewPageProperty, _repeatInNewPage);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 15:
    if (ReferenceEquals(prop, RepeatInNewPageProperty)) return RepeatInNewPage;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 15:
    if (ReferenceEquals(prop, RepeatInNewPageProperty)) { RepeatInNewPage = ((bool)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public bool RepeatInNewPage
  {
   get { return _repeatInNewPage; }
   set
   {
    if (_repeatInNewPage != value)
    {
     DataObjectImpl.SetValue(this, RepeatInNewPageProperty, value, null, ref _repeatInNewPage);
    }
   }
  }

  private bool _repeatInNewPage;

  public override RowType Type
  {
   get { return RowType.Header; }
  }
 } // class HeaderRow

} // namespace Synetors.Reports
