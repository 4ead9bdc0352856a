namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IValvanexDeviceView
    {
    }
}
