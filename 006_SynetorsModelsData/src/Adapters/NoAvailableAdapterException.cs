/*
 * Thrown by AdapterRegistry.Require when no adapter can be obtained.
 */
using System;

namespace Synetors.Models.Data.Adapters
{
	public class NoAvailableAdapterException : Exception
	{
		internal NoAvailableAdapterException(string message)
			: base(message)
		{
		}
	}
}
