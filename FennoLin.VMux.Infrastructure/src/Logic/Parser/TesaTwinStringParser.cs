/*
 * Tesa Twin readings pass unchanged to the current output protocol, through Parse here and through
 * the inherited ParseChannel, so this class adds only its parser type.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    /// <summary>
    /// Parser for Tesa Twin devices. It delegates to the output protocol.
    /// </summary>
    public class TesaTwinStringParser : ParserBase
    {
        public TesaTwinStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            // OpenChannelString and CloseChannelString are not set, so they stay null rather than
            // empty.
            this.ParseName = ParserTypes.TesaTwin;
        }

        public override string Parse(IDevice device, string message)
        {
            return base.OutputProtocol.Parse(device, message);
        }
    }
}
