namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IBleWinView : IView
    {
    }

    public interface IBleWinConfigView : IView
    {
    }

    public interface IBleBlueGigaView : IView
    {
    }

    public interface IBleBlueGigaConfigView : IView
    {
    }

    public interface IValvanexConfigView : IView
    {
    }

    public interface IMahrDeviceConfigView : IConfigViewBase
    {
    }

    public interface ITesaTwinConfigView : IConfigViewBase
    {
    }

    public interface IUsbProbeConfigView : IConfigViewBase
    {
    }

    public interface IValvanexDeviceView
    {
    }

    public interface IMahrDeviceView
    {
    }

    public interface IFischerDeviceView
    {
    }

    public interface ITesaTwinDeviceView
    {
    }

    public interface IUsbProbeDeviceView
    {
    }
}
