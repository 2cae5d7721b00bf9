using System;
using System.Collections.Generic;
using System.Globalization;

namespace Synetors.Reports.Expressions
{
    /// <summary>
    /// Defines the global variables common to all report components.
    /// </summary>
    /// <unmanaged>public class GlobalVariables
    /// {
    /// }</unmanaged>
    internal class Globals
    {
        #region UserId
        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        /// <value>The user id.</value>
        internal string UserId { get; set; }
        #endregion
 
        #region CultureResolver
        /// <summary>
        /// Unset by default. The factory assigns it for report and runtime contexts, but not for
        /// DataParseContext.
        /// </summary>
        internal CultureResolver CultureResolver { get; set;}
        #endregion

        #region Culture

        internal CultureInfo Culture
        {
            get
            {
                // Throws when CultureResolver has not been assigned.
                return this.CultureResolver.Culture;
            }
        }
        #endregion
        #region TotalPages
        /// <summary>
        /// Gets or sets the total pages in the report.
        /// </summary>
        /// <value>The total pages in the report.</value>
        internal int TotalPages { get; set; }
        #endregion

        #region CurrentPage
        /// <summary>
        /// Gets or sets the current page.
        /// </summary>
        /// <value>The current page.</value>
        internal int CurrentPage { get; set; }
        #endregion

        #region ExecutionTime
        /// <summary>
        /// Gets or sets the execution time.
        /// </summary>
        /// <value>The execution time.</value>
        internal DateTime ExecutionTime { get; set; }
        #endregion

        #region BuiltInFunctions
        /// <summary>
        /// Gets the supported build-in functions.
        /// </summary>
        internal IEnumerable<FunctionCall> BuiltInFunctions { get; set; }
        #endregion

    }
}
