/*
 * Holds only the message type, kept by the base class.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxResetEventArgs : VmuxMainEventArgs {
        public VmuxResetEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
