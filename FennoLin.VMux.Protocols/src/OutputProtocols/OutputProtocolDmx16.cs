/*
 * Turns DMX 16 command strings into typed events, and rewrites device replies into fixed-width
 * measurement lines. ParseReceivedString tries exact command strings first, then disable and
 * enable forms that carry a channel number, then bare one- or two-character numbers, and raises
 * one event per call. Parse reads the physical channel number in front of the 'M' of a reply,
 * finds that channel on the device and hands it to ParseChannel. ParseChannel pads the value, puts
 * the virtual channel number in front and appends a unit suffix; timeouts and errors only get
 * their channel number replaced.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.VMux.Enums;
using FennoLin.VMux.Protocols.VMux.Events;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Protocols.OutputProtocols
{
    /// <summary>
    /// Represents the DMX specific communication protocol helper implementation
    /// </summary>
    public class OutputProtocolDmx16 : OutputProtocolBase
    {
        /// <summary>
        /// RegexErrorKey spots device error replies. RegexMeasureKey decides whether an unmatched
        /// reply is kept or replaced by the timeout text.
        /// </summary>
        private readonly Regex RegexErrorKey;
        private readonly Regex RegexMeasureKey;

        public OutputProtocolDmx16()
        {
            RegexMeasureKey = new Regex(Dmx16Globals.RegexMeasureKey);
            RegexErrorKey = new Regex(Dmx16Globals.RegexErrorKey);
            OutputProtocolType = OutputProtocolType.Dmx16;
            MaxChannels = Dmx16Globals.MaxChannelsAllowed;
        }

        /// <summary>
        /// DMX specific implementation of parsing the received string
        /// </summary>
        /// <param name="receivedString"></param>
        protected override void ParseReceivedString(string receivedString)
        {
            // The exact matches come first, so a string equal to one of these globals never
            // reaches the channel-number checks below.
            if (receivedString.Equals(Dmx16Globals.SoftwareInformation))
            {
                OnVmuxMainEvent(new VmuxMinorInformationEventArgs(MessageType.MinorInformation));
                return;
            }

            if (receivedString.Equals(Dmx16Globals.FootSwitchDisable))
            {
                OnVmuxMainEvent(new VmuxDisableLoadEventArgs(MessageType.DisableLoadButton));
                return;
            }

            if (receivedString.Equals(Dmx16Globals.FootSwitchEnable))
            {
                OnVmuxMainEvent(new VmuxEnableLoadEventArgs(MessageType.EnableLoadButton));
                return;
            }

            if (receivedString.Equals(Dmx16Globals.Reset))
            {
                OnVmuxMainEvent(new VmuxResetEventArgs(MessageType.Reset));
                return;
            }

            // A two- or three-character string containing the disable marker, in any case, carries
            // a channel number from index 1 to the end. A number above zero disables that one
            // channel, and zero or less disables all channels. Text that is not a number is
            // reported as unknown.
            if (receivedString.ToUpper().Contains(Dmx16Globals.DisableChannel) &&
                receivedString.Length == 2
                || receivedString.ToUpper().Contains(Dmx16Globals.DisableChannel) &&
                receivedString.Length == 3)
            {
                // This is one or two digits, because the length here is only 2 or 3.
                var channelLength = receivedString.Length - 1;

                if (int.TryParse(receivedString.Substring(1, channelLength), out var result))
                {
                    if (result > 0)
                    {
                        OnVmuxMainEvent(new VmuxDisableChannelEventArgs(MessageType.DisableChannel, result));
                        return;
                    }

                    OnVmuxMainEvent(new VmuxDisableAllChannelEventArgs(MessageType.DisableAllChannels));
                    return;
                }

                OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage,
                    $"Can not detect an appropriate channel number! Received: {receivedString}"));
                return;
            }

            // This works like the disable branch. For example, a marker followed by "12" enables
            // channel 12, and one followed by "0" enables every channel.
            if (receivedString.ToUpper().Contains(Dmx16Globals.EnableChannel) &&
                receivedString.Length == 2
                || receivedString.ToUpper().Contains(Dmx16Globals.EnableChannel) &&
                receivedString.Length == 3)
            {
                var channelLength = receivedString.Length - 1;
                if (int.TryParse(receivedString.Substring(1, channelLength), out var result))
                {
                    if (result > 0)
                    {
                        OnVmuxMainEvent(new VmuxEnableChannelEventArgs(MessageType.EnableChannel, result));
                        return;
                    }

                    OnVmuxMainEvent(new VmuxEnableAllChannelEventArgs(MessageType.EnableAllChannels));
                    return;
                }

                OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage,
                    $"Can not detect an appropriate channel number! Received: {receivedString}"));
                return;
            }

            // Any other one- or two-character text is a measurement request. "7" or "07" asks for
            // channel 7, "0" or "00" asks for all channels, and non-numeric text is reported as
            // unknown.
            if (receivedString.Length == 1 ||
                receivedString.Length == 2)
            {
                if (int.TryParse(receivedString, out var result))
                {
                    if (result > 0)
                    {
                        OnVmuxMainEvent(new VmuxGetMeasurementEventArgs(MessageType.GetMeasurement, result));
                        return;
                    }

                    if (result == 0)
                    {
                        OnVmuxMainEvent(new VmuxGetAllMeasurementsEventArgs(MessageType.GetAllMeasurements));
                        return;
                    }
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage,
                        $"Can not detect an appropriate channel number! Received: {receivedString}"));
                    return;
                }
            }
            else
            {
                // Every other length, including an empty string, is a bad request.
                OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, $"Bad request! Received: {receivedString} "));
            }
        }

        public override string Parse(IDevice device, string message)
        {
            int channelNumberParsed;
            // A reply with no 'M' is not a measurement. If it starts with 'T' it becomes the
            // timeout line for channel 0; anything else passes through unchanged.
            var msgIndex = message.IndexOf('M');
            if (msgIndex == -1)
            {
                msgIndex = message.IndexOf('T');
                return msgIndex == 0
                    ? " 0 " + Dmx16Globals.TimeOutTemplateString
                    : message;
            }

            // The channel number is the text before the character that precedes 'M', with spaces
            // trimmed: " 3 MW +1,5" has 'M' at index 3, so Substring(0, 2) gives " 3" and then 3.
            // Math.Max keeps the length at zero when 'M' is the first character. The resulting
            // empty text fails TryParse.
            IChannel channel = null;
            // The items of Device.Channels must be IChannel. Otherwise the cast throws
            // InvalidCastException.
            if (int.TryParse(message.Substring(0, System.Math.Max(msgIndex - 1, 0)).Trim(' '), out channelNumberParsed))
                channel = (from IChannel tmpChannel in device.Channels
                    where tmpChannel.ChannelNumber == channelNumberParsed
                    select tmpChannel).FirstOrDefault();
            // When no channel has the parsed number, or the number did not parse, the reply
            // becomes the channel 0 timeout line.
            if (channel != null)
                return ParseChannel(channel, message);
            return " 0 " + Dmx16Globals.TimeOutTemplateString;
        }

        public override string ParseChannel(IChannel channel, string message)
        {
            // The reply is labelled with the virtual channel number, not the physical one used for
            // the lookup in Parse.
            return ParseMeasurementMessage(channel.VirtualChannelNumber, channel.MeasureUnit, message);
        }

        private string ParseMeasurementMessage(int virtualChannelNumber, Unit measureUnit, string message)
        {
            // CR and LF are trimmed first, so the end-anchored ValidMeasurement pattern can match
            // the value.
            message = message.Trim('\r', '\n');

            if (GlobalChannelTimeout.Match(message).Success)
            {
                // The channel number always fills two columns: 5 gives " 5 ", and 12 gives "12 ".
                return virtualChannelNumber <= 9
                    ? string.Format(" {0:D1} {1}", virtualChannelNumber, Dmx16Globals.TimeOutTemplateString)
                    : string.Format("{0:D2} {1}", virtualChannelNumber, Dmx16Globals.TimeOutTemplateString);
            }

            if (ValidMeasurement.Match(message).Success)
            {
                // Only the value after "MW" is padded. The channel number in the device reply is
                // dropped here and rebuilt below.
                var measurement = MeasurementValue(message);
                var outputString = new StringBuilder(measurement);
                // This count makes the signed value one character longer than
                // MeasurementOutputLength. With a length of 8, "1,5" starts at 6; adding "+"
                // leaves 5 zeros, which gives "+000001,5" (9 characters). A value already at or
                // over the length gets no zeros.
                var outputCharactersToAdd = Dmx16Globals.MeasurementOutputLength - outputString.Length + 1;
                // This looks for a sign anywhere in the value, not only at its start.
                if (!measurement.Contains("-")
                    && !measurement.Contains("+"))
                {
                    outputString.Insert(0, "+");
                    outputCharactersToAdd--;
                }

                // The zeros go in at index 1, right after the sign, so the sign stays first.
                for (var i = 0; i < outputCharactersToAdd; i++)
                {
                    outputString.Insert(1, "0");
                }

                // Both forms give a six-character prefix. Channel 4 gives " 4 MW ", and channel 12
                // gives "12 MW ".
                outputString.Insert(0,
                    virtualChannelNumber > 9
                        ? string.Format("{0:D2} MW ", virtualChannelNumber)
                        : string.Format(" {0:D1} MW ", virtualChannelNumber));

                // Each suffix is seven characters, so lines for every unit have the same width.
                switch (measureUnit)
                {
                    case Unit.Millimeter:
                        outputString.Append(" mm    ");
                        break;

                    case Unit.Inch:
                        outputString.Append(" inch  ");
                        break;

                    case Unit.Hex16Bit:
                        outputString.Append("       ");
                        break;

                    default:
                        outputString.Append("       ");
                        break;
                }

                return outputString.ToString();
            }

            // Error replies keep their text and only get the channel number swapped.
            if (RegexErrorKey.Match(message).Success)
            {
                return ParseError(virtualChannelNumber, message);
            }

            // A reply that matches neither pattern but matches RegexMeasureKey is kept as it is.
            // Any other reply is replaced by the channel 0 timeout line. In both cases ParseError
            // then puts in the virtual channel number.
            var measure = RegexMeasureKey.Match(message);
            return ParseError(virtualChannelNumber,
                !measure.Success
                    ? " 0 " + Dmx16Globals.TimeOutTemplateString
                    : message);
        }

        private string ParseError(int virtualChannelNumber, string message)
        {
            // The first two characters of the message are replaced by the channel number in two
            // columns. For channel 7, " 0 X" becomes " 7 X", and for channel 12 it becomes "12 X".
            return virtualChannelNumber <= 9
                    ? string.Format(" {0:D1}{1}", virtualChannelNumber, message.Substring(2, message.Length - 2))
                    : string.Format("{0:D2}{1}", virtualChannelNumber, message.Substring(2, message.Length - 2));
        }
    }
}
