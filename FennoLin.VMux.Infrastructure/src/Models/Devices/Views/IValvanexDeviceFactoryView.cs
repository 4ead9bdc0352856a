/*
 * View contract that exposes a read-only data context for the Valvanex device factory.
 */
namespace FennoLin.VMux.Infrastructure.Models.Devices.Views
{
    public interface IValvanexDeviceFactoryView
    {
        object DataContext { get; }
    }
}
