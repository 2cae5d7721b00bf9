using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// An expression whose value groups the rows.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class GroupExpression : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "GroupExpression"
   , DataTypeKind.Regular
   , typeof(GroupExpression)
   , typeof(DataObject)
   , null
   , t => new GroupExpression()
   , LoadTypeMembers
   , null);
  public GroupExpression()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(ExpressionProperty);
  }
  public static readonly DataProperty ExpressionProperty = DataProperty.Create(DataTypeInstance, "Expression", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(ExpressionProperty, _expression);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, ExpressionProperty)) return Expression;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, ExpressionProperty)) { Expression = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string Expression
  {
   get { return _expression; }
   set
   {
    if (_expression != value)
    {
     DataObjectImpl.SetValue(this, ExpressionProperty, value, null, ref _expression);
    }
   }
  }

  private string _expression = string.Empty;
 } // class GroupExpression

} // namespace Synetors.Reports
