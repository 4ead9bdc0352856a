/*
 * Parser for the Sylvac type with no device-specific logic. Parse and ParseChannel both forward
 * the message to the output protocol strategy held by ParserBase, which is set only when an output
 * protocol event arrives. The open and close channel strings are empty.
 */
using System;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class BleSylvacStringParser : ParserBase
    {
        public BleSylvacStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.Sylvac;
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
