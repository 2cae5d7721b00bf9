namespace Synetors.Reports
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Providers an instance representing an error message to be send when 
    /// a parameter references an other parameter which references it initially.
    /// </summary>
    [DataContract]
    public class RecursiveParameterDefinitionEngineError : EngineError
    {
        /// <summary>
        /// These are plain readonly fields without data members, so they are not serialized; after
        /// deserialization the message is built from whatever they then hold.
        /// </summary>
        readonly string _parameterName;
        readonly string _dataSourceName;

        #region Construct 

        /// <summary>
        /// No severity is passed, so the base class decides the severity of this error.
        /// </summary>
        public RecursiveParameterDefinitionEngineError( string parameterName, string dataSourceName)
        {
            // Both names appear in the recursion message, so neither may be null.
            DataContract.NotNull(parameterName, "parameterName");
            DataContract.NotNull(dataSourceName, "dataSourceName");

            _parameterName = parameterName;
            _dataSourceName = dataSourceName;

        }

        #endregion // Construct 

        #region Properties - Public

        /// <summary>
        /// Gets the error message describing the recursive parameter reference.
        /// </summary>
        public override string Message
        {
            get { return SR.ParameterRecursionErrorMsg(_parameterName, _dataSourceName); }
        }
        #endregion //Properties - Public
    }
}
