/*
 * Checks measurement strings from this BLE device type against a pattern and hands channel
 * messages to the current output protocol strategy. Parse returns a matching message unchanged
 * rather than formatting it. ParseChannel delegates entirely to the OutputProtocol of ParserBase.
 */
using System;
using System.Text.RegularExpressions;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class BleEliasStringParser : ParserBase
    {
        //Fields
        private readonly Regex regex;

        public BleEliasStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            regex = new Regex(BleGlobals.RegexMeasureKey);
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.BleElias;
            this.OpenChannelString = String.Empty;
            this.CloseChannelString = String.Empty;
        }

        public override string Parse(IDevice device, string message)
        {
            var match = this.regex.Match(message);
            // Match succeeds if the pattern occurs anywhere in the message, unless the pattern
            // itself is anchored. A null message makes Match throw ArgumentNullException.
            if (!match.Success)
            {
                return GlobalStrings.NoValidData;
            }

            return message;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            return base.OutputProtocol.ParseChannel(channel, message);
        }
    }
}
