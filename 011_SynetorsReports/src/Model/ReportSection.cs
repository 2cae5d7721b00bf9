using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the sections that belong to the report body (not to the page).
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class ReportSection : Section
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ReportSection"
   , DataTypeKind.Regular
   , typeof(ReportSection)
   , typeof(Section)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected ReportSection()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(InsertPageBreakBeforeProperty);
   collection.Add(InsertPageBreakAfterProperty);
  }
  public static readonly DataProperty InsertPageBreakBeforeProperty = DataProperty.Create(DataTypeInstance, "InsertPageBreakBefore", typeof(bool), false, DataPropertyFlags.None);
  public static readonly DataProperty InsertPageBreakAfterProperty = DataProperty.Create(DataTypeInstance, "InsertPageBreakAfter", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteBool(InsertPageBreakBeforeProperty, _insertPageBreakBefore);
   writer.WriteBool(InsertPageBreakAfterProperty, _insertPageBreakAfter);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 20:
    if (ReferenceEquals(prop, InsertPageBreakAfterProperty)) return InsertPageBreakAfter;
    break;
   case 21:
    if (ReferenceEquals(prop, InsertPageBreakBeforeProperty)) return InsertPageBreakBefore;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 20:
    if (ReferenceEquals(prop, InsertPageBreakAfterProperty)) { InsertPageBreakAfter = ((bool)value); return; }
    break;
   case 21:
    if (ReferenceEquals(prop, InsertPageBreakBeforeProperty)) { InsertPageBreakBefore = ((bool)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public bool InsertPageBreakBefore
  {
   get { return _insertPageBreakBefore; }
   set
   {
    if (_insertPageBreakBefore != value)
    {
     DataObjectImpl.SetValue(this, InsertPageBreakBeforeProperty, value, null, ref _insertPageBreakBefore);
    }
   }
  }

  public bool InsertPageBreakAfter
  {
   get { return _insertPageBreakAfter; }
   set
   {
    if (_insertPageBreakAfter != value)
    {
     DataObjectImpl.SetValue(this, InsertPageBreakAfterProperty, value, null, ref _insertPageBreakAfter);
    }
   }
  }

  private bool _insertPageBreakBefore;
  private bool _insertPageBreakAfter;
 } // class ReportSection

} // namespace Synetors.Reports
