using FennoLin.VMux.Core.Enums;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Core
{
    /// <summary>
    /// Published when the output protocol changes.
    /// </summary>
    public class OutputProtocolMessageEvent : PubSubEvent<OutputProtocolType>
    {
    }
}
