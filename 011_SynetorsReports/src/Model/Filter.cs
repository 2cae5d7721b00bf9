using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// An expression that keeps the rows for which it is true.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Filter : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Filter"
   , DataTypeKind.Regular
   , typeof(Filter)
   , typeof(DataObject)
   , null
   , t => new Filter()
   , LoadTypeMembers
   , null);
  public Filter()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 1;
   collection.Add(FilterExpressionProperty);
  }
  public static readonly DataProperty FilterExpressionProperty = DataProperty.Create(DataTypeInstance, "FilterExpression", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(FilterExpressionProperty, _filterExpression);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 16:
    if (ReferenceEquals(prop, FilterExpressionProperty)) return FilterExpression;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 16:
    if (ReferenceEquals(prop, FilterExpressionProperty)) { FilterExpression = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string FilterExpression
  {
   get { return _filterExpression; }
   set
   {
    if (_filterExpression != value)
    {
     DataObjectImpl.SetValue(this, FilterExpressionProperty, value, null, ref _filterExpression);
    }
   }
  }

  private string _filterExpression = string.Empty;
 } // class Filter

} // namespace Synetors.Reports
