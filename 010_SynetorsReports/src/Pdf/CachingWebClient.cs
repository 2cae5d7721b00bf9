/*
 * Downloads a URL synchronously on top of the asynchronous HttpWebRequest API. DownloadData starts
 * the request through the dispatcher, then blocks on a ManualResetEvent that ReadCallback sets
 * once the response has been read, has failed or has returned a non-OK status. The callback writes
 * the shared fields _downloadedData, _errorOccur and ContentType, and the waiting call reads them
 * after the event is set. Each instance handles one download at a time, and Dispose closes the
 * event created by the last DownloadData call.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Reports.Pdf
{
    internal class CachingWebClient : IDisposable
    {
        /// <summary>
        /// Wait limit in milliseconds passed to WaitOne, so a download that takes longer than 30
        /// seconds returns null.
        /// </summary>
        private const int Timeout = 30000;
        private byte[] _downloadedData;
        private ManualResetEvent _mre;
        private bool _errorOccur = false;

        public string ContentType { get; set; }
        /// <summary>
        /// Returns the body only when the event was signalled within the timeout and no exception
        /// was caught; a timeout, an exception or a non-OK status all give null.
        /// </summary>
        public byte[] DownloadData(string address)
        {
            _mre = new ManualResetEvent(false);
            _errorOccur = false;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(address, UriKind.RelativeOrAbsolute));

            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                request.BeginGetResponse(ReadCallback, request);
            });

            if (_mre.WaitOne(Timeout) && !_errorOccur)
            {
                return _downloadedData;
            }
            return null;
        }

        public void Dispose()
        {
            var tmp = _mre;
            _mre = null;
            tmp.Close();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We won't need this class once content download task is finished")]
        private void ReadCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);

                // A non-OK status clears the data but leaves _errorOccur false, so the caller gets
                // null through the empty data rather than through the error flag.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _downloadedData = null;
                    if (_mre != null) _mre.Set();

                    return;
                }
                ContentType = response.ContentType;

                using (var streamResponse = response.GetResponseStream())
                {
                    // Read to its end: a network stream does not know its length.
                    MemoryStream buffer = new MemoryStream();

                    streamResponse.CopyTo(buffer);
                    _downloadedData = buffer.ToArray();
                }
            }
            catch (Exception)
            {
                _errorOccur = true;
            }
            finally
            {
                if (_mre != null) _mre.Set();
            }
        }
    }
}
