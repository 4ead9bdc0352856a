/*
 * Parser for the Testo type that sets only its parser type. The channel strings stay null, and
 * Parse and ParseChannel both pass the message to the current output protocol strategy of
 * ParserBase.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class BleTestoStringParser : ParserBase
    {
        public BleTestoStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.Testo;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            return base.OutputProtocol.ParseChannel(channel, message);
        }
    }
}
