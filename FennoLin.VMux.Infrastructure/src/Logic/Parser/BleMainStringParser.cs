/*
 * Checks that a BLE measurement string is a plain number and gives values that are not negative an
 * explicit plus sign. Parse works on the text alone. ParseChannel is not overridden, so channel
 * messages go straight to the output protocol of ParserBase.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public class BleMainStringParser : ParserBase
    {
        //fields 
        private readonly Regex regex;

        public BleMainStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory)
            : base(eventAggregator, outputProtocolStrategyFactory)
        {
            regex = new Regex(BleGlobals.RegexMeasureKey);

            this.Initialize();
            MessageLogger<BleMainStringParser>.Log("Instance initialized!");
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.BleWin;
            this.OpenChannelString = String.Empty;
            this.CloseChannelString = String.Empty;
        }

        public override string Parse(IDevice device, string message)
        {
            MessageLogger<BleMainStringParser>.Log("start to parse received string " + message + " from device : " + device.DeviceName + " " );
            // TryParse uses the current culture, so which decimal separator counts as valid
            // depends on the machine settings.
            var parseRes = Double.TryParse(message, out var res);
            if (!parseRes)
            {
                return GlobalStrings.NoValidData;
            }

            // Zero and positive values get a leading '+': "12.5" becomes "+12.5" and "0" becomes
            // "+0". Negative values such as "-3" are returned exactly as received.
            if (!(res >= 0))
            {
                return message;
            }

            var returnString = new StringBuilder(15);
            returnString.Append('+');
            returnString.Append(message);
            return returnString.ToString();
        }
    }
}
