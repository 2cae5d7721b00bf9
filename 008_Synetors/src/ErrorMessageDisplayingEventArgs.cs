using System;

namespace Synetors
{
    /// <summary>
    /// Customizes the behaviour of the displaying of an error message.
    /// </summary>
    public class ErrorMessageDisplayingEventArgs : EventArgs
    {
        /// <summary>
        /// The handler may replace this message before it is shown.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// The message is stored as given, and null is accepted.
        /// </summary>
        public ErrorMessageDisplayingEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Gets or sets the error message that is about to be displayed.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
    }
}
