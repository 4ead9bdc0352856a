/*
 * Integrated BLE port that only sets its display name (empty if the resource is null). Its
 * initialization does nothing.
 */
using FennoLin.VMux.Infrastructure.Properties;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    /// <summary>
    /// BLE Microsoft Windows implemented Port 
    /// </summary>
    public sealed class BleMsWinPort : PortBase
    {
        public BleMsWinPort()
        {
            this.PortName = Resources.IntegratedBle ?? "";
        }

        public override void InitializePort() { }
    }
}
