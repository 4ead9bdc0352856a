using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Devices.Views;

using System.Windows;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    /// <summary>
    /// ValvanexFactory device to create a FTDI device
    /// </summary>
    public class ValvanexFactoryDevice : MainFactoryDevice
    {
        /// <summary>
        /// Constructor of type ValvanexFactoryDevice
        /// Inherits of type MainFactoryDevice
        /// </summary>
        /// <param name="device">ValvanexDevice, a IDevice</param>
        /// <param name="portFactory">Port factory toi access port properties</param>
        /// <param name="appSettings">App setting e.getPath. baud rates</param>
        public ValvanexFactoryDevice(ValvanexDevice device, IPortFactory portFactory, IAppSettings appSettings)
            : base(device, portFactory, appSettings)
        {
        }
    }
}
