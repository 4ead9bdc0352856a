/*
 * Has no own fields; handlers see only its type and MessageType.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxDisableAllChannelEventArgs : VmuxMainEventArgs {
        public VmuxDisableAllChannelEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
