namespace Synetors.Models.Data
{
    using System;

    /// <summary>
    /// EventArgs Get.
    /// </summary>
    public class DataProxyPropertyGetEventArgs : EventArgs
    {
        #region Properties

        #region Object
        /// <summary>
        /// Gets the object the property is acting on.
        /// </summary>
        public IDataProxy Object { get; private set; }

        #endregion // Object

        #region Property
        /// <summary>
        /// The property being accessed.
        /// </summary>
        public DataProperty Property { get; private set; }

        #endregion // Property

        #region Value
        /// <summary>
        /// The value getting returned.
        /// </summary>
        public IDataProxy Value { get; private set; }

        #endregion // Value

        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Creates a new <see cref="DataProxyPropertyGetEventArgs"/>
        /// </summary>
        /// <param name="obj">The dependency object the property is acting on.</param>
        /// <param name="property">The property being accessed.</param>
        /// <param name="value">The value getting returned.</param>
        public DataProxyPropertyGetEventArgs(IDataProxy obj, DataProperty property, IDataProxy value)
        {
            // Set once here; the setters are private, so the arguments cannot be changed after
            // creation.
            this.Object = obj;
            this.Property = property;
            this.Value = value;
        }
        #endregion // Constructor

    }
}
