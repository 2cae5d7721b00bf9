using System.Collections.Generic;


namespace Synetors.Reports.Expressions
{

#region IfFunctionCall

	/// <summary>
	/// Represents the  built in If function call.
	/// Returns a value indicating whether a specified expression is true and should return one
	/// value or another.
	/// </summary>
	internal sealed class IfFunctionCall : FunctionCall
	{
		#region Constructors
		#region Public

		/// <summary>
		/// Initializes an instance of <see cref="IfFunctionCall"/>
		/// </summary>
		public IfFunctionCall()
			: base()
		{
            this.FunctionType = Synetors.Reports.Expressions.FunctionType.BuiltIn;

			this.Name = "If";
		}

		#endregion

		#endregion

		#region FunctionCall

		/// <summary>
		/// Evaluates the function call.
		/// </summary>
		/// <param name="arguments">The passed arguments.</param>
		/// <returns>The result of the evaluation.</returns>
		public override object Evaluate(params object[] arguments)
		{
			// Both branch values arrive already evaluated; this method only chooses between them.
			DataContract.NotNull(arguments, "arguments");

			// check the arguments
			if (3 != arguments.Length ||
				null == arguments[0] ||
				false == ReflectionTypeHelper.IsOfType<bool>(arguments[0].GetType())
			)
			{
				// A wrong argument count, a null condition or a non-bool condition yields null
				// instead of either branch.
				return null;
			}

			// evaluate the 'test' expression if true return 'value if true'
			if ((bool)arguments[0])
			{
				return arguments[1];
			}

			// if 'test' is false return 'valueIfFalse'
			return arguments[2];
		}

		#endregion

		#region Methods
		#region Static

		/// <summary>
		/// Gets the function signatures.
		/// </summary>
		/// <returns>A collection of argumnets.</returns>
		internal static IEnumerable<IfFunctionCall> GetFunctionSignatures()
		{
			var functionCalls = new List<IfFunctionCall>();

			// Creates one overload per supported type. The condition is always bool, while both
			// branches and the return value share that type.
			foreach (var type in ReflectionTypeHelper.SupportedTypes.Values)
			{
				IfFunctionCall functionCall = new IfFunctionCall
				{
					ReturnType = type,
					Parameters = new List<Variable>()
					{
						new Variable()
						{
							Name = "condition",
							VariableType = ReflectionType.GetBoolType()
						},
						new Variable()
						{
							Name = "valueIfTrue",
							VariableType = type
						},

						new Variable()
						{
							Name = "valueIfFalse",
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

#endregion // IfFunctionCall

}
