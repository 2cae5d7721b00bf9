/*
 * Describes an expression that failed to parse. It holds the expression text and the parser's
 * error text as data members, and builds its message from them plus the item type text that the
 * base class supplies.
 */
namespace Synetors.Reports
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error message describing that the parsing of an expression has failed.
    /// </summary>
    [DataContract]
    public class ParseExpressionEngineError : LocalizableEngineError
    {
        #region Construct

        /// <summary>
        /// Severity defaults to Fatal when it is not given. Both strings are checked for null
        /// before they are stored.
        /// </summary>
        internal ParseExpressionEngineError(string expression, string parseError, ReportItem reportItem, ErrorSeverity errorSeverity = ErrorSeverity.Fatal)
            : base(reportItem, errorSeverity)
        {
            DataContract.NotNull(expression, "expression");
            DataContract.NotNull(parseError, "parseError");
            this.Expression = expression;
            this.ParseError = parseError;
        }

        /// <summary>
        /// Wraps the exception that caused the failure. In this constructor the severity must be
        /// given explicitly, because it has no default.
        /// </summary>
        internal ParseExpressionEngineError(string expression, string parseError, Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity)
            : base(exception, reportItem, errorSeverity)
        {
            DataContract.NotNull(expression, "expression");
            DataContract.NotNull(parseError, "parseError");
            this.Expression = expression;
            this.ParseError = parseError;
        }

        #endregion Construct

        #region Properties
        #region Public

        [DataMember(Name = "Expression")]
        public string Expression
        {
            get;
            set;
        }

        [DataMember(Name = "ParseError")]
        public string ParseError
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a string containing the error message.
        /// </summary>
        public override string Message
        {
            // The SR template receives the parse error, then the expression, then the item type
            // text, in that order.
            get { return SR.ParseExpressionErrorMsg(this.ParseError, this.Expression, this.ItemTypeString); }
        }
        #endregion Public
        #endregion Properties
    }
}
