/*
 * Implements the Mux10 output protocol in both directions: incoming host commands become typed
 * VMux events, and device messages become Mux10 reply frames. ParseReceivedString classifies a
 * command by exact match first, then by disable or enable prefix, then as a single digit, and
 * raises exactly one event per string. Parse finds the channel named at the start of a device
 * message and passes it to ParseChannel. ParseChannel tests the message for a timeout, then a
 * valid measurement, then an error key, then a measure key, and builds the matching reply. Replies
 * are terminated with a carriage return.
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
    public class OutputProtocolMux10 : OutputProtocolBase
    {
        /// <summary>
        /// Patterns from Mux10Globals, tried in ParseChannel only after the timeout and measurement
        /// checks have failed.
        /// </summary>
        private readonly Regex _regexForMeasureKeyOnly;
        private readonly Regex _regexForErrorKeyOnly;

        public override string NewLineCharacterOut
        {
            get { return "\r"; }
        }

        /// <summary>
        /// MaxChannels is the limit that ParseChannel compares against each channel's
        /// VirtualChannelNumber.
        /// </summary>
        public OutputProtocolMux10()
        {
            _regexForMeasureKeyOnly = new Regex(Mux10Globals.RegexMeasureKey);
            _regexForErrorKeyOnly = new Regex(Mux10Globals.RegexErrorKey);
            OutputProtocolType = OutputProtocolType.Mux10;
            MaxChannels = Mux10Globals.MaxChannelsAllowed;
        }

        /// <summary>
        /// The order of the checks matters: an exact command match wins over the prefix checks.
        /// Every branch raises one event, and anything unrecognised becomes an unknown-message
        /// event that carries the received text.
        /// </summary>
        protected override void ParseReceivedString(string receivedString)
        {
            if (receivedString.Equals(Mux10Globals.SoftwareInformation))
            {
                OnVmuxMainEvent(new VmuxMinorInformationEventArgs(MessageType.MinorInformation));
            }
            else if (receivedString.Equals(Mux10Globals.ProgrammersMessage))
            {
                OnVmuxMainEvent(new VmuxMajorInformationEventArgs(MessageType.MajorInformation));
            }
            else if (receivedString.Equals(Mux10Globals.ReadFirstAndSecondChannel))
            {
                OnVmuxMainEvent(new VmuxGetMeasurementOfFirstTwoChannelsEventArgs(MessageType.GetMeasurementsOfFirstTwoChannels));
            }
            else if (receivedString.Contains(Mux10Globals.DisableChannel) && receivedString.Length == 2)
            {
                int channelNumber;
                if (int.TryParse(receivedString.Substring(1, 1), out channelNumber))
                {
                    if (channelNumber > 0)
                    {
                        OnVmuxMainEvent(new VmuxDisableChannelEventArgs(MessageType.DisableChannel, channelNumber));
                    }
                    else
                    {
                        OnVmuxMainEvent(new VmuxDisableAllChannelEventArgs(MessageType.DisableAllChannels));
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Can not detect an appropriate channel number! Received: " + receivedString));
                }
            }
            else if (receivedString.Contains(Mux10Globals.EnableChannel) && receivedString.Length == 2)
            {
                int channelNumber;
                if (int.TryParse(receivedString.Substring(1, 1), out channelNumber))
                {
                    if (channelNumber > 0)
                    {
                        OnVmuxMainEvent(new VmuxEnableChannelEventArgs(MessageType.EnableChannel, channelNumber));
                    }
                    else
                    {
                        OnVmuxMainEvent(new VmuxEnableAllChannelEventArgs(MessageType.EnableAllChannels));
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Can not detect an appropriate channel number! Received: " + receivedString));
                }
            }
            else if (receivedString.Length == 1)
            {
                int channelNumber;
                if (int.TryParse(receivedString, out channelNumber))
                {
                    if (channelNumber > 0)
                    {
                        OnVmuxMainEvent(new VmuxGetMeasurementEventArgs(MessageType.GetMeasurement, channelNumber));
                    }
                    else
                    {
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
                OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, "Bad request! Received: " + receivedString));
            }
        }

        /// <summary>
        /// The channel number must come before the 'M' marker, and the character just before 'M' is
        /// skipped. For "03 M..." msgIndex is 3, the substring is "03", and channel 3 is looked up.
        /// </summary>
        public override string Parse(IDevice device, string message)
        {
            var msgIndex = message.IndexOf('M');
            if (msgIndex == -1)
            {
                //Timeout?
                msgIndex = message.IndexOf('T');
                // A message with no 'M' maps to the timeout string when it starts with 'T', and to
                // the data-format error string otherwise.
                return msgIndex == 0 ? Mux10Globals.TimeoutCommonString : Mux10Globals.DataFormatCommonErrorString;
            }

            IChannel destinationChannel = null;
            int channelNumberParsed;

            //please remember not to modify the original message
            if (int.TryParse(message.Substring(0, Math.Max(msgIndex - 1, 0)).Trim(' '), out channelNumberParsed))
            {
                // The match is on ChannelNumber, whereas replies are labelled with
                // VirtualChannelNumber. A number that fails to parse, or that no channel has,
                // yields the timeout string.
                destinationChannel = device.Channels.Cast<IChannel>().FirstOrDefault(c => c.ChannelNumber == channelNumberParsed);
            }

            return destinationChannel is null ? Mux10Globals.TimeoutCommonString : ParseChannel(destinationChannel, message);
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            // Channels beyond MaxChannels get an empty reply, whatever the message.
            if (channel.VirtualChannelNumber > MaxChannels)
                return string.Empty;

            message = message.Trim(new[] { '\r', '\n' });

            //Send timeout string
            if (GlobalChannelTimeout.Match(message).Success)
            {
                if (channel.VirtualChannelNumber <= MaxChannels)
                    return $"9{channel.VirtualChannelNumber:D1}1";

                return string.Empty;
            } 
            //Measurement received
            if (ValidMeasurement.Match(message).Success)
            {
                // MeasurementValue extracts the numeric text from the message. The frame is then
                // built as a two-digit channel, 'A', a sign, zero padding and the value.
                var measurement = MeasurementValue(message);
                var sb = new StringBuilder(measurement);

                // Pads the value to MeasurementOutputLength; the extra one allows for the sign
                // added below. With a length of 8 and "1.25" (4 chars), padCount is 5, a '+' is
                // inserted and 4 zeros follow, giving "+00001.25".
                var padCount = (Mux10Globals.MeasurementOutputLength - sb.Length) + 1;
                // A value that already carries a sign keeps it at index 0 and uses the spare pad
                // slot. With a length of 8, "-1.25" gets 4 zeros after the sign, giving
                // "-00001.25", the same width as the unsigned case.
                if (!measurement.Contains("-") && !measurement.Contains("+"))
                {
                    sb.Insert(0, "+");
                    padCount--;
                }

                for (int i = 0; i < padCount; i++)
                    sb.Insert(1, "0");

                //Finalize the data frame
                sb.Insert(0, channel.VirtualChannelNumber.ToString("D2") + 'A');

                return sb.ToString();
            }
            if (_regexForErrorKeyOnly.Match(message).Success)
                return $"9{channel.VirtualChannelNumber}{message[2]}";

            if (_regexForMeasureKeyOnly.Match(message).Success)
                //Return compatible response string
                return $"{channel.VirtualChannelNumber:D}{message.Substring(2,10)}";

            // Any other message gets the same frame as a timeout.
            return $"9{channel.VirtualChannelNumber:D1}1";
        }
    }
}
