namespace Synetors.Reports.Expressions
{
	/// <summary>
	/// Represents a custom function call. This class can be used to create your custom function call
	/// or to directly call an extension method. Extension method's first parameter has to be the instance.
	/// <example>Fields!FieldName.Value.CustomMethodName(arg1, arg2)</example>
	/// </summary>
	/// <seealso cref="FunctionCall"/>
	internal sealed class CustomFunctionCall : FunctionCall
	{
		/// <summary>
		/// Always true, which marks this call apart from the built-in functions.
		/// </summary>
		public override bool IsCustom
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the function.
		/// </summary>
		/// <value>The function.</value>
		internal IMethodInfo Method
		{
			set;
			get;
		}

		/// <summary>
		/// Evaluates the specified instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <param name="arguments">The passed arguments.</param>
		/// <returns>The result of the evaluation.</returns>
		public object Evaluate(object instance, params object[] arguments)
		{
			// Method must be assigned before this is called. The instance is passed separately
			// from the arguments.
			return Method.Invoke(instance, arguments);
		}
	}
}
