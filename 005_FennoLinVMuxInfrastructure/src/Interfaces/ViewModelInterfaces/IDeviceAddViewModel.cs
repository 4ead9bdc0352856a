namespace FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces
{
    public interface IDeviceAddViewModel
    {
    }
}
