/*
 * Turns a reflected constructor into a compiled delegate that takes the constructor's parameters
 * in order. It records the parameter types and lazily provides one reusable argument array sized
 * to match.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Synetors.Models.Data.Adapters
{
	internal class ConstructorEntry
	{
		private readonly Delegate _constructor;
		private readonly Type[] _parameters;
		private Object[] _arguments;

		public ConstructorEntry(ConstructorInfo info)
		{
			var reflectedParameters = info.GetParameters();

			_parameters = new Type[reflectedParameters.Length];
			for (int i = 0; i < reflectedParameters.Length; i++)
			{
				this._parameters[i] = reflectedParameters[i].ParameterType;
			}

			var parameters = new ParameterExpression[this._parameters.Length];
			for (int i = 0; i < this._parameters.Length; i++)
			{
				parameters[i] = Expression.Parameter(this._parameters[i], "p" + i);
			}
			// The delegate's type is not fixed at compile time, so callers must cast it or invoke
			// it dynamically.
			this._constructor = Expression.Lambda(Expression.New(info, parameters), parameters).Compile();
		}

		public Delegate Constructor { get { return this._constructor; } }

		public Type[] Parameters { get { return this._parameters; } }

		internal Object[] PreallocArguments
		{
			get
			{
				// The array is created on first access and then shared, so each use overwrites the
				// previous arguments.
				if (_arguments == null)
				{
					_arguments = new Object[_parameters.Length];
				}
				return _arguments;
			}
		}
	}
}
