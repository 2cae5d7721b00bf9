using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// An expression the rows are sorted by.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class SortExpression : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "SortExpression"
   , DataTypeKind.Regular
   , typeof(SortExpression)
   , typeof(DataObject)
   , null
   , t => new SortExpression()
   , LoadTypeMembers
   , null);
  public SortExpression()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(ExpressionProperty);
   collection.Add(IsDescendingProperty);
  }
  public static readonly DataProperty ExpressionProperty = DataProperty.Create(DataTypeInstance, "Expression", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty IsDescendingProperty = DataProperty.Create(DataTypeInstance, "IsDescending", typeof(bool), false, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(ExpressionProperty, _expression);
   writer.WriteBool(IsDescendingProperty, _isDescending);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 10:
    if (ReferenceEquals(prop, ExpressionProperty)) return Expression;
    break;
   case 12:
    if (ReferenceEquals(prop, IsDescendingProperty)) return IsDescending;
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
   case 12:
    if (ReferenceEquals(prop, IsDescendingProperty)) { IsDescending = ((bool)value); return; }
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

  public bool IsDescending
  {
   get { return _isDescending; }
   set
   {
    if (_isDescending != value)
    {
     DataObjectImpl.SetValue(this, IsDescendingProperty, value, null, ref _isDescending);
    }
   }
  }

  private string _expression = string.Empty;
  private bool _isDescending;
 } // class SortExpression

} // namespace Synetors.Reports
