/*
 * Port with a fixed display name. Connect and Disconnect only flip IsPortOpen and open or close no
 * device, so that flag is the whole connection state.
 */
using FennoLin.VMux.Infrastructure.Properties;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    /// <summary>
    /// Usb common implemented port callf neccessary libaries 
    /// </summary>
    public sealed class UsbCommonPort : PortBase
    {
        public UsbCommonPort()
        {
            this.PortName = Resources.CommonPort;
        }

        public override void Connect()
        {
            IsPortOpen = true;
        }

        public override void Disconnect()
        {
            IsPortOpen = false;
        }
    }
}
