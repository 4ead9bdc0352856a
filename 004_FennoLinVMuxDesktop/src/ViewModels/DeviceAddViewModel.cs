using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;

namespace FennoLin.VMux.Desktop.ViewModels
{
    public class DeviceAddViewModel : CommonNotification, IDeviceAddViewModel
    {
        public override void Dispose()
        {
        }
    }
}
