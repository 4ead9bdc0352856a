/*
 * An empty subclass: the base message type is the only data it carries.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxDisableLoadEventArgs : VmuxMainEventArgs {
        public VmuxDisableLoadEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
