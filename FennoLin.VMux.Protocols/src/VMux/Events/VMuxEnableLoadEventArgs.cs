/*
 * Adds no data beyond the message type held by the base class.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxEnableLoadEventArgs : VmuxMainEventArgs {
        public VmuxEnableLoadEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
