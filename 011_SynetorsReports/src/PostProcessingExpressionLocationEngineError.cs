/*
 * Records an expression whose position in the report is invalid, together with the name of the
 * item its location refers to. The message is built from these two values and the item type text
 * from the base class.
 */
namespace Synetors.Reports
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents an error message describing that the expression has an invalid location. This may happen due to the expression is dependent on items later in the report hierarchy.
    /// </summary>
    [DataContract]
    public class PostProcessingExpressionLocationEngineError : LocalizableEngineError
    {
        #region Construct

        /// <summary>
        /// Both the expression and the location item name are checked for null. The report item and
        /// severity go to the base error.
        /// </summary>
        internal PostProcessingExpressionLocationEngineError(string expression, string expressionLocationItem, ReportItem reportItem, ErrorSeverity errorSeverity)
            : base(reportItem, errorSeverity)
        {
            DataContract.NotNull(expression, "expression");
            DataContract.NotNull(expressionLocationItem, "expressionLocationItem");
            this.Expression = expression;
            this.ExpressionLocationItem = expressionLocationItem;
        }

        /// <summary>
        /// Works like the constructor above, but also hands the causing exception to the base
        /// error.
        /// </summary>
        internal PostProcessingExpressionLocationEngineError(string expression, string expressionLocationItem, Exception exception, ReportItem reportItem, ErrorSeverity errorSeverity)
            : base(exception, reportItem, errorSeverity)
        {
            DataContract.NotNull(expression, "expression");
            DataContract.NotNull(expressionLocationItem, "expressionLocationItem");
            this.Expression = expression;
            this.ExpressionLocationItem = expressionLocationItem;
        }

        #endregion Construct

        #region Properties
        #region Public

        [DataMember(Name = "ExpressionLocationItem")]
        public string ExpressionLocationItem
        {
            get;
            set;
        }

        [DataMember(Name = "Expression")]
        public string Expression
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a string containing the error message.
        /// </summary>
        public override string Message
        {
            get
            {
                // The evaluated item is the type text of the item that carries this error, while
                // ExpressionLocationItem names the other item. The SR template receives the
                // expression, the evaluated item and the location item, in that order.
                var evaluatedItem = this.ItemTypeString;
                var expLocationItem = this.ExpressionLocationItem;
                return SR.PostProcessingExpressionLocationErrorMsg(this.Expression, evaluatedItem, expLocationItem);
            }
        }
        #endregion Public
        #endregion Properties
    }
}
