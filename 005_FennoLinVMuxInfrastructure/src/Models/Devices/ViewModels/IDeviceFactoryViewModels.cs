namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    // The factory view models' own interfaces (not the DeviceService factories of the same names).
    public interface IValvanexDeviceFactory
    {
    }

    public interface ITesaTwinDeviceFactory
    {
    }
}
