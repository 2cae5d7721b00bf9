using System.Collections.Generic;


namespace Synetors.Reports.Expressions
{
#region IsNullFunctionCall

	/// <summary>
	/// Represents the  built in IsNull function call.
	/// Returns a boolean indicating whether or not the argument is null reference..
	/// </summary>
	internal sealed class IsNullFunctionCall : FunctionCall
	{
		#region Constructors
		#region Public

		/// <summary>
		/// Initializes an instance of <see cref="IsNullFunctionCall"/>
		/// </summary>
		public IsNullFunctionCall()
			: base()
		{
            this.FunctionType = Synetors.Reports.Expressions.FunctionType.BuiltIn;

			this.Name = "IsNull";

		}

		#endregion

		#endregion

		#region FunctionCall

		/// <summary>
		/// Evaluates the function call.
		/// </summary>
		/// <param name="arguments">The arguments.</param>
		/// <returns>The result of the evaluation.</returns>
		public override object Evaluate(params object[] arguments)
		{
			// The check covers the array only. A null element is exactly what this function tests
			// for, and it yields true.
			DataContract.NotNull(arguments, "arguments");

			// check the arguments
			if (1 != arguments.Length)
			{
				// Any other argument count yields null rather than false, so the caller gets no
				// boolean result.
				return null;
			}

			// evaluate 
			return arguments[0] == null;
		}

		#endregion

		#region Methods
		#region Static

		/// <summary>
		/// Gets the function signatures.
		/// </summary>
		/// <returns>A collection of arguments.</returns>
		internal static IEnumerable<IsNullFunctionCall> GetFunctionSignatures()
		{
			var functionCalls = new List<IsNullFunctionCall>();

			// Creates one overload per supported type. Each takes a single argument and always
			// returns bool.
			foreach (var type in ReflectionTypeHelper.SupportedTypes.Values)
			{
				IsNullFunctionCall functionCall = new IsNullFunctionCall
				{
					ReturnType = new ReflectionType(typeof(bool)),
					Parameters = new List<Variable>()
					{
						new Variable()
						{
							Name = "argument",
							VariableType = type
						}
					}
				};

				functionCalls.Add(functionCall);
			}

			return functionCalls;
		}

		#endregion
		#endregion
	}

#endregion // IsNullFunctionCall

}
