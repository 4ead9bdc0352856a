/*
 * Holds nothing but the message type passed through to the base constructor.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxFootSwitchCheckEventArgs : VmuxMainEventArgs {
        public VmuxFootSwitchCheckEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
