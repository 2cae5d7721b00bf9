using System.Collections.Generic;
using Synetors.Reports.Engine;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Represents the data context for tree evaluation (<see cref="ExpressionAstGenerator"/>).
    /// </summary>
    internal class DataEvaluationContext
    {
        #region DataSources Property

        /// <summary>
        /// Gets or sets a collection of data sources.
        /// </summary>
        internal IEnumerable<DataSource> DataSources
        {
            // This holds the data sources available while an expression tree is evaluated.
            get;
            set;
        }

        #endregion

        #region Parameters Property

        /// <summary>
        /// Gets or sets a collection of parameters.
        /// </summary>
        internal IEnumerable<Synetors.Reports.Engine.Parameter> Parameters
        {
            // This holds the parameter values visible during evaluation.
            get;
            set;
        }

        #endregion

        #region Variables Property

        /// <summary>
        /// Gets or sets a collection of variables.
        /// </summary>
        internal IEnumerable<Variable> Variables
        {
            // This holds the variable values visible during evaluation.
            get;
            set;
        }

        #endregion

        #region RootLocalizableItem Property

        /// <summary>
        /// Gets or sets the root localizable item.
        /// </summary>
        internal ILocalizableItem RootLocalizableItem
        {
            // This is the root item that localized values are resolved against during evaluation.
            get;
            set;
        }

        #endregion RootLocalizableItem Property

        #region DataSourceAccessor Property

        /// <summary>
        /// Gets or sets a component that is able to pick the right data source for evaluation.
        /// </summary>
        internal IReportDataSourceAccessor DataSourceAccessor
        {
            // This selects which data source supplies values for the current evaluation.
            get;
            set;
        }

        #endregion
    }
}
