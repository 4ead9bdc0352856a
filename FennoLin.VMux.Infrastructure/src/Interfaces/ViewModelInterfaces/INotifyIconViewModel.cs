namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    /// <summary>
    /// The tray icon view model.
    /// </summary>
    public interface INotifyIconViewModel
    {
    }
}
