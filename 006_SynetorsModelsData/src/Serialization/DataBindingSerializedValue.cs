using Synetors.Models.Data.Serialization;

namespace Synetors.Models.Data.Serialization
{
	/// <summary>
	/// Stores what was serialized for a given property
	/// </summary>
	public class DataBindingSerializedValue
	{
		/// <summary>
		/// Sentinel compared by reference, separate from null, so an explicitly serialized null
		/// still counts as a value.
		/// </summary>
		internal readonly static object NoValue = new object();

		private readonly object _value;
		private readonly string _bindingExpression;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="bindingExpression">The serialized binding expression.</param>
		public DataBindingSerializedValue(string bindingExpression)
			: this(NoValue, bindingExpression)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">The serialized value.</param>
		/// <param name="bindingExpression">The serialized binding expression.</param>
		public DataBindingSerializedValue(object value, string bindingExpression)
		{
			this._value = value;
			this._bindingExpression = bindingExpression;
		}


		/// <summary>
		/// Returns true if we have a value
		/// </summary>
		public bool HasValue
		{
			// This is true even when the stored value is null. When it is false, Value returns the
			// sentinel object, so check HasValue before reading Value.
			get { return this._value != NoValue; }
		}

		/// <summary>
		/// Returns the value
		/// </summary>
		public object Value
		{
			get { return this._value; }
		}

		/// <summary>
		/// Returns the binding expression
		/// </summary>
		public string BindingExpression
		{
			get { return this._bindingExpression; }
		}
	}
}
