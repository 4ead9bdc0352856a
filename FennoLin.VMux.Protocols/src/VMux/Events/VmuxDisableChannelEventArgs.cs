/*
 * Stores the channel number exactly as passed, with no range check, next to the base message type.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxDisableChannelEventArgs : VmuxMainEventArgs {
        public int ChannelNumber => channelNumber;

        public VmuxDisableChannelEventArgs(MessageType messageType, int channelNumber) : base(messageType) {
            this.channelNumber = channelNumber;
        }

        private readonly int channelNumber;
    }
}
