/*
 * No state of its own; the base class keeps the message type.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxGetAllMeasurementsEventArgs : VmuxMainEventArgs {
        public VmuxGetAllMeasurementsEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
