/*
 * Keeps the given channel number in a readonly field, so it cannot change after construction; any
 * int is accepted.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxEnableChannelEventArgs : VmuxMainEventArgs {
        public int ChannelNumber => channelNumber;

        public VmuxEnableChannelEventArgs(MessageType messageType, int channelNumber) : base(messageType) {
            this.channelNumber = channelNumber;
        }

        private readonly int channelNumber;
    }
}
