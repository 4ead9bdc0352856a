using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    /// Adds a device of the chosen main device type.
    /// </summary>
    public class DeviceAddViewModel : CommonNotification, IDeviceAddViewModel
    {
        public DeviceAddViewModel(IDeviceFactory deviceFactory)
        {
            // The chosen main device type's factory builds the device and adds it to the executor.
            AddDeviceCommand = new ActionCommand(p => deviceFactory.BuildDeviceByMainDeviceType((MainDeviceTypes)p), p => p is MainDeviceTypes);
        }

        public ICommand AddDeviceCommand { get; }

        public override void Dispose()
        {
        }
    }
}
