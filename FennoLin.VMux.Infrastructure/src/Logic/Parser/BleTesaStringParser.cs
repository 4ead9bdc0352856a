/*
 * Parser for the BleTesa type whose Parse and ParseChannel forward every message unchanged to the
 * output protocol strategy of ParserBase. The resulting format therefore depends entirely on which
 * output protocol was last selected through the event aggregator.
 */
using System;
using System.Text.RegularExpressions;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    [Serializable]
    public class BleTesaStringParser : ParserBase
    {
        //Fields
        private readonly Regex regex;

        public BleTesaStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.regex = new Regex(TesaBleGlobals.RegexMeasureKey);

            this.Initialize();
            // Logging happens after Initialize, so the parser type is already set when the
            // instance is reported.
            MessageLogger<BleTesaStringParser>.Log("Instance initialized!");
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.BleTesa;
            this.OpenChannelString = String.Empty;
            // Empty open and close strings mean this parser offers no channel switching text for
            // its device type.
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
