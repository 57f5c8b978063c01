using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    /// <summary>
    /// Base for view models: raises PropertyChanged for the bound pages.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
