using System.ComponentModel;
using System.Windows;

namespace Synetors
{
    /// <summary>
    /// A DependencyObject that reports changes of its properties through INotifyPropertyChanged.
    /// </summary>
    public class DependencyObjectNotifier : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
