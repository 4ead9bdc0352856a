using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    public class DeviceSelectionMessage : PubSubEvent<IDevice>
    {
    }
}
