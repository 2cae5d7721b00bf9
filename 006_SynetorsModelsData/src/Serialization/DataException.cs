using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Models.Data.Serialization
{
    #region DataException

    /// <summary>
    /// Exception thrown from when the <see cref="DataObject"/> engine detects an error condition.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "An exception must have a message.")]
    public class DataException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of 
        /// <see cref="DataException">ModelException</see>.
        /// </summary>
        /// <param name="message"></param>
        public DataException(string message)
            : base(message)
        {
        }

        #endregion // Constructor
    }

    #endregion // DataException
}
