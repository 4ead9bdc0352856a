/*
 * Turns Valvanex multiplexer lines into channel values. After trimming the line end, a line that
 * matches the measurement pattern gives its channel number in the first two characters, and the
 * text from index 5 onward goes to the output protocol for that channel. Parse looks the channel
 * up on the device, while ParseChannel accepts only lines for the channel it is given.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    /// <summary>
    /// Parser for Valvanex multiplexer messages. The first two characters are the channel number
    /// and the value starts at index 5. D closes a channel and E opens it.
    /// </summary>
    public class ValvanexStringParser : ParserBase
    {
        //Fields
        private readonly Regex regex;
        /// <summary>
        /// Recognises a timeout line from the device in Parse, which then returns an empty string.
        /// </summary>
        private readonly Regex regexTimeOut;
        /// <summary>
        /// Built from the channel timeout text itself, so ParseChannel detects that text anywhere
        /// in a line.
        /// </summary>
        private readonly Regex regexChannelTimeOut;

        public ValvanexStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory)
            : base(eventAggregator, outputProtocolStrategyFactory)
        {
            this.regex = new Regex(EuroMuxGlobals.RegexMeasureKey);
            this.regexTimeOut = new Regex(EuroMuxGlobals.RegexTimeOutKey);
            this.regexChannelTimeOut = new Regex(GlobalStrings.ChannelTimeOutString);

            this.Initialize();
        }

        public sealed override void Initialize()
        {
            this.ParseName = ParserTypes.Valvanex;
            this.CloseChannelString = "D";
            this.OpenChannelString = "E";
        }

        public override string Parse(IDevice device, string message)
        {
            message = message.TrimEnd('\r', '\n');
            var match = this.regex.Match(message);
            if (match.Success)
            {
                // For example, a line whose first two characters are "07" selects channel 7, and
                // Substring(5) keeps everything from the sixth character on. Both Substring calls
                // throw ArgumentOutOfRangeException if a matching line is too short.
                if (int.TryParse(message.Substring(0,2), out var channel))
                {
                    // Cast throws InvalidCastException if the device holds any channel that is not
                    // a ValvanexChannel.
                    var valvanexChannel = device.Channels.Cast<ValvanexChannel>()
                        .FirstOrDefault(c => c.ChannelNumber == channel);
                    if (valvanexChannel == null)
                    {
                        // A channel number that the device does not hold is treated as an error
                        // rather than skipped.
                        throw new System.NullReferenceException($"{Resources.Method} Parse : {Resources.Device} {device.Description} {Resources.CantFindChannel} {channel}. {Resources.SourceMessage} : {message} ");
                    }

                    //Substring to delete the prefix. Contains {0}{D} and removes it.
                    message = message.Substring(5);
                    return base.OutputProtocol.ParseChannel(valvanexChannel, message);
                }
            }

            var timeoutMatch = this.regexTimeOut.Match(message);
            if (timeoutMatch.Success)
            {
                return string.Empty;
            }

            // A line that matches neither pattern, or a measurement whose first two characters are
            // not a number, comes back trimmed but otherwise unchanged.
            return message;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            message = message.TrimEnd('\r', '\n');
            var regexTimeout = this.regexChannelTimeOut.Match(message);
            if (regexTimeout.Success)
            {
                // The timeout check runs before the measurement check, and the fixed timeout
                // string is forwarded in place of the received line.
                return base.OutputProtocol.ParseChannel(channel, GlobalStrings.ChannelTimeOutString);
            }

            var match = this.regex.Match(message);
            if (match.Success)
            {
                if (int.TryParse(message.Substring(0, 2), out int valvanexChannel))
                {
                    if (channel.ChannelNumber != valvanexChannel)
                    {
                        // A measurement addressed to another channel yields an empty string, as
                        // does any line that is not a measurement.
                        return string.Empty;
                    }

                    //Substring to delete the prefix. Contains {0}{D} and removes it.
                    message = message.Substring(5);
                    return base.OutputProtocol.ParseChannel(channel, message);
                }
            }

            return string.Empty;
        }
    }
}
