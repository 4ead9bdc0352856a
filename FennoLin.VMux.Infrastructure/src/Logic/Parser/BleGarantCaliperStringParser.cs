/*
 * Parser registered for the HctBle type that does no parsing of its own: Parse and ParseChannel
 * both forward the raw message to the output protocol strategy, which ParserBase sets when an
 * output protocol event arrives. The channel open and close strings are set empty, so callers get
 * empty strings for them.
 */
using System;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class BleGarantCaliperStringParser : ParserBase
    {
        public BleGarantCaliperStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.HctBle;
            this.OpenChannelString = String.Empty;
            this.CloseChannelString = String.Empty;
        }

        public override string Parse(IDevice device, string message)
        {
            return base.OutputProtocol.Parse(device, message);
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            return base.OutputProtocol.ParseChannel(channel, message);
        }
    }
}
