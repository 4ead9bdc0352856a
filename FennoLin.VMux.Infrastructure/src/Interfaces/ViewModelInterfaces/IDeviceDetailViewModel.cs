namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    /// <summary>
    /// The shell's device detail view model.
    /// </summary>
    public interface IDeviceDetailViewModel
    {
    }
}
