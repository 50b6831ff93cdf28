/*
 * Base for view models; CallerMemberName fills in the calling property's name, so setters can call
 * OnPropertyChanged() without arguments.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Fenvaza.Velox.VeloxSettings.MvvmBase
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
