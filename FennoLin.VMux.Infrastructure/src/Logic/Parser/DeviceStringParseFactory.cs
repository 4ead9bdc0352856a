/*
 * Maps a ParserTypes value to a newly built parser, passing each parser the same event aggregator
 * and output protocol factory that this factory was given. Every call constructs a new instance,
 * and the base constructor of each parser subscribes it to the output protocol event. A returned
 * parser therefore has no output protocol until that event is next published. Disposing a returned
 * parser removes its subscription again.
 */
using System;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class DeviceStringParseFactory : IDeviceStringParseFactory
    {
        //Fields
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Only handed on to the parsers; the factory never asks it for a strategy itself.
        /// </summary>
        private readonly IOutputProtocolStrategyFactory outputProtocolStrategyFactory;

        //Constructor
        public DeviceStringParseFactory(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory)
        {
            this.eventAggregator = eventAggregator;
            this.outputProtocolStrategyFactory = outputProtocolStrategyFactory;
        }

        /// <summary>
        /// Returns a new parser on each call, even for the same type, so two calls give two
        /// separate objects, each subscribed to the output protocol event until it is disposed.
        /// </summary>
        public IParser GetParserByParserType(ParserTypes parserTypes)
        {
            IParser returnValue;

            switch (parserTypes)
            {
                case ParserTypes.Valvanex:
                    returnValue = new ValvanexStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Fischer:
                    returnValue = new FischerStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Mahr:
                    returnValue = new MahrStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.TesaTwin:
                    returnValue = new TesaTwinStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.BleElias:
                    returnValue = new BleEliasStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.BleTesa:
                    returnValue = new BleTesaStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Sylvac:
                    returnValue = new BleSylvacStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Hct:
                    returnValue = new HctStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                // BleWin maps to BleMainStringParser, whose Parse signs numbers that are not
                // negative instead of using the output protocol.
                case ParserTypes.BleWin:
                    returnValue = new BleMainStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.UsbDevice:
                    returnValue = new UsbDeviceParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.PeterHirtUsb:
                    returnValue = new PeterHirtUsbChannelParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                // HctBle maps to the caliper parser, which reports HctBle as its ParseName,
                // separate from the plain Hct case above.
                case ParserTypes.HctBle:
                    returnValue = new BleGarantCaliperStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Mitutoyo:
                    returnValue = new MitutoyoStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                case ParserTypes.Testo:
                    returnValue = new BleTestoStringParser(this.eventAggregator, this.outputProtocolStrategyFactory);
                    break;

                // Any enum value without a case here throws instead of returning null, including a
                // newly added ParserTypes member or a cast integer.
                default:
                    throw new ArgumentOutOfRangeException(nameof(parserTypes), parserTypes, null);
            }

            return returnValue;
        }
    }
}
