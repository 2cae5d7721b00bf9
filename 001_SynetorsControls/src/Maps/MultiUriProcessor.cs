/*
 * Loads a set of URIs concurrently, one UriProcessor per URI, and reports them all together.
 * GetBinaryReadersAsync starts every load and collects each BinaryReader into a shared dictionary
 * keyed by URI, under a lock. A ProgressMonitor ticks each URI off as its load reports; the last
 * one makes the monitor's Completed event raise GetBinaryReadersCompleted with the whole
 * dictionary and the first error seen. Handlers must be attached before GetBinaryReadersAsync is
 * called, since loads served from application resources can finish before it returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;


namespace Synetors.Controls.Maps
{
    /// <summary>
    /// Loads several URIs in parallel and raises one event once every one of them has completed,
    /// with the error of the first one that failed.
    /// </summary>
    internal class MultiUriProcessor 
    {
		#region Events

        internal event EventHandler<GetBinaryReadersCompletedEventArgs> GetBinaryReadersCompleted;

		#endregion //Events

		#region Properties

		#region Uris

		/// <summary>
		/// Distinct URIs to load. Each one is both a key of the result dictionary and a part of the
		/// ProgressMonitor, so the two stay in step.
		/// </summary>
		private List<Uri> Uris { get; set;}

		#endregion //Uris

		#endregion //Properties

		#region Constructor
		internal MultiUriProcessor(Uri[] uris)
        {
            if (uris == null)
            {
                throw new ArgumentNullException("uris");
            }

            // The list is a copy, so later changes to the caller's array do not affect this
            // loader; a URI named twice is loaded once.
            this.Uris = new List<Uri>(new HashSet<Uri>(uris));
        }
		#endregion //Constructor

		#region Methods

		#region GetBinaryReadersAsync

		internal void GetBinaryReadersAsync()
        {
            
			// Shared by every completion callback below. The URIs are distinct, so no key is ever
			// added twice.
			Dictionary<Uri, BinaryReader> readers = new  Dictionary<Uri, BinaryReader>(this.Uris.Count);
			// Captured by the callbacks and set only by the first completion that carries an
			// error; later errors are dropped.
			Exception error = null;

            // The monitor tracks each URI as a part; null entries are skipped.
            ProgressMonitor monitor = new ProgressMonitor(this.Uris);

            // Runs on the thread of the last load to complete, still inside that callback's lock
            // on readers, so GetBinaryReadersCompleted handlers also run under that lock.
            monitor.Completed += new EventHandler(
                (object sender, EventArgs e) =>
                {
                    // Error is that of the first URI that failed; its reader is null.
                    this.OnGetBinaryReadersCompleted(new GetBinaryReadersCompletedEventArgs(readers, error, false, null));
                }
            );

            // The monitor already lists every URI, so a load that completes synchronously inside
            // this loop cannot finish the monitor while other loads are still unstarted.
            foreach (Uri uri in this.Uris)
            {
                UriProcessor processor = new UriProcessor(uri);
                // The handler is attached before the load starts because a resource hit raises the
                // event from inside GetBinaryReaderAsync.
                processor.GetBinaryReaderCompleted += new EventHandler<UriProcessor.GetBinaryReaderCompletedEventArgs>(
                    (object sender, UriProcessor.GetBinaryReaderCompletedEventArgs e) =>
                    {
                        // Downloads complete on several threads when no UI thread serves them.
                        lock (readers)
                        {
                            // Failed loads are stored too, so the dictionary ends with exactly one
                            // entry per URI.
                            readers.Add(processor.Uri, e.Result);
                            if (error == null)
                            {
                                error = e.Error;
                            }
                            // A failed load completes its part too, so the error is reported.
                            monitor.RegisterComplete(processor.Uri, true);
                        }
                    }
                );
                processor.GetBinaryReaderAsync();
            }

        }
		#endregion //GetBinaryReadersAsync

		#region OnGetBinaryReadersCompleted

		private void OnGetBinaryReadersCompleted(GetBinaryReadersCompletedEventArgs e)
        {
            if (this.GetBinaryReadersCompleted != null)
            {
                this.GetBinaryReadersCompleted(this, e);
            }
        }

		#endregion //OnGetBinaryReadersCompleted

		#endregion //Methods

		#region Embedded Classes

		#region ProgressMonitor
		/// <summary>
		/// Keeps one completion flag per part, matched as dictionary keys by Equals and hash code.
		/// Completed is raised from whichever RegisterComplete call finds no flag still false.
		/// </summary>
		internal class ProgressMonitor
        {

			#region Events

			internal event EventHandler Completed;

			#endregion //EventsI

			#region Properties

			#region PartsCompleted

			private Dictionary<object, bool> PartsCompleted 
            { 
                get;
                set;
            }

			#endregion //PartsCompleted

			#endregion

			#region Constructor
			/// <summary>
			/// Null parts are skipped; a part listed twice makes Dictionary.Add throw
			/// ArgumentException.
			/// </summary>
			internal ProgressMonitor(System.Collections.IEnumerable parts)
            {
                if (parts == null)
                {
                    throw new ArgumentNullException("parts");
                }

                this.PartsCompleted = new Dictionary<object, bool>();
                foreach (object o in parts)
                {
                    if (o != null)
                    {
                        this.PartsCompleted.Add(o, false);
                    }
                }
            }

			#endregion //Constructor

			#region Methods

			#region RegisterComplete

			/// <summary>
			/// An unknown part changes no flag but still triggers the check; passing false marks a
			/// part as not done again.
			/// </summary>
			internal void RegisterComplete(object part, bool complete)
            {
                if (this.PartsCompleted.ContainsKey(part))
                {
                    this.PartsCompleted[part] = complete;
                }
                this.CheckComplete();
            }

			#endregion //RegisterComplete

			#region CheckComplete

			/// <summary>
			/// Scans every flag on each call. With no parts tracked, any call raises Completed at
			/// once.
			/// </summary>
			private void CheckComplete()
            {
                foreach (KeyValuePair<object, bool> part in this.PartsCompleted)
                {
                    if (part.Value == false)
                    {
                        return;
                    }
                }

                this.OnCompleted();
            }

			#endregion //CheckComplete

			#region OnCompleted

			private void OnCompleted()
            {
                if (this.Completed != null)
                {
                    this.Completed(this, new EventArgs());
                }
            }

			#endregion //OnCompleted

			#endregion //Methods
		}
		#endregion //ProgressMonitor

		#region GetBinaryReadersCompletedEventArgs
		/// <summary>
		/// Result maps each URI to its reader, or to null where the load failed;
		/// GetBinaryReadersAsync always builds it with Cancelled false.
		/// </summary>
		internal class GetBinaryReadersCompletedEventArgs : AsyncCompletedEventArgs
        {
            internal GetBinaryReadersCompletedEventArgs(Dictionary<Uri, BinaryReader> result, Exception error, bool cancelled, object userState)
                : base(error, cancelled, userState)
            {
                this.Result = result;
            }

			#region Properties

			#region Public

			#region Results
			internal Dictionary<Uri, BinaryReader> Result { get; private set; }
			#endregion //Results

			#endregion //Public

			#endregion //Properties
		#endregion //GetBinaryReadersCompletedEventArgs
		}

		#endregion //Embedded Classes
	}
}
