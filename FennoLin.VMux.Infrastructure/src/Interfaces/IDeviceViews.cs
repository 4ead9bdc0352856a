namespace FennoLin.VMux.Infrastructure.Interfaces
{
    /// <summary>
    /// The Bluetooth device view.
    /// </summary>
    public interface IBleWinView : IView
    {
    }

    /// <summary>
    /// The Bluetooth channel configuration view.
    /// </summary>
    public interface IBleWinConfigView : IView
    {
    }

    /// <summary>
    /// The BlueGiga device view.
    /// </summary>
    public interface IBleBlueGigaView : IView
    {
    }

    /// <summary>
    /// The BlueGiga configuration view.
    /// </summary>
    public interface IBleBlueGigaConfigView : IView
    {
    }

    /// <summary>
    /// The Valvanex device configuration view.
    /// </summary>
    public interface IValvanexConfigView : IView
    {
    }

    /// <summary>
    /// The Mahr channel configuration view.
    /// </summary>
    public interface IMahrDeviceConfigView : IConfigViewBase
    {
    }

    /// <summary>
    /// The TESA Twin configuration view.
    /// </summary>
    public interface ITesaTwinConfigView : IConfigViewBase
    {
    }

    /// <summary>
    /// The USB probe configuration view.
    /// </summary>
    public interface IUsbProbeConfigView : IConfigViewBase
    {
    }

    /// <summary>
    /// The Valvanex device view.
    /// </summary>
    public interface IValvanexDeviceView
    {
    }

    /// <summary>
    /// The Mahr device view.
    /// </summary>
    public interface IMahrDeviceView
    {
    }

    /// <summary>
    /// The Fischer device view.
    /// </summary>
    public interface IFischerDeviceView
    {
    }

    /// <summary>
    /// The TESA Twin device view.
    /// </summary>
    public interface ITesaTwinDeviceView
    {
    }

    /// <summary>
    /// The USB probe device view.
    /// </summary>
    public interface IUsbProbeDeviceView
    {
    }
}
