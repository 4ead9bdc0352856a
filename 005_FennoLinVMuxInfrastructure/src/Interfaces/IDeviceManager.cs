using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IDeviceManager
    {
        void AddDeviceToList(IDevice device, object deviceFactory, bool isRecovered, string portName);
    }

    public interface IValvanexDevice
    {
    }
}
