/*
 * Opens one URI as a BinaryReader and reports it through GetBinaryReaderCompleted.
 * GetBinaryReaderAsync first tries the URI's original string as a relative application resource;
 * when that yields a stream, the event is raised synchronously before the method returns.
 * Otherwise a WebClient downloads the URI and the event is raised from its OpenReadCompleted
 * callback. Nothing here closes the stream, so whoever receives the reader is left holding it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Resources;


namespace Synetors.Controls.Maps
{
	// Checks the application's resources for the content before hitting the web server.

    internal class UriProcessor
    {
		#region Events

        internal event EventHandler<GetBinaryReaderCompletedEventArgs> GetBinaryReaderCompleted;

		#endregion //Events

		#region Properties

		#region Uri

        /// <summary>
        /// Set once in the constructor; MultiUriProcessor uses it as the key for this load's
        /// reader.
        /// </summary>
        internal Uri Uri
        {
            get;
            private set;
        }

		#endregion //Uri

		#endregion //Properties

		#region Constructor

        internal UriProcessor(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            this.Uri = uri;
        }

		#endregion //Constructor

		#region Methods

		#region GetBinaryReaderAsync

		// Checks the application's resources before hitting the web server.
        internal void GetBinaryReaderAsync()
        {
            Uri resourceUri = null;
            System.IO.Stream s = null;

            try
            {
                // An absolute URI string makes this constructor throw, and the catch below then
                // sends the request to the web instead.
                resourceUri = new Uri(this.Uri.OriginalString, UriKind.Relative);
                s = GetResourceStream(resourceUri);
                {
                    if (s != null)
                    {
                        // Raised synchronously here; the return skips the download entirely.
                        this.OnGetBinaryReaderCompleted(new GetBinaryReaderCompletedEventArgs(new BinaryReader(s), null, false, null));
                        return;
                    }
                }
            }
            catch 
			{ 
			}
			
            // Reached when the resource lookup returns null or throws, since the empty catch
            // swallows every exception.
            WebClient client = new WebClient();
            client.OpenReadCompleted += new OpenReadCompletedEventHandler(
                (object sender, OpenReadCompletedEventArgs e) =>
                {
                    // On an error, a cancellation or a null stream the reader is null, and the
                    // error and cancel flag pass through. The short-circuit matters because
                    // OpenReadCompletedEventArgs.Result throws when Error is set or the read was
                    // cancelled.
                    this.OnGetBinaryReaderCompleted( new GetBinaryReaderCompletedEventArgs(
                        e.Error != null || e.Cancelled || e.Result == null ? null : new BinaryReader(e.Result),
                        e.Error, 
                        e.Cancelled, 
                        e.UserState));
                });

            client.OpenReadAsync(this.Uri);
        }

		#endregion //GetBinaryReaderAsync

        /// <summary>
        /// The application's resource at a relative URI, or null. Kept apart from the download so
        /// that where the presentation framework is missing (Mono) only this lookup fails.
        /// </summary>
        private static Stream GetResourceStream(Uri resourceUri)
        {
            // Null resource info yields a null stream; any exception thrown here reaches the
            // caller's catch.
            StreamResourceInfo sri = Application.GetResourceStream(resourceUri);
            return sri == null ? null : sri.Stream;
        }

        #region OnGetBinaryReaderCompleted

        private void OnGetBinaryReaderCompleted(GetBinaryReaderCompletedEventArgs e)
        {
            if (this.GetBinaryReaderCompleted != null)
            {
                this.GetBinaryReaderCompleted(this, e);
            }
        }

        #endregion //OnGetBinaryReaderCompleted

        #region Embedded Classes

        #region GetBinaryReaderCompletedEventArgs

        /// <summary>
        /// Result is null whenever a download failed or was cancelled.
        /// </summary>
        internal class GetBinaryReaderCompletedEventArgs : AsyncCompletedEventArgs
        {
            internal GetBinaryReaderCompletedEventArgs(BinaryReader result, Exception error, bool cancelled, object userState)
                : base(error, cancelled, userState)
            {
                this.Result = result;
            }

            #region Properties

            #region Public

            #region Results
            internal BinaryReader Result
            {
                get;
                private set;
            }
            #endregion //Results

            #endregion //Public

            #endregion //Properties
        }

        #endregion //GetBinaryReaderCompletedEventArgs

        #endregion //Embedded Classes

		#endregion //Methods
    }
}
