using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;

namespace NS_3D_Projection
{
    /// <summary>
    /// Base class that raises PropertyChanged for whichever member calls it.
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        // Mandatory member from INotifyPropertyChanged.
        public event PropertyChangedEventHandler PropertyChanged;

        // Optional member to easily trigger property changed notifications.
        // Usage: When a property is modified, call OnPropertyChanged() and the property name will be passed automatically
        // thanks to the CallerMemberName attribute.
        internal void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The event is read once through ?., so raising it with no listeners does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
