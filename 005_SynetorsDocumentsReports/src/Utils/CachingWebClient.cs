/*
 * Downloads a resource synchronously: it starts an asynchronous HTTP request on the UI dispatcher
 * and blocks the caller on a ManualResetEvent until the callback signals. DownloadData returns the
 * body bytes, or null after a 10-second timeout, a non-OK status or any exception in the callback.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;
using System.IO;

namespace Synetors.Documents.Reports.Utils
{
    internal class CachingWebClient
    {
        const int Timeout = 10000;
        byte[] _downloadedData;
        /// <summary>
        /// Each DownloadData call creates this anew, and ReadCallback signals it on every path
        /// through its finally block.
        /// </summary>
        ManualResetEvent _mre;
        bool _errorOccur = false;

        public byte[] DownloadData(string address)
        {
            _mre = new ManualResetEvent(false);
            _errorOccur = false;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(address, UriKind.RelativeOrAbsolute));

            // The request is started through the UI dispatcher while this thread waits. Called on
            // the UI thread itself, the queued start cannot run until the wait ends, and the call
            // returns null after the timeout, so DownloadData must run off that thread.
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                request.BeginGetResponse(ReadCallback, request);
            });

            if (_mre.WaitOne(Timeout) == true && _errorOccur == false)
            {
                return _downloadedData;
            }

            return null;
        }

        private void ReadCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(asynchronousResult);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    _downloadedData = null;
                    _mre.Set();
                    return;
                }

                using (Stream responseStream = response.GetResponseStream())
                {
                    MemoryStream buffer = new MemoryStream();
                    responseStream.CopyTo(buffer);
                    _downloadedData = buffer.ToArray();
                }
            }
            catch (Exception)
            {
                _errorOccur = true;
            }
            finally
            {
                _mre.Set();
            }
        }
    }
}
