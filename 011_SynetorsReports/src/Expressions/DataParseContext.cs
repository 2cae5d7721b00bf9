using System.Collections.Generic;
using Synetors.Reports.Engine;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Data context that must be provided for translating the expression grammar (<see cref="ExpressionParser"/>).
    /// </summary>
    internal class DataParseContext
    {
        #region DataSources Property

        /// <summary>
        /// Gets or sets a collection of data sources.
        /// </summary>
        internal IEnumerable<DataSource> DataSources
        {
            // This holds the data sources that names in an expression are resolved against during
            // parsing. It may be null when it is not supplied.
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
            // This holds the report parameters that expressions may reference while they are being
            // parsed.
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
            // This holds the report variables that expressions may reference while they are being
            // parsed.
            get;
            set;
        }

        #endregion

        #region Cache Property

        /// <summary>
        /// Gets or sets a cache that holds syntax trees representations of expressions.
        /// </summary>
        internal IParserCache Cache
        {
            // Parse results are stored per owner in this cache. When it is null, it is up to the
            // parser to decide whether results are cached.
            get;
            set;
        }

        #endregion
    }
}
