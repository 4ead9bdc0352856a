using System;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Desktop.Properties;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    /// Adds a device of the chosen main device type.
    /// </summary>
    public class DeviceAddViewModel : CommonNotification, IDeviceAddViewModel
    {
        public DeviceAddViewModel(IDeviceFactory deviceFactory, IDialogService dialogService)
        {
            // The chosen main device type's factory builds the device and adds it to the executor;
            // a second USB or Bluetooth device it refuses is reported to the user.
            AddDeviceCommand = new ActionCommand(p =>
            {
                try
                {
                    deviceFactory.BuildDeviceByMainDeviceType((MainDeviceTypes)p);
                }
                catch (Exception e) when (e is OneDeviceInstanceOnlyException || e is BluetoothDeviceAlreadyInUseException)
                {
                    dialogService.ShowMessage(e.Message, Resources.Error, DialogButton.Ok, DialogImage.Error);
                }
            }, p => p is MainDeviceTypes);
        }

        public ICommand AddDeviceCommand { get; }

        public override void Dispose()
        {
        }
    }
}
