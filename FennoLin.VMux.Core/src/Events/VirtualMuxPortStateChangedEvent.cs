using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    /// <summary>
    /// Published when the output port opens or closes.
    /// </summary>
    public class VirtualMuxPortStateChangedEvent : PubSubEvent<bool>
    {
    }
}
