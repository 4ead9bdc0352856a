/*
 * Base event data: MessageType is public to read but settable only here and in subclasses.
 */
using FennoLin.VMux.Protocols.VMux.Enums;
using System;

namespace FennoLin.VMux.Protocols.VMux.Events {
    public class VmuxMainEventArgs : EventArgs {
        public MessageType MessageType { get; protected set; }

        public VmuxMainEventArgs(MessageType messageType) {
            MessageType = messageType;
        }
    }
}
