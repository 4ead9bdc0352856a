using System;

namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    public interface IVMuxViewModel
    {
        event Action HideWindowAction;

        bool IsSystray { get; }

        bool OnLoaded();

        void Dispose();
    }
}
