/*
 * Holds a fixed binding context, source object and target object, set once by the constructor and
 * read through properties; ToString renders the pair as "source -> target", and a null side prints
 * as an empty string.
 */
using Synetors.Models.Data;

namespace Synetors.Models.Data.Bindings
{
	public class DataBindingRelation
	{
		readonly DataBindingContext _context;
		readonly object _source;
		readonly object _target;
		#region Constructor
		public DataBindingRelation(DataBindingContext context, object source, object target)
		{
			_context = context;
			_source = source;
			_target = target;
		}
		#endregion Constructor
		#region Public properties
		public DataBindingContext Context { get { return _context; } }
		public object Source { get { return _source; } }
		public object Target { get { return _target; } }
		#endregion Public properties 

		public override string ToString()
		{
			return Source + " -> " + Target;
		}
	}
}
