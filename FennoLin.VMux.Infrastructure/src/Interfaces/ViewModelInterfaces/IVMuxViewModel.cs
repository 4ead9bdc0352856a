using System;

namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    /// <summary>
    /// The main window's view model.
    /// </summary>
    public interface IVMuxViewModel
    {
        event Action HideWindowAction;

        bool IsSystray { get; }

        bool OnLoaded();

        void Dispose();
    }
}
