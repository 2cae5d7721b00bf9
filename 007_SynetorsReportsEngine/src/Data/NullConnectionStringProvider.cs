/*
 * Provides a lazily created, lock-guarded single instance of a connection-string provider that
 * answers null for any connection name and location.
 */
namespace Synetors.Reports.Engine.Data
{
	internal sealed class NullConnectionStringProvider : IConnectionStringProvider
	{
		private static readonly object Padlock = new object();

		private static NullConnectionStringProvider _instance;

		internal static NullConnectionStringProvider Instance
		{
			get
			{
				// The lock makes concurrent first calls agree on one instance.
				lock (Padlock)
				{
					return _instance ?? (_instance = new NullConnectionStringProvider());
				}
			}
		}

		public ConnectionStringData GetConnectionString(string connectionName, ConnectionLocation location)
		{
			return null;
		}
	}
}
