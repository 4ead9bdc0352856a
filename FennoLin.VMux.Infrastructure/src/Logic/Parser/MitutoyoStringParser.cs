/*
 * Parser for the Mitutoyo type that forwards messages to the output protocol strategy of
 * ParserBase. The constructor sets ParseName itself rather than calling Initialize. Initialize
 * sets the same value, so calling it later changes nothing.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public sealed class MitutoyoStringParser : ParserBase
    {
        public MitutoyoStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.ParseName = ParserTypes.Mitutoyo;
        }

        public override void Initialize()
        {
            this.ParseName = ParserTypes.Mitutoyo;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            return base.OutputProtocol.ParseChannel(channel, message);
        }
    }
}
