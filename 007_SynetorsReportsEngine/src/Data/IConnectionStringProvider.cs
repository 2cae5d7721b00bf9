/*
 * Contract for looking up connection string data by connection name and location.
 */
namespace Synetors.Reports.Engine.Data
{
    internal interface IConnectionStringProvider
    {
        ConnectionStringData GetConnectionString(string connectionName, ConnectionLocation location);
    }
}
