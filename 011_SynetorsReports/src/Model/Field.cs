using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A field of a data source: its name and the name of its type.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class Field : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "Field"
   , DataTypeKind.Regular
   , typeof(Field)
   , typeof(DataObject)
   , null
   , t => new Field()
   , LoadTypeMembers
   , null);
  public Field()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 2;
   collection.Add(NameProperty);
   collection.Add(FieldTypeStringProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty FieldTypeStringProperty = DataProperty.Create(DataTypeInstance, "FieldTypeString", typeof(string), string.Empty, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   writer.WriteString(FieldTypeStringProperty, _fieldTypeString);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    break;
   case 15:
    if (ReferenceEquals(prop, FieldTypeStringProperty)) return FieldTypeString;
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
    break;
   case 15:
    if (ReferenceEquals(prop, FieldTypeStringProperty)) { FieldTypeString = ((string)value); return; }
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

  public string FieldTypeString
  {
   get { return _fieldTypeString; }
   set
   {
    if (_fieldTypeString != value)
    {
     DataObjectImpl.SetValue(this, FieldTypeStringProperty, value, null, ref _fieldTypeString);
    }
   }
  }

  private string _name = string.Empty;
  private string _fieldTypeString = string.Empty;

  internal Field Clone()
  {
   return new Field { Name = this.Name, FieldTypeString = this.FieldTypeString };
  }
 } // class Field

} // namespace Synetors.Reports
