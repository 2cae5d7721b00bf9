namespace Synetors.Reports
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error message describing an issue with the report structure, which may cause unexpected results.
    /// </summary>
    [DataContract]
    public class ReportStructureEngineError : EngineError
    {
        #region Construct 
        public ReportStructureEngineError(string structuralErrorMessage, ErrorSeverity errorSeverity = ErrorSeverity.Fatal)
            : base(errorSeverity)
        {
            // The caller's text is returned unchanged as Message, so it must already be localized
            // and not null.
            DataContract.NotNull(structuralErrorMessage, "structuralErrorMessage");
            this.StructuralErrorMessage = structuralErrorMessage;
        }

        /// <summary>
        /// This overload keeps the triggering exception; the message rules are the same.
        /// </summary>
        public ReportStructureEngineError(string structuralErrorMessage, Exception exception, ErrorSeverity errorSeverity)
            : base(exception, errorSeverity)
        {
            DataContract.NotNull(structuralErrorMessage, "structuralErrorMessage");
            this.StructuralErrorMessage = structuralErrorMessage;
        }
        #endregion // Construct 
        #region Properties - Public

        [DataMember(Name = "StructuralErrorMessage")]
        public string StructuralErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the error message describing the structural issue with the report.
        /// </summary>
        public override string Message
        {
            // Unlike the other engine errors, this message is passed through directly with no
            // localized format.
            get { return this.StructuralErrorMessage; }
        }
        #endregion //Properties - Public
    }
}
