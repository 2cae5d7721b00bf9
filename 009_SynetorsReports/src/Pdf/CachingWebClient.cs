/*
 * Downloads a URL synchronously: it starts an asynchronous HTTP request on the application
 * dispatcher, then blocks the caller on a ManualResetEvent until the response callback signals or
 * 30 seconds pass. The callback stores the response body and content type on the instance.
 * DownloadData returns that body, or null on timeout, on an exception, or on a status other than
 * OK. Dispose closes the event, and the callback checks for that before signalling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;

namespace Synetors.Reports.Pdf
{
    internal class CachingWebClient : IDisposable
    {
        private const int Timeout = 30 * 1000;

        private byte[] _downloadedData;
        private ManualResetEvent _mre;
        private bool _errorOccur;

        public string ContentType { get; set; }

        public byte[] DownloadData(string address)
        {
            _mre = new ManualResetEvent(false);
            _errorOccur = false;

            // The Uri accepts both relative and absolute addresses.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(address, UriKind.RelativeOrAbsolute));

            // The request starts on the dispatcher while this thread waits below.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                request.BeginGetResponse(ReadCallback, request);
            });

            // Returns the stored body only when the event was signalled in time and the callback
            // caught no exception; a non-OK status leaves the body null.
            if (_mre.WaitOne(Timeout) && !_errorOccur)
            {
                return _downloadedData;
            }

            return null;
        }

        public void Dispose()
        {
            ManualResetEvent mre = _mre;
            _mre = null;
            mre.Close();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We won't need this class once content download task is finished")]
        private void ReadCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _downloadedData = null;
                    return;
                }

                this.ContentType = response.ContentType;

                using (Stream streamResponse = response.GetResponseStream())
                {
                    // The whole body is read into a buffer sized from the stream's Length.
                    byte[] readBuffer = new byte[streamResponse.Length];
                    streamResponse.Read(readBuffer, 0, readBuffer.Length);
                    _downloadedData = readBuffer;
                }
            }
            catch (Exception)
            {
                _errorOccur = true;
            }
            finally
            {
                // Signals even on an error or a non-OK status, so the waiting call wakes at once;
                // signalling is skipped when Dispose has already cleared the event.
                if (_mre != null)
                {
                    _mre.Set();
                }
            }
        }
    }
}
