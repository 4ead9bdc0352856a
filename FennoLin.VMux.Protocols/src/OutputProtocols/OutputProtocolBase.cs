/*
 * Client command text goes through OnVMuxDataReceived to the subclass's ParseReceivedString, which
 * reports what it recognised by raising VmuxMainEvent through OnVmuxMainEvent. Each subclass sets
 * OutputProtocolType and MaxChannels in its constructor. Subclasses use the two shared regexes and
 * MeasurementValue when Parse and ParseChannel rewrite device replies for the client.
 */
using System;
using System.Text.RegularExpressions;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.VMux.Events;

namespace FennoLin.VMux.Protocols.OutputProtocols
{
    public abstract class OutputProtocolBase : IOutputProtocolStrategy
    {
        private OutputProtocolType outputProtocolType;
        protected readonly Regex ValidMeasurement;
        protected readonly Regex GlobalChannelTimeout;
        private uint maxChannels;

        public OutputProtocolType OutputProtocolType
        {
            get => outputProtocolType;
            protected set => outputProtocolType = value;
        }

        public uint MaxChannels
        {
            get => maxChannels;
            protected set => maxChannels = value;
        }

        public virtual string NewLineCharacterOut => "\r\n";

        public event EventHandler<EventArgs> VmuxMainEvent;

        public virtual void OnVMuxDataReceived(string receivedString)
        {
            ParseReceivedString(receivedString);
        }

        protected abstract void ParseReceivedString(string receivedString);

        protected virtual void OnVmuxMainEvent(VmuxMainEventArgs e)
        {
            VmuxMainEvent?.Invoke(this, e);
        }

        public abstract string Parse(IDevice device, string message);

        public abstract string ParseChannel(IChannel channel, string message);

        /// <summary>
        /// The value of a device reply: the text after its "MW" marker, so a full reply such as
        /// " 3 MW +1,5" gives "+1,5". A reply without the marker is the value itself.
        /// </summary>
        protected static string MeasurementValue(string message)
        {
            var markerIndex = message.IndexOf("MW");
            return markerIndex >= 0 ? message.Substring(markerIndex + 2).Trim(' ') : message;
        }

        protected OutputProtocolBase()
        {
            // ValidMeasurement wants an optional sign, one to six digits, a comma or point, and
            // one to six digits at the end of the text. The start is not anchored, so "01MW +12,5"
            // matches as well as "12.5".
            ValidMeasurement = new Regex("[\\+\\-]?\\d{1,6}(\\,|\\.)\\d{1,6}$");
            GlobalChannelTimeout = new Regex(GlobalStrings.ChannelTimeOutString);
        }
    }
}
