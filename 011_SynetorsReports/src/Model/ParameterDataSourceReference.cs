using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Where a parameter takes its valid values: a data source and the members for value and label.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class ParameterDataSourceReference : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "ParameterDataSourceReference"
   , DataTypeKind.Regular
   , typeof(ParameterDataSourceReference)
   , typeof(DataObject)
   , null
   , t => new ParameterDataSourceReference()
   , LoadTypeMembers
   , null);
  public ParameterDataSourceReference()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(DataSourceNameProperty);
   collection.Add(ValueMemberProperty);
   collection.Add(LabelMemberProperty);
  }
  public static readonly DataProperty DataSourceNameProperty = DataProperty.Create(DataTypeInstance, "DataSourceName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ValueMemberProperty = DataProperty.Create(DataTypeInstance, "ValueMember", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty LabelMemberProperty = DataProperty.Create(DataTypeInstance, "LabelMember", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(DataSourceNameProperty, _dataSourceName);
   writer.WriteString(ValueMemberProperty, _valueMember);
   writer.WriteString(LabelMemberProperty, _labelMember);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 11:
    if (ReferenceEquals(prop, ValueMemberProperty)) return ValueMember;
    if (ReferenceEquals(prop, LabelMemberProperty)) return LabelMember;
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) return DataSourceName;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 11:
    if (ReferenceEquals(prop, ValueMemberProperty)) { ValueMember = ((string)value); return; }
    if (ReferenceEquals(prop, LabelMemberProperty)) { LabelMember = ((string)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, DataSourceNameProperty)) { DataSourceName = ((string)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string DataSourceName
  {
   get { return _dataSourceName; }
   set
   {
    if (_dataSourceName != value)
    {
     DataObjectImpl.SetValue(this, DataSourceNameProperty, value, null, ref _dataSourceName);
    }
   }
  }

  public string ValueMember
  {
   get { return _valueMember; }
   set
   {
    if (_valueMember != value)
    {
     DataObjectImpl.SetValue(this, ValueMemberProperty, value, null, ref _valueMember);
    }
   }
  }

  public string LabelMember
  {
   get { return _labelMember; }
   set
   {
    if (_labelMember != value)
    {
     DataObjectImpl.SetValue(this, LabelMemberProperty, value, null, ref _labelMember);
    }
   }
  }

  private string _dataSourceName = string.Empty;
  private string _valueMember = string.Empty;
  private string _labelMember = string.Empty;

  internal bool MyEquals(ParameterDataSourceReference other)
  {
   return other != null
    && string.Equals(this.DataSourceName, other.DataSourceName, StringComparison.Ordinal)
    && string.Equals(this.ValueMember, other.ValueMember, StringComparison.Ordinal)
    && string.Equals(this.LabelMember, other.LabelMember, StringComparison.Ordinal);
  }
 } // class ParameterDataSourceReference

} // namespace Synetors.Reports
