namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    /// <summary>
    /// The shell's add-device view model.
    /// </summary>
    public interface IDeviceAddViewModel
    {
    }
}
