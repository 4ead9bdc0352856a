/*
 * Message is always set to GlobalStrings.MajorVersion at construction; the message type argument
 * does not affect it.
 */
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxMajorInformationEventArgs : VmuxMainEventArgs {
        public VmuxMajorInformationEventArgs(MessageType messageType) : base(messageType) {
            Message = GlobalStrings.MajorVersion;
        }

        public readonly string Message;
    }
}
