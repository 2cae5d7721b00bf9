/*
 * AdapterRegistry.Require catches this and throws NoAvailableAdapterException in its place.
 */
using System;

namespace Synetors.Models.Data.Adapters
{
	public class InvalidAdapterTypeException : Exception
	{
		internal InvalidAdapterTypeException(string message)
			: base(message)
		{
		}
	}
}
