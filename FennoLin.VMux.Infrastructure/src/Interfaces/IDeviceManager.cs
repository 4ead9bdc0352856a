using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    /// <summary>
    /// Adds a built or recovered device to the device list.
    /// </summary>
    public interface IDeviceManager
    {
        void AddDeviceToList(IDevice device, object deviceFactory, bool isRecovered, string portName);
    }

    /// <summary>
    /// Marks a Valvanex device.
    /// </summary>
    public interface IValvanexDevice
    {
    }
}
