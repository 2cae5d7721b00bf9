using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A parameter passed to a data source: its name, the name of its type and an expression for its value.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class DataSourceParameter : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DataSourceParameter"
   , DataTypeKind.Regular
   , typeof(DataSourceParameter)
   , typeof(DataObject)
   , null
   , t => new DataSourceParameter()
   , LoadTypeMembers
   , null);
  public DataSourceParameter()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 3;
   collection.Add(NameProperty);
   collection.Add(TypeProperty);
   collection.Add(ValueProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty TypeProperty = DataProperty.Create(DataTypeInstance, "Type", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ValueProperty = DataProperty.Create(DataTypeInstance, "Value", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteString(TypeProperty, _type);
   writer.WriteString(ValueProperty, _value);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    if (ReferenceEquals(prop, TypeProperty)) return Type;
    break;
   case 5:
    if (ReferenceEquals(prop, ValueProperty)) return Value;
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
    if (ReferenceEquals(prop, TypeProperty)) { Type = ((string)value); return; }
    break;
   case 5:
    if (ReferenceEquals(prop, ValueProperty)) { Value = ((string)value); return; }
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

  public string Type
  {
   get { return _type; }
   set
   {
    if (_type != value)
    {
     DataObjectImpl.SetValue(this, TypeProperty, value, null, ref _type);
    }
   }
  }

  public string Value
  {
   get { return _value; }
   set
   {
    if (_value != value)
    {
     DataObjectImpl.SetValue(this, ValueProperty, value, null, ref _value);
    }
   }
  }

  private string _name = string.Empty;
  private string _type = string.Empty;
  private string _value = string.Empty;

  internal DataSourceParameter Clone()
  {
   return new DataSourceParameter { Name = this.Name, Type = this.Type, Value = this.Value };
  }
 } // class DataSourceParameter

} // namespace Synetors.Reports
