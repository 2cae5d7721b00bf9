/*
 * Base for view models that raises PropertyChanged, with IsSelected as its one built-in notifying
 * property.
 */
using System.ComponentModel;

namespace Synetors.Reports
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        bool _isSelected;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Comparing first means setting the same value raises no notification, so bound
                // views are not told of a change that did not happen.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaiseNotifyPropertyChanged("IsSelected");
                }
            }
        }

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Derived classes call this with the changed property's name; when no handler is attached,
        /// nothing is raised.
        /// </summary>
        protected void RaiseNotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
