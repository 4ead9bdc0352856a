/*
 * Binds a TesaTwinDevice to the shared port-selection logic of MainFactoryDevice, adding nothing
 * beyond requiring that device type.
 */
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    public class TesaTwinFactoryDevice : MainFactoryDevice
    {
        public TesaTwinFactoryDevice(TesaTwinDevice device, IPortFactory portFactory, IAppSettings appSettings) 
            : base(device, portFactory, appSettings)
        {

        }
    }
}
