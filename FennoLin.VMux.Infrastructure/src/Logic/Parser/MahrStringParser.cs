using System;
using System.Linq;
using System.Text;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    /// <summary>
    /// Parser for Mahr responses, which are dash-separated fields. Field 3 must be "DB", field 4
    /// carries the sign and decimal code, and fields 5 to 8 hold the digits.
    /// </summary>
    public class MahrStringParser : ParserBase
    {
        public string CloseChannel { get; private set; }

        public string OpenChannel { get; private set; }

        public MahrStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.Initialize();
        }

        /// <summary>
        /// Sets this class's own OpenChannel and CloseChannel properties. The base
        /// OpenChannelString and CloseChannelString stay null.
        /// </summary>
        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.Mahr;
            this.OpenChannel = string.Empty;
            this.CloseChannel = string.Empty;
        }

        public override string Parse(IDevice device, string message)
        {
            // A message with fewer than four fields is no valid data. ParseResponseString also
            // needs at least nine fields.
            var fields = message.Trim(' ').Split('-');
            if (fields.Length < 4 || !string.Equals(fields[3], "DB"))
            {
                return Resources.NoValidData;
            }

            return ParseResponseString(fields);
        }

        /// <summary>
        /// Builds a signed decimal string. First char of raw[4] is 0-7 for positive with that many
        /// decimals, 8-F for negative with 0-7 decimals; any other code throws.
        /// </summary>
        private static string ParseResponseString(string[] raw)
        {
            if (raw == null)
            {
                throw new ArgumentNullException(nameof(raw));
            }

            var stringBuilder = new StringBuilder(50);
            //Parse Status
            string value;
            // Fields are appended from 8 down to 5, so the last field's text comes first.
            for (int i = 8; i >= 5; i--)
            {
                stringBuilder.Append(raw[i]);
            }

            // Only the first character of field 4 is read. The rest of that field is ignored.
            value = raw[4].Substring(0, 1);
            switch (value)
            {
                case "0":
                    //Positiv No Decimal Places
                    break;

                case "1":
                    //Positiv 1 decimal place
                    stringBuilder.Insert(stringBuilder.Length - 1, '.');
                    break;

                case "2":
                    //Positiv 2 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 2, '.');
                    break;

                case "3":
                    //Positiv 3 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 3, '.');
                    break;

                case "4":
                    //Positiv 4 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 4, '.');
                    break;

                case "5":
                    //Positiv 5 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 5, '.');
                    break;

                case "6":
                    //Positiv 6 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 6, '.');
                    break;

                case "7":
                    //Positiv 7 decimal places
                    stringBuilder.Insert(stringBuilder.Length - 7, '.');
                    break;

                case "8":
                    //Negative No decimal places
                    stringBuilder.Insert(0, '-');
                    break;

                case "9":
                    //Negative 1 decimal place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 1, '.');
                    break;

                case "A":
                    //Negative two decimal place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 2, '.');
                    break;

                case "B":
                    //Negative three Decimal Place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 3, '.');
                    break;

                case "C":
                    //Negative four Decimal Place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 4, '.');
                    break;

                case "D":
                    //Negative five Decimal Place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 5, '.');
                    break;

                case "E":
                    //Negative six Decimal Place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 6, '.');
                    break;

                case "F":
                    //Negative seven Decimal Place
                    stringBuilder.Insert(0, "-");
                    stringBuilder.Insert(stringBuilder.Length - 7, '.');
                    break;

                default:
                    //Error Measurement value could not be determined, people should properly retry
                    //It is an unhandled exception, so we need to throw the exception message
                    throw new NotImplementedException(Resources.CheckResponseBytes);
            }

            // Drops the first digit (index 0, or index 1 after a minus sign) after the sign and
            // point are placed. Example: fields 8..5 = "0","1","2","3" with code "2" give "0123",
            // then "01.23", then "1.23". With code "A" they give "-01.23", then "-1.23".
            stringBuilder.Remove(stringBuilder[0] == '-' ? 1 : 0, 1);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A channel timeout is checked before splitting, so a timeout message never reaches the
        /// field check and passes to the output protocol as it is.
        /// </summary>
        public override string ParseChannel(IChannel channel, string message)
        {
            //parse channel timeout
            if (message.Contains(GlobalStrings.ChannelTimeOutString))
            {
                return base.OutputProtocol.ParseChannel(channel, message);
            }

            var fields = message.Trim(' ').Split('-');
            if (fields.Length < 4 || !string.Equals(fields[3], "DB"))
            {
                return Resources.NoValidData;
            }

            var res = ParseResponseString(fields);
            // Unlike Parse, the decoded value is run through the output protocol for the channel.
            return base.OutputProtocol.ParseChannel(channel, res);
        }
    }
}
