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
        /// Data members, so that the message is built from the same names after deserialization.
        /// </summary>
        [DataMember(Name = "ParameterName")]
        readonly string _parameterName;
        [DataMember(Name = "DataSourceName")]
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
