/*
 * Thrown when the registry is used in the wrong frozen state.
 */
using System;
namespace Synetors.Models.Data.Adapters
{
	public class IllegalStateException : Exception
	{
		internal IllegalStateException(string message)
			: base(message)
		{
		}
	}
}
