/*
 * Holds devices in an observable collection, looks one up by name and lists all device names.
 */
using FennoLin.VMux.Core.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public interface IDeviceRepository
    {
        ObservableCollection<IDevice> Devices { get; }

        IDevice GetDevice(string deviceName);

        IList<string> GetDeviceNames();
    }
}
