using FennoLin.VMux.Core.Enums;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    public class OutputProtocolMessageEvent : PubSubEvent<OutputProtocolType>
    {
    }
}
