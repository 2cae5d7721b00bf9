namespace Synetors.Reports
{
    /// <summary>
    /// A connection string and the name of its data provider, as a connection string provider
    /// hands them to a SQL data source.
    /// </summary>
    internal class ConnectionStringData
    {
        public string ConnectionString { get; set; }

        public string ProviderName { get; set; }
    }
}
