namespace Synetors.Reports
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error message describing that the report cannot be read due to an exception in the data when reading the report.
    /// </summary>
    [DataContract]
    public class CannotReadReportEngineError : ReportDefinitionEngineError
    {
        #region Construct

        /// <summary>
        /// This constructor is public and takes no report item, because a definition that cannot be
        /// read has no item to point to.
        /// </summary>
        public CannotReadReportEngineError(Uri reportUri, string detailedError, ErrorSeverity errorSeverity = ErrorSeverity.Fatal)
            : base(errorSeverity)
        {
            // Both values are required because the message shows the report location together with
            // the reader's detail.
            DataContract.NotNull(reportUri, "reportUri");
            DataContract.NotNull(detailedError, "detailedError");
            this.ReportUri = reportUri;
            this.DetailedError = detailedError;
        }

        #endregion Construct

        #region Properties
        #region Public

        [DataMember(Name = "DetailedError")]
        public string DetailedError
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a string containing the error message.
        /// </summary>
        public override string Message
        {
            // ReportUri is set here but serialized only where the base type declares it; only
            // DetailedError is a data member of this class.
            get { return SR.CannotReadReportErrorMsg(this.ReportUri, this.DetailedError); }
        }
        #endregion Public
        #endregion Properties
    }
}
