/*
 * Loads a TriangulationSource from a Uri for binding. Setting Source passes through
 * OnPropertyChanged, which raises PropertyChanged and then calls PropertyUpdated. A non-null
 * Source starts ImportAsync, whose UriProcessor reads the data asynchronously. On success it
 * parses the data with LoadItf and assigns TriangulationSource, which raises PropertyChanged
 * again.
 */
using System.Windows;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Security;
using Synetors.Controls.Charts;

namespace Synetors.Controls.Maps
{
    public class ItfConverter : DependencyObject, INotifyPropertyChanged
    {
        #region Dependency Properties
        /// <summary>
        /// The change callback routes through OnPropertyChanged, so setting Source raises
        /// PropertyChanged and starts an import;
        /// clearing it to null leaves the current TriangulationSource unchanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(ItfConverter),
                new PropertyMetadata(null, (sender, e) => (sender as ItfConverter).OnPropertyChanged("Source", e.OldValue, e.NewValue)));

        public Uri Source
        {
            get { return GetValue(SourceProperty) as Uri; }
            set { SetValue(SourceProperty, value); }
        }
        #endregion

        #region Class Properties
        public TriangulationSource TriangulationSource
        {
            get { return _TriangulationSource; }
            set {
                // The comparison is by reference, so assigning the same instance again raises no
                // notification.
                if (value != TriangulationSource)
                {
                    var oldvalue = _TriangulationSource;
                    _TriangulationSource = value;
                    OnPropertyChanged(TriangulationSourcePropertyName, oldvalue, TriangulationSource);
                }
            }
        }
        #endregion

        #region Class Fields
        const string SourcePropertyName = "Source";
        const string TriangulationSourcePropertyName = "TriangulationSource";
        TriangulationSource _TriangulationSource = null;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public and Protected Functions
        /// <summary>
        /// PropertyChanged is raised before PropertyUpdated runs, so listeners see the new value
        /// before any import begins.
        /// </summary>
        protected void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            PropertyUpdated(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Only Source has a case; TriangulationSource changes pass through without further work.
        /// Subclasses can override this to react to either name.
        /// </summary>
        protected virtual void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            switch(propertyName)
            {
                case SourcePropertyName:
                    if(Source != null)
                    {
                        ImportAsync();
                    }
                    break;
            }
        }
        #endregion

        #region Internal/Private Functions
        private void ImportAsync()
        {
            // Each call builds its own UriProcessor from the current Source and subscribes before
            // starting the request.
            UriProcessor uriProcessor = new UriProcessor(Source);
            uriProcessor.GetBinaryReaderCompleted += (sender, e) =>
                    {
                        // A failed download is left unread, as the shapefile import does.
                        if (e.Error != null)
                            return;
                        // Parsing runs inside the completion handler, and the setter then notifies
                        // listeners of the new source.
                        TriangulationSource = Synetors.Controls.Charts.TriangulationSource.LoadItf(e.Result);
                    };
            uriProcessor.GetBinaryReaderAsync();
        }
        #endregion
    }
}
