/*
 * Turns EuroMux command strings into typed events, and rewrites device replies for VMux clients.
 * ParseReceivedString tests the exact commands first, then three-character enable and disable
 * forms, then plain channel numbers, then the other exact commands. It raises one event per call,
 * and when nothing matches it raises an unknown-message event that carries the ToString help text.
 * Parse swaps a measurement reply's two-digit physical channel prefix for the virtual one, and
 * ParseChannel builds a padded "NNMW" value line. Both fall back to fixed strings from the globals
 * for timeouts and other replies.
 */
using System;
using System.Globalization;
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
    /// Represents the EuroMux / W-AMBand specific communication protocol helper implementation
    /// </summary>
    public class OutputProtocolEuroMux : OutputProtocolBase
    {
        /// <summary>
        /// RegexMeasureKey decides whether Parse rewrites a reply's channel prefix. RegexTimeOutKey
        /// turns a reply into the invalid-message string.
        /// </summary>
        private readonly Regex RegexMeasureKey;
        private readonly Regex RegexTimeOutKey;

        public OutputProtocolEuroMux()
        {
            OutputProtocolType = OutputProtocolType.EuroMux;
            MaxChannels = EuroMuxGlobals.MaxChannelsAllowed;
            RegexMeasureKey = new Regex(EuroMuxGlobals.RegexMeasureKey);
            RegexTimeOutKey = new Regex(EuroMuxGlobals.RegexTimeOutKey);
        }

        /// <summary>
        /// Euro Mux specific implementation of parsing the received string
        /// </summary>
        /// <param name="receivedString"></param>
        protected override void ParseReceivedString(string receivedString)
        {
            // These whole-string commands are checked before any number parsing, so they can never
            // be read as channel requests.
            if (receivedString.Equals(EuroMuxGlobals.MajorSoftwareInformation))
            {
                OnVmuxMainEvent(new VmuxMajorInformationEventArgs(MessageType.MajorInformation));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.MinorSoftwareInformation))
            {
                OnVmuxMainEvent(new VmuxMinorInformationEventArgs(MessageType.MinorInformation));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.DisableAllChannels))
            {
                OnVmuxMainEvent(new VmuxDisableAllChannelEventArgs(MessageType.DisableAllChannels));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.EnableAllChannels))
            {
                OnVmuxMainEvent(new VmuxEnableAllChannelEventArgs(MessageType.EnableAllChannels));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.GetAllMeasurements))
            {
                OnVmuxMainEvent(new VmuxGetAllMeasurementsEventArgs(MessageType.GetAllMeasurements));
                return;
            }

            // The two characters after the first must be plain digits and must not exceed
            // MaxChannels.
            if (receivedString.Contains(EuroMuxGlobals.EnableChannel) && receivedString.Length == 3)
            {
                // NumberStyles.None rejects a sign and whitespace, so a marker followed by "05"
                // enables channel 5, while "-5" or " 5" after the marker is unknown. Zero also
                // passes the MaxChannels check.
                if (int.TryParse(receivedString.Substring(1, 2), NumberStyles.None, CultureInfo.InvariantCulture, out var result)
                    && result <= MaxChannels)
                {
                    OnVmuxMainEvent(new VmuxEnableChannelEventArgs(MessageType.EnableChannel, result));
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage,
                        $"Can not detect an appropriate channel number! Received: {receivedString}"));
                }

                return;
            }

            if (receivedString.Contains(EuroMuxGlobals.DisableChannel) && receivedString.Length == 3)
            {
                // This works like the enable branch: the two digits after the first character must
                // be unsigned and at most MaxChannels.
                if (int.TryParse(receivedString.Substring(1, 2), NumberStyles.None, CultureInfo.InvariantCulture, out var result)
                    && result <= MaxChannels)
                {
                    OnVmuxMainEvent(new VmuxDisableChannelEventArgs(MessageType.DisableChannel, result));
                }
                else
                {
                    OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage,
                        $"Can not detect an appropriate channel number! Received: {receivedString}"));
                }

                return;
            }

            // An unsigned digit string not exceeding MaxChannels becomes a single-channel
            // measurement request. The load, reset and foot-switch commands below are only reached
            // when they do not parse as such a number.
            if (int.TryParse(receivedString, NumberStyles.None, CultureInfo.InvariantCulture, out var measureChannel)
                && measureChannel <= MaxChannels)
            {
                // For example, "07" asks for channel 7. "00" only gets here if it did not already
                // equal GetAllMeasurements above.
                OnVmuxMainEvent(new VmuxGetMeasurementEventArgs(MessageType.GetMeasurement, measureChannel));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.DisableLoad))
            {
                OnVmuxMainEvent(new VmuxDisableLoadEventArgs(MessageType.DisableLoadButton));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.EnableLoad))
            {
                OnVmuxMainEvent(new VmuxEnableLoadEventArgs(MessageType.EnableLoadButton));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.ResetSoftware))
            {
                OnVmuxMainEvent(new VmuxResetEventArgs(MessageType.Reset));
                return;
            }

            if (receivedString.Equals(EuroMuxGlobals.FootSwitchCheck))
            {
                OnVmuxMainEvent(new VmuxFootSwitchCheckEventArgs(MessageType.FootSwitchCheck));
                return;
            }

            // The unknown-message text ends with the command list from ToString, so the client
            // sees the accepted commands.
            OnVmuxMainEvent(new VmuxUnknownMessageEventArgs(MessageType.UnknownMessage, $" Bad request! Received: {receivedString} {ToString()}"));
        }

        /// <summary>
        /// This method parse the response of the device to match the format of the VMux protocol implementation.
        /// </summary>
        /// <param name="device"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override string Parse(IDevice device, string message)
        {
            // Check if it is a valid measurement, if yes replace the channel number
            // by the virtual channel number.
            // Then return the new message.
            if (RegexMeasureKey.Match(message).Success)
            {
                // The builder is edited, but every comparison uses the original message. A reply
                // "03MW +1,5" on physical channel 3 with virtual number 11 becomes "11MW +1,5". If
                // several channels match, each one replaces the prefix again, and the last one
                // stays.
                var measurementStringBuilder = new StringBuilder(message);
                foreach (var channel in device.Channels
                    .Cast<IChannel>().Where(channel => message.Substring(0, 2).Equals(channel.ChannelNumber.ToString("D2"))))
                {
                    measurementStringBuilder.Remove(0, 2);
                    measurementStringBuilder.Insert(0, channel.VirtualChannelNumber.ToString("D2"));
                }
                return measurementStringBuilder.ToString();
            }

            // Returns timeout message.
            if (RegexTimeOutKey.Match(message).Success)
            {
                // Timeout replies become the shared invalid-message string, and any other reply is
                // returned unchanged.
                return GlobalStrings.InvalidMessageString;
            }

            return message;
        }

        /// <summary>
        /// This method parse the response of the device to match the format of the VMux protocol implementation.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override string ParseChannel(IChannel channel, string message)
        {
            // Trailing CR and LF are trimmed so the end-anchored ValidMeasurement pattern can
            // match.
            message = message.Trim('\r', '\n');

            if (GlobalChannelTimeout.Match(message).Success)
            {
                // The timeout answer is a fixed string with no channel number in it.
                return EuroMuxGlobals.EuroMuxTimeOutString;
            }

            if (ValidMeasurement.Match(message).Success)
            {
                var outputString = new StringBuilder(message);
                // The whole trimmed message is padded here. The padding makes it one character
                // longer than MeasurementLength once a sign is present. With a length of 8, "1,5"
                // becomes "+000001,5".
                var outputCharactersToAdd = EuroMuxGlobals.MeasurementLength - outputString.Length + 1;
                if (!message.Contains("-")
                    && !message.Contains("+"))
                {
                    outputString.Insert(0, "+");
                    outputCharactersToAdd--;
                }

                for (var i = 0; i < outputCharactersToAdd; i++)
                {
                    // Zeros go in right after the sign, so the sign stays first.
                    outputString.Insert(1, "0");
                }

                // The prefix is always two digits and "MW " with no space before it. Virtual
                // channel 3 and "+000001,5" give "03MW +000001,5".
                outputString.Insert(0, channel.VirtualChannelNumber.ToString("D2") + "MW ");
                return outputString.ToString();
            }

            // A reply that is neither a timeout nor a valid measurement becomes the no-valid-data
            // string.
            return GlobalStrings.NoValidData;
        }

        /// <summary>
        /// This help text is appended to the unknown-message event in ParseReceivedString and lists
        /// the accepted commands and a sample reply.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine();
            stringBuilder.AppendLine("************************ EUROMUX ************************");
            stringBuilder.AppendLine("I[CR]  = Major Version");
            stringBuilder.AppendLine("i[CR]  = Minor Version");
            stringBuilder.AppendLine("^C[CR] = Reset");
            stringBuilder.AppendLine("F[CR]  = Foot switch check");
            stringBuilder.AppendLine("L[CR]  = Enable  Load Button");
            stringBuilder.AppendLine("O[CR]  = Disable Load Button");
            stringBuilder.AppendLine("D00[CR]= Disable all channels");
            stringBuilder.AppendLine("E00[CR]= Enable  all channels");
            stringBuilder.AppendLine("D##[CR]= Disable specific channel");
            stringBuilder.AppendLine("E##[CR]= Enable  specific channel");
            stringBuilder.AppendLine("00[CR] = Trigger measurement for all enabled channels");
            stringBuilder.AppendLine("##[CR] = Trigger measurement for specific enabled channel");
            stringBuilder.AppendLine("Response example: 01MW +1234,567[CR][LF]");
            stringBuilder.AppendLine("************************ EUROMUX ************************");
            return stringBuilder.ToString();
        }
    }
}
