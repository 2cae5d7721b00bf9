using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// Base of the report data sources: a name, its fields and its parameters.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal abstract class DataSource : DataObject
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "DataSource"
   , DataTypeKind.Regular
   , typeof(DataSource)
   , typeof(DataObject)
   , null
   , DataObjectImpl.ThrowCreateInstanceNotSupported
   , LoadTypeMembers
   , null);
  protected DataSource()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 4;
   collection.Add(NameProperty);
   collection.Add(FieldsProperty);
   collection.Add(ParametersProperty);
   collection.Add(FiltersProperty);
  }
  public static readonly DataProperty NameProperty = DataProperty.Create(DataTypeInstance, "Name", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty FieldsProperty = DataProperty.Create(DataTypeInstance, "Fields", typeof(DataCollection<Field>), null, DataPropertyFlags.None);
  public static readonly DataProperty ParametersProperty = DataProperty.Create(DataTypeInstance, "Parameters", typeof(DataCollection<DataSourceParameter>), null, DataPropertyFlags.None);
  public static readonly DataProperty FiltersProperty = DataProperty.Create(DataTypeInstance, "Filters", typeof(DataCollection<Filter>), null, DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(NameProperty, _name);
   if (_fields != null)
   {
    writer.WriteDataObject(FieldsProperty, _fields);
   }
   if (_parameters != null)
   {
    writer.WriteDataObject(ParametersProperty, _parameters);
   }
   if (_filters != null)
   {
    writer.WriteDataObject(FiltersProperty, _filters);
   }
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 4:
    if (ReferenceEquals(prop, NameProperty)) return Name;
    break;
   case 6:
    if (ReferenceEquals(prop, FieldsProperty)) return Fields;
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) return Filters;
    break;
   case 10:
    if (ReferenceEquals(prop, ParametersProperty)) return Parameters;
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
   case 6:
    if (ReferenceEquals(prop, FieldsProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Fields");
    break;
   case 7:
    if (ReferenceEquals(prop, FiltersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Filters");
    break;
   case 10:
    if (ReferenceEquals(prop, ParametersProperty)) DataObjectImpl.ThrowCannotSetCollectionProperty("Parameters");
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

  public DataCollection<Field> Fields
  {
   get
   {
    if (_fields == null)
    {
     _fields = new DataCollection<Field>(this, FieldsProperty);
     DataObjectImpl.NotifyCollectionCreated(this, FieldsProperty, _fields);
    }
    return _fields;
   }
  }

  public DataCollection<DataSourceParameter> Parameters
  {
   get
   {
    if (_parameters == null)
    {
     _parameters = new DataCollection<DataSourceParameter>(this, ParametersProperty);
     DataObjectImpl.NotifyCollectionCreated(this, ParametersProperty, _parameters);
    }
    return _parameters;
   }
  }

  public DataCollection<Filter> Filters
  {
   get
   {
    if (_filters == null)
    {
     _filters = new DataCollection<Filter>(this, FiltersProperty);
     DataObjectImpl.NotifyCollectionCreated(this, FiltersProperty, _filters);
    }
    return _filters;
   }
  }

  private string _name = string.Empty;
  private DataCollection<Field> _fields;
  private DataCollection<DataSourceParameter> _parameters;
  private DataCollection<Filter> _filters;

  /// <summary>
  /// True when obj is a data source with the same settings; each kind compares its own.
  /// </summary>
  internal virtual bool Unchanged(object obj)
  {
   DataSource other = obj as DataSource;
   return other != null && other.GetType() == this.GetType() && this.Name.Equals(other.Name, StringComparison.InvariantCulture);
  }
 } // class DataSource

} // namespace Synetors.Reports
