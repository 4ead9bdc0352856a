namespace FennoLin.VMux.Infrastructure.Helperclasses
{
    // What the factory view models' .cs halves implement (not the DeviceService factories of the same names).
    public interface IValvanexDeviceFactory
    {
    }

    public interface ITesaTwinDeviceFactory
    {
    }
}
