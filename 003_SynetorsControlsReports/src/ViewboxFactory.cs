/*
 * Hands out child Viewboxes placed on a Canvas that it installs inside a root Viewbox, and removes
 * them again on release. Assigning RootViewbox detaches the previous root and creates a new Canvas
 * for the new one. When the root raises Unloaded, IsVisualReady is cleared. GetChildViewbox
 * returns null until IsVisualReady has been set true and a root is present. One lock guards all
 * the state.
 */
namespace Synetors.Controls.Reports
{
    internal class ViewboxFactory : IViewboxFactory
    {
        private readonly object _lock = new object();

        private System.Windows.Controls.Viewbox _rootViewbox;
        private System.Windows.Controls.Panel _rootPanel;
        private bool _isVisualReady;

        /// <summary>
        /// Creates and returns a child <see cref="System.Windows.Controls.Viewbox"/>.
        /// </summary>
        /// <returns>A child <see cref="System.Windows.Controls.Viewbox"/> by the main Viewbox of this instance.</returns>
        public System.Windows.Controls.Viewbox GetChildViewbox()
        {
            lock (this._lock)
            {
                // Setting a root does not make the factory ready by itself; IsVisualReady must
                // also be set true from outside, and the Unloaded handler sets it back to false.
                if (this._isVisualReady && this._rootPanel != null)
                {
                    var viewbox = new System.Windows.Controls.Viewbox();
                    // Adding the viewbox to the canvas places it in the root's visual tree.
                    this._rootPanel.Children.Add(viewbox);
                    return viewbox;
                }

                return null;
            }
        }

        /// <summary>
        /// Releases the specified viewbox.
        /// </summary>
        /// <param name="viewbox">The child viewbox. The viewbox must be the object reference returned by <see cref="GetChildViewbox"/>.</param>
        public void ReleaseViewbox(System.Windows.Controls.Viewbox viewbox)
        {
            lock (this._lock)
            {
                // A null viewbox, or a factory with no root, makes this a no-op; removal affects
                // only the current canvas.
                if (this._rootPanel != null && viewbox != null)
                    this._rootPanel.Children.Remove(viewbox);
            }
        }

        public System.Windows.Controls.Viewbox RootViewbox
        {
            set
            {
                lock (this._lock)
                {
                    // The old root loses its handler and its canvas, so viewboxes still on that
                    // canvas leave the tree with it.
                    if (this._rootViewbox != null)
                    {
                        this._rootViewbox.Unloaded -= this.RootViewboxUnloaded;
                        this._rootViewbox.Child = null;
                        this._rootPanel = null;
                    }

                    this._rootViewbox = value;

                    if (this._rootViewbox != null)
                    {
                        this._rootViewbox.Unloaded += this.RootViewboxUnloaded;
                        // Each new root gets a fresh Canvas; children of the previous canvas are
                        // not moved over.
                        this._rootPanel = new System.Windows.Controls.Canvas();
                        this._rootViewbox.Child = this._rootPanel;
                    }
                }
            }
        }

        public bool IsVisualReady
        {
            get
            {
                lock (this._lock)
                {
                    return this._isVisualReady;
                }
            }

            set
            {
                lock (this._lock)
                {
                    this._isVisualReady = value;
                }
            }
        }

        private void RootViewboxUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Going through the property setter takes the same lock as GetChildViewbox, so a later
            // request sees the cleared flag and returns null.
            this.IsVisualReady = false;
        }
    }
}
