using System;
using System.Collections.Generic;

namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a variable in a custom evaluation context.
	/// </summary>
	internal class Variable
	{
		/// <summary>
		/// Value holds a delegate, so each call yields the value at that moment.
		/// </summary>
		public string Name { get; set; }

		public IType VariableType { get; set; }

		public Func<object> Value { get; set; }

		internal Dictionary<string, Variable> Children { get; set; }
	}
}
