using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    /// <summary>
    /// Published when the user selects a device.
    /// </summary>
    public class DeviceSelectionMessage : PubSubEvent<IDevice>
    {
    }
}
