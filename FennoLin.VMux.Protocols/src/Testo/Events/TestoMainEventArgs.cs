/*
 * Base event data for parsed messages: keeps the message type, the payload length and the very
 * array passed in, not a copy, so derived classes decode it in their constructors.
 */
using System;
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    public class TestoMainEventArgs : EventArgs {
        public MessageType MessageType => this.msgType;

        public TestoMainEventArgs(byte[] dataArray, int payloadLength, MessageType messageType) {
            this.DataArray = dataArray;
            this.PayloadLength = payloadLength;
            this.msgType = messageType;
        }

        protected readonly byte[] DataArray;

        protected readonly int PayloadLength;

        private readonly MessageType msgType;
    }
}
