using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    public class VirtualMuxPortStateChangedEvent : PubSubEvent<bool>
    {
    }
}
