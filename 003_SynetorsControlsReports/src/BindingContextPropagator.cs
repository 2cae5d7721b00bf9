using System.ComponentModel;

namespace Synetors.Controls.Reports
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;


    /// <summary>
    /// Class responsible for Propagation of DataContext into seperate Bindings.
    /// </summary>
    /// <remarks>
    /// This class is neede since Styles require a FrameworkElement as its Target, while we need that data only in Visual Trees rendered by MS Reports Controls.
    /// </remarks>
    public abstract class BindingContextPropagator : DependencyObject, INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChangedHandler;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = _propertyChangedHandler;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event with a specified
        /// property name.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property that is being changed.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        #region INotifyPropertyChanged members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks on the instance, so concurrent add and remove calls cannot lose a
            // handler while the delegates are being combined or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                 _propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Combine(_propertyChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Remove(_propertyChangedHandler, value);
            }
        }

        #endregion
    }
}
