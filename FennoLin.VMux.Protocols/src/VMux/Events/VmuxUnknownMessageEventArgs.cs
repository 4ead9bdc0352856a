using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    /// <summary>
    /// Keeps the caller's text in Message unchanged, beside the message type; no null or length
    /// check applies.
    /// </summary>
    public class VmuxUnknownMessageEventArgs : VmuxMainEventArgs {
        public VmuxUnknownMessageEventArgs(MessageType messageType, string message) : base(messageType) {
            Message = message;
        }

        public readonly string Message;
    }
}
