namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IFischerDeviceView
    {
    }
}
