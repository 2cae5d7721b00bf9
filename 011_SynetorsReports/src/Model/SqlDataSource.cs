using System;
using System.CodeDom.Compiler;
using Synetors.Models.Data;
using Synetors.Models.Data.Serialization;
namespace Synetors.Reports
{
    /// <summary>
    /// A data source read from a database through a connection string.
    /// </summary>
    [GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
 internal class SqlDataSource : DataSource
 {
  public static readonly DataType DataTypeInstance = new DataType(
   "Synetors.Reports"
   , "SqlDataSource"
   , DataTypeKind.Regular
   , typeof(SqlDataSource)
   , typeof(DataSource)
   , null
   , t => new SqlDataSource()
   , LoadTypeMembers
   , null);
  public SqlDataSource()
  {
  }
  private static void LoadTypeMembers(DataType type, DataCollection<DataMember> collection)
  {
   collection.Capacity = 4;
   collection.Add(ConnectionNameProperty);
   collection.Add(ConnectionStringProperty);
   collection.Add(DataProviderProperty);
   collection.Add(ConnectionLocationProperty);
  }
  public static readonly DataProperty ConnectionNameProperty = DataProperty.Create(DataTypeInstance, "ConnectionName", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ConnectionStringProperty = DataProperty.Create(DataTypeInstance, "ConnectionString", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty DataProviderProperty = DataProperty.Create(DataTypeInstance, "DataProvider", typeof(string), string.Empty, DataPropertyFlags.None);
  public static readonly DataProperty ConnectionLocationProperty = DataProperty.Create(DataTypeInstance, "ConnectionLocation", ConnectionLocationDataType.Instance, default(ConnectionLocation), DataPropertyFlags.None);
  public override DataType GetDataType()
  {
   return DataTypeInstance;
  }

  // Protected overrides of DataObject
  protected override void WriteValues(IDataPropertyWriter writer)
  {
   writer.WriteString(ConnectionNameProperty, _connectionName);
   writer.WriteString(ConnectionStringProperty, _connectionString);
   writer.WriteString(DataProviderProperty, _dataProvider);
   writer.WriteEnum(ConnectionLocationProperty, (int)_connectionLocation, false);
   base.WriteValues(writer);
  }
  protected override object GetValue(DataProperty prop, bool createDefaultInstance)
  {
   switch (prop.Name.Length)
   {
   case 12:
    if (ReferenceEquals(prop, DataProviderProperty)) return DataProvider;
    break;
   case 14:
    if (ReferenceEquals(prop, ConnectionNameProperty)) return ConnectionName;
    break;
   case 16:
    if (ReferenceEquals(prop, ConnectionStringProperty)) return ConnectionString;
    break;
   case 18:
    if (ReferenceEquals(prop, ConnectionLocationProperty)) return ConnectionLocation;
    break;
   }
   return base.GetValue(prop, createDefaultInstance);
  }
  protected override void SetValue(DataProperty prop, object value)
  {
   switch (prop.Name.Length)
   {
   case 12:
    if (ReferenceEquals(prop, DataProviderProperty)) { DataProvider = ((string)value); return; }
    break;
   case 14:
    if (ReferenceEquals(prop, ConnectionNameProperty)) { ConnectionName = ((string)value); return; }
    break;
   case 16:
    if (ReferenceEquals(prop, ConnectionStringProperty)) { ConnectionString = ((string)value); return; }
    break;
   case 18:
    if (ReferenceEquals(prop, ConnectionLocationProperty)) { ConnectionLocation = ((ConnectionLocation)value); return; }
    break;
   }
   base.SetValue(prop, value);
  }

  public string ConnectionName
  {
   get { return _connectionName; }
   set
   {
    if (_connectionName != value)
    {
     DataObjectImpl.SetValue(this, ConnectionNameProperty, value, null, ref _connectionName);
    }
   }
  }

  public string ConnectionString
  {
   get { return _connectionString; }
   set
   {
    if (_connectionString != value)
    {
     DataObjectImpl.SetValue(this, ConnectionStringProperty, value, null, ref _connectionString);
    }
   }
  }

  public string DataProvider
  {
   get { return _dataProvider; }
   set
   {
    if (_dataProvider != value)
    {
     DataObjectImpl.SetValue(this, DataProviderProperty, value, null, ref _dataProvider);
    }
   }
  }

  public ConnectionLocation ConnectionLocation
  {
   get { return _connectionLocation; }
   set
   {
    if (_connectionLocation != value)
    {
     DataObjectImpl.SetValue(this, ConnectionLocationProperty, value, null, ref _connectionLocation);
    }
   }
  }

  private string _connectionName = string.Empty;
  private string _connectionString = string.Empty;
  private string _dataProvider = string.Empty;
  private ConnectionLocation _connectionLocation;
 } // class SqlDataSource

} // namespace Synetors.Reports
