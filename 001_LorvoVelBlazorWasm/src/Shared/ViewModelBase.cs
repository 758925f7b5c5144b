/*
 * Base for view models that raise PropertyChanged; OnPropertyChanged takes the calling property's
 * name when none is given.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using LorvoVel.BlazorWasm.Annotations;

namespace LorvoVel.BlazorWasm.Shared
{
    public abstract class ViewModelBase: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
