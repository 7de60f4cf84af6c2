using System.ComponentModel;

namespace WindowPlace.Common
{
    /// <summary>
    /// The base of the classes that WPF binds to: it tells the bindings that a property changed.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
