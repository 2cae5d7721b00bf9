/*
 * Its internal constructor means only this assembly can create it.
 */
using System;

namespace Synetors.Models.Data.Adapters
{
	public class InternalException : Exception
	{
		internal InternalException(string message)
			: base(message)
		{
		}
	}
}
