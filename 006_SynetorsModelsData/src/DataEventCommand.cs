namespace Synetors.Models.Data
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Synetors.Models.Data.Bindings.Evaluation;

    [System.CodeDom.Compiler.GeneratedCode("Synetors.Models.Data.Language", "1.0.0.0")]
	public abstract class DataEventCommand : DataObject
	{
        #region Type Members

        public static readonly DataType DataTypeInstance = new DataType(
			"Synetors.Models.Data", "DataEventCommand", DataTypeKind.CompositeType,
			 typeof(DataEventCommand),
			 typeof(DataObject),
			 null,
			 DataObjectImpl.ThrowCreateInstanceNotSupported,
             null,
             new DataEventCommandSerializer());

        #endregion Type Members

        #region Methods

        public abstract void Invoke(object source, object args);

        public DataEventCommand() { }

        #endregion Methods

        #region Overridden

        /// <summary>
        /// Gets the metadata associated with this instance.
        /// </summary>
        /// <returns>An instance of <see cref="DataType"/> that represents the metadata for this instance.</returns>
		public override DataType GetDataType()
		{
			return DataTypeInstance;
		}

        #endregion // Overridden
    }
}
