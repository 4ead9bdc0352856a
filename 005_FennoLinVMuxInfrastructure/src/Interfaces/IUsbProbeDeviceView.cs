namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IUsbProbeDeviceView
    {
    }
}
