/*
 * Only the constructor is defined here; it forwards the message type to the base.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxEnableAllChannelEventArgs : VmuxMainEventArgs {
        public VmuxEnableAllChannelEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
