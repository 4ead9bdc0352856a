/*
 * Parser for the UsbDevice type that sets only its parser type and leaves all parsing to
 * ParserBase, which forwards messages to the current output protocol strategy.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class UsbDeviceParser : ParserBase
    {
        public UsbDeviceParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.UsbDevice;
        }
    }
}
