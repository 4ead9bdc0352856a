using FennoLin.VMux.Core.Enums;
namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Factory for creating devices.
    /// </summary>
    public interface IDeviceFactory
    {
        /// <summary>
        /// Gets a device of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of the device.</typeparam>
        /// <returns>The device.</returns>
        T GetDevice<T>();
        /// <summary>
        /// Builds a device based on the specified main device type.
        /// </summary>
        /// <param name="mainDevice">The main device type.</param>
        void BuildDeviceByMainDeviceType(MainDeviceTypes mainDevice);
        /// <summary>
        /// Recovers the devices from the recover file.
        /// </summary>
        void RecoverDevices();
    }
}
