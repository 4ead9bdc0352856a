/*
 * Parser for the PeterHirtUsb type that builds a USB measurement pattern at construction and
 * otherwise relies on ParserBase. Parse and ParseChannel both pass messages straight to the
 * current output protocol strategy.
 */
using System.Text.RegularExpressions;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public sealed class PeterHirtUsbChannelParser : ParserBase
    {
        //Fields
        private readonly Regex regexUsb;
        private readonly Regex regex;

        public PeterHirtUsbChannelParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.regexUsb = new Regex(PeterHirtGlobals.RegexUsbMeasureKey);
            // Initialize runs after the pattern is built and sets only the parser type, so the
            // channel strings stay null.
            this.Initialize();
        }

        public override void Initialize()
        {
            this.ParseName = ParserTypes.PeterHirtUsb;
        }
    }
}
