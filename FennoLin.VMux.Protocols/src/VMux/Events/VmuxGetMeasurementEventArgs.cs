/*
 * Pairs the message type with a channel number that is stored unvalidated and exposed read-only
 * through ChannelNumber.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxGetMeasurementEventArgs : VmuxMainEventArgs {
        public int ChannelNumber => channelNumber;

        public VmuxGetMeasurementEventArgs(MessageType messageType, int channelNumber) : base(messageType) {
            this.channelNumber = channelNumber;
        }

        private readonly int channelNumber;
    }
}
