/*
 * Lets a non-generic sequence be enumerated as IEnumerable<object>, casting each item lazily,
 * while the non-generic enumerator comes straight from the wrapped data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Synetors.Reports.Engine.Data
{
	class EnumerableAdapter : IEnumerable<object>
	{
		private readonly IEnumerable _data;

		public EnumerableAdapter(IEnumerable data)
		{
			_data = data;
		}

		public IEnumerator<object> GetEnumerator()
		{
			return _data.Cast<object>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _data.GetEnumerator();
		}
	}
}
