 /*
  * Parser for the Hct type that only records its parser type. Parse comes from ParserBase, and
  * ParseChannel is overridden with the same forwarding, so both hand the message unchanged to the
  * current output protocol strategy.
  */
 using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public sealed class HctStringParser : ParserBase
    {
        public HctStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public override void Initialize()
        {
            this.ParseName = ParserTypes.Hct;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            return base.OutputProtocol.ParseChannel(channel, message);
        }
    }
}
