/*
 * Declares only a constructor, so the message type is its whole content.
 */
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxGetMeasurementOfFirstTwoChannelsEventArgs : VmuxMainEventArgs {
        public VmuxGetMeasurementOfFirstTwoChannelsEventArgs(MessageType messageType) : base(messageType) {
        }
    }
}
