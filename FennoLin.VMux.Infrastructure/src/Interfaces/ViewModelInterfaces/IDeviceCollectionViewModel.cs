namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    /// <summary>
    /// The shell's device list view model.
    /// </summary>
    public interface IDeviceCollectionViewModel
    {
    }
}
