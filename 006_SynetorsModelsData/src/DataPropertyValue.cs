namespace Synetors.Models.Data
{
    /// <summary>
    /// A property paired with a value, as listed by <see cref="DataObject.GetExtensionProperties"/>
    /// and <see cref="DataPropertyValueCollection"/>.
    /// </summary>
    public struct DataPropertyValue
    {
        private readonly DataProperty _property;
        private readonly object _value;

        public DataPropertyValue(DataProperty property, object value)
        {
            _property = property;
            _value = value;
        }

        public DataProperty Property
        {
            get { return _property; }
        }

        public object Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// A slot of the value storage of a data object. It is changed in place inside its array, so
    /// its members are fields.
    /// </summary>
    internal struct DataPropertyValue<T>
    {
        public DataProperty Property;
        public T Value;

        public DataPropertyValue(DataProperty property, T value)
        {
            Property = property;
            Value = value;
        }

        public void Set(DataProperty property, T value)
        {
            Property = property;
            Value = value;
        }
    }
}
