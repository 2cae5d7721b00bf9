/*
 * Defines a data object holding a name, a type name and a value, described to the data model
 * through its DataType and three DataProperty fields. GetValue and SetValue map a DataProperty
 * back to its typed property, WriteValues hands the three values to a writer, and each setter
 * passes a changed value to DataObjectImpl.SetValue.
 */
using System;
using System.ComponentModel;
using Synetors.Models.Data;
using Synetors.Models.Data.Clone;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports.Instance
{
    /// <summary>
    /// Generated data object that records a bound value and its type name, kept so that a
    /// formatted value can be formatted again later.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class BindingValue : global::Synetors.Models.Data.DataObject
 {
  /// <summary>
  /// Static initializers run in textual order, so this is set before the DataProperty fields below
  /// pass it to DataProperty.Create.
  /// </summary>
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports.Instance"
   , "BindingValue"
   , DataTypeKind.Value
   , typeof(BindingValue)
   , typeof(DataObject)
    , null
   , t => new BindingValue()
   , LoadTypeMembers
   , null);
  public BindingValue()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   // The order added here is the member order of the type: Name, Type, Value.
   collection.Capacity = 3;
   collection.Add(NameProperty);
   collection.Add(TypeProperty);
   collection.Add(ValueProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty TypeProperty = DataProperty.Create(DataTypeInstance, "Type", typeof(string), null, default(DataPropertyFlags));
  public static readonly DataProperty ValueProperty = DataProperty.Create(DataTypeInstance, "Value", typeof(object), null, default(DataPropertyFlags));
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteString(TypeProperty, _type);
   writer.WriteObject(ValueProperty, _value);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   // Switching on the name length first leaves at most two reference checks: Name and Type both
   // have four letters, Value five; any other property goes to the base class.
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    if (ReferenceEquals(prop, TypeProperty)) return Type;			break;
   case 5:
    if (ReferenceEquals(prop, ValueProperty)) return Value;			break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 4:
    // The casts need a string for Name and Type; Value takes any object, null included.
    if (ReferenceEquals(prop, NameProperty)) { Name = ((string)value); return; }
    if (ReferenceEquals(prop, TypeProperty)) { Type = ((string)value); return; }			break;
   case 5:
    if (ReferenceEquals(prop, ValueProperty)) { Value = ((object)value); return; }			break;
   }
   base.SetValue(prop, value);
  }
  public string Name
  {
   get { return _name; }
   set
   {
   	// String != compares text, so assigning equal text does not call SetValue.
   	if(_name != value)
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
   	if(_type != value)
   	{
   		DataObjectImpl.SetValue(this, TypeProperty, value, null, ref _type);
   	}
   }
  }
  public object Value
  {
   get { return _value; }
   set
   {
   	// For object, != compares references: an int 5 boxed twice gives two different objects, so
   	// storing it again counts as a change and goes through SetValue.
   	if(_value != value)
   	{
   		DataObjectImpl.SetValue(this, ValueProperty, value, null, ref _value);
   	}
   }
  }
  private string _name;
  private string _type;
  private object _value;
 } // class BindingValue

} // namespace Synetors.Reports.Instance
