/*
 * Converts between host commands and device readings in the Mux50 reply format.
 * ParseReceivedString turns host command text into VMux events raised through OnVmuxMainEvent.
 * Parse takes a raw device message, finds the matching device channel by number and hands the
 * message to ParseChannel, which builds the reply frame. ParseChannel checks, in order, for a
 * timeout, a valid measurement, the error-key pattern and the measure-key pattern, and otherwise
 * returns NoValidData. MaxChannels, set in the constructor, decides which virtual channels get any
 * reply at all.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.VMux.Enums;
using FennoLin.VMux.Protocols.VMux.Events;

namespace FennoLin.VMux.Protocols.OutputProtocols
{
    /// <summary>
    /// Output protocol for the 50-style multiplexer format; unlike Mux10 it accepts lower-case
    /// channel commands, three-character commands and two-digit measurement queries.
    /// </summary>
    public class OutputProtocolMux50 : OutputProtocolBase
    {
        /// <summary>
        /// Compiled once from the Mux50Globals patterns and used only in ParseChannel, after the
        /// timeout and valid-measurement checks have failed.
        /// </summary>
        private readonly Regex _regexForMeasureKeyOnly;
        private readonly Regex _regexForErrorKeyOnly;

        /// <summary>
        /// MaxChannels set here is the bound ParseChannel uses to drop channels with an empty
        /// reply.
        /// </summary>
        public OutputProtocolMux50()
        {
            _regexForMeasureKeyOnly = new Regex(Mux50Globals.RegexMeasureKey);
            _regexForErrorKeyOnly = new Regex(Mux50Globals.RegexErrorKey);
            OutputProtocolType = OutputProtocolType.Mux50;
            MaxChannels = Mux50Globals.MaxChannelsAllowed;
        }

        /// <summary>
        /// Exact commands are tested first, then channel disable and enable commands of two or
        /// three characters, then one- or two-character measurement queries. Anything else,
        /// including an empty string, ends as an unknown message.
        /// </summary>
        protected override void ParseReceivedString(string receivedString)
        {
            if (receivedString.Equals(Mux50Globals.SoftwareInformation))
            {
                //00 Software information
                OnVmuxMainEvent(new VmuxMinorInformationEventArgs(MessageType.MinorInformation));
            }
            else if (receivedString.Equals(Mux50Globals.FootSwitchDisable))
            {
                //FD Disable/Enable load footswitch
                OnVmuxMainEvent(new VmuxDisableLoadEventArgs(MessageType.DisableLoadButton));
            }
            else if (receivedString.Equals(Mux50Globals.FootSwitchEnable))
            {
                //FE Disable/Enable load footswitch
                OnVmuxMainEvent(new VmuxEnableLoadEventArgs(MessageType.EnableLoadButton));
            }
            else if (receivedString.Equals(Mux50Globals.Reset))
            {
                //RST Reset indicator
                OnVmuxMainEvent(new VmuxResetEventArgs(MessageType.Reset));
            }
            else if (receivedString.ToUpper().Contains(Mux50Globals.DisableChannel) && receivedString.Length == 2 || receivedString.ToUpper().Contains(Mux50Globals.DisableChannel) && receivedString.Length == 3)
            {
                int channelNumber;
                // Substring(1) takes everything after the key character, so the key followed by
                // two digits selects channel 12. Lower-case keys also match, because the key is
                // searched for in the upper-cased string.
                if (int.TryParse(receivedString.Substring(1), out channelNumber))
                {
                    // A parsed value of 0, from either "0" or "00" after the key, selects all
                    // channels.
                    if (channelNumber > 0)
                    {
                        //S1-S9 Disable/Enable single channel
                        OnVmuxMainEvent(new VmuxDisableChannelEventArgs(MessageType.DisableChannel, channelNumber));
                    }
                    else
                    {
                        //S0 Disable all channels
                        OnVmuxMainEvent(new VmuxDisableAllChannelEventArgs(MessageType.DisableAllChannels));
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Can not detect an appropriate channel number! Received: " + receivedString));
                }
            }
            else if (receivedString.ToUpper().Contains(Mux50Globals.EnableChannel) && receivedString.Length == 2 || receivedString.ToUpper().Contains(Mux50Globals.EnableChannel) && receivedString.Length == 3)
            {
                int channelNumber;
                if (int.TryParse(receivedString.Substring(1), out channelNumber))
                {
                    if (channelNumber > 0)
                    {
                        //E1-E9 Disable/Enable single channel
                        OnVmuxMainEvent(new VmuxEnableChannelEventArgs(MessageType.EnableChannel, channelNumber));
                    }
                    else
                    {
                        //E0 Enable all channels
                        OnVmuxMainEvent(new VmuxEnableAllChannelEventArgs(MessageType.EnableAllChannels));
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Can not detect an appropriate channel number! Received: " + receivedString));
                }
            }
            else if (receivedString.Length == 1 || receivedString.Length == 2)
            {
                int channelNumber;
                // "7" queries channel 7, "12" queries channel 12, and "0" or "00" queries all
                // channels; two non-digit characters fall through to the unknown-message event.
                if (int.TryParse(receivedString, out channelNumber))
                {
                    if (channelNumber > 0)
                    {
                        //0-9* Single channel measuring or All channels selection
                        OnVmuxMainEvent(new VmuxGetMeasurementEventArgs(MessageType.GetMeasurement, channelNumber));
                    }
                    else
                    {
                        //*-All channels measuring
                        OnVmuxMainEvent(new VmuxGetAllMeasurementsEventArgs(MessageType.GetAllMeasurements));
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Can not detect an appropriate channel number! Received: " + receivedString));
                }
            }
            else
            {
                // Reached for strings longer than three characters, and for shorter ones matching
                // no earlier branch.
                OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Bad request! Received: " + receivedString + " "));
            }
        }

        public override string Parse(IDevice device, string message)
        {
            // The reading is expected to start at the first 'M'; its absence is treated as a
            // timeout or a pass-through.
            var msgIndex = message.IndexOf('M');
            if (msgIndex == -1)
            {
                //Timeout?
                msgIndex = message.IndexOf('T');
                // Unlike Mux10, a message with no 'M' that is not a timeout is passed back
                // unchanged.
                return msgIndex == 0 ? "0 " + Mux50Globals.TimeoutString : message;
            }

            // For "3 M..." msgIndex is 2, so the characters before the single separator give "3".
            // When 'M' is the first character the length is clamped to 0 and the parse of an empty
            // string fails.
            IChannel destinationChannel = null;
            int channelNumberParsed;

            // please remember not to modify the original message
            if (int.TryParse(message.Substring(0, Math.Max(msgIndex - 1, 0)).Trim(' '), out channelNumberParsed))
            {
                // The lookup uses the physical ChannelNumber, while the reply frame built in
                // ParseChannel carries the VirtualChannelNumber.
                destinationChannel = device.Channels.Cast<IChannel>().FirstOrDefault(c => c.ChannelNumber == channelNumberParsed);
            }

            // An unparsable number or an unknown channel is answered with a timeout frame for
            // channel 0.
            return destinationChannel is null ? "0 " + Mux50Globals.TimeoutString : ParseChannel(destinationChannel, message);
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            // Channels above MaxChannels get an empty reply, before any pattern matching is done.
            if (channel.VirtualChannelNumber > MaxChannels) return string.Empty;

            // Trailing CR or LF from the device is removed so it neither affects the pattern
            // matches nor is copied into a reply.
            message = message.Trim(new[] { '\r', '\n' });

            if (GlobalChannelTimeout.Match(message).Success)
            {
                if (channel.VirtualChannelNumber <= MaxChannels)
                    return $"{channel.VirtualChannelNumber:D1} {Mux50Globals.TimeoutString}";

                return string.Empty;
            }
            if (ValidMeasurement.Match(message).Success)
            {
                var measurement = MeasurementValue(message);
                var sb = new StringBuilder(measurement);

                // Same padding rule as Mux10, with the sign counted in MeasurementOutputLength.
                var padCount = (Mux50Globals.MeasurementOutputLength - sb.Length) + 1;

                if (!measurement.Contains("-") && !measurement.Contains("+"))
                {
                    sb.Insert(0, "+");
                    padCount--;
                }

                // With an output length of 8, "-1.25" gives padCount 8 - 5 + 1 = 4. Since the sign
                // is already present no '+' is added, and zeros inserted at index 1 give
                // "-00001.25". For virtual channel 3 in millimetres the frame becomes "3 MW
                // -00001.25 mm    ". "D1" prints at least one digit, so channel 12 stays "12".
                for (int i = 0; i < padCount; i++)
                    sb.Insert(1, "0");

                //Finalize the data frame
                sb.Insert(0, channel.VirtualChannelNumber.ToString("D1") + " MW ");

                // Each unit suffix is padded to seven characters so frames keep a fixed width
                // whatever the unit.
                switch (channel.MeasureUnit)
                {
                    // Inch and millimetre get a named suffix; every other unit gets seven spaces,
                    // keeping the frame width unchanged.
                    case Unit.Millimeter:
                        sb.Append(" mm    ");
                        break;
                    case Unit.Inch:
                        sb.Append(" inch  ");
                        break;
                    case Unit.Unknown:
                        sb.Append("       ");
                        break;
                    default:
                        sb.Append("       ");
                        break;
                }

                return sb.ToString();
            }
            
            // Unlike the measure-key branch below, this reply carries no virtual channel prefix.
            if (_regexForErrorKeyOnly.Match(message).Success)
                //message is already in the proper format for this protocol
                return message;

            // The first two characters of the device message are replaced by the virtual channel
            // number and a space; the rest is kept as received.
            if (_regexForMeasureKeyOnly.Match(message).Success)
                //Return compatible response string
                return $"{channel.VirtualChannelNumber:D1} {message.Substring(2, message.Length - 2)}";

            // Reached when the message matches none of the four patterns above.
            return Globals.GlobalStrings.NoValidData;
        }
    }
}
