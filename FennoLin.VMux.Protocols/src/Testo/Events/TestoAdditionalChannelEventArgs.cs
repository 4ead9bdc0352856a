/*
 * Decodes an extra-channel reading, which the parser builds for humidity messages: byte 0 gives
 * the name length, the ASCII name starts at byte 4 and a 4-byte float follows it, widened to
 * double.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    public class TestoAdditionalChannelEventArgs : TestoMainEventArgs {
        public double Value => this.value;

        public string Description => this.description;

        public int StringLength => this.stringLength;

        public TestoAdditionalChannelEventArgs(byte[] dataArray, int payloadLength, MessageType messageType) : base(dataArray, payloadLength, messageType) {
            this.stringLength = ((base.PayloadLength > 0) ? dataArray[0] : 0);
            this.description = ((this.StringLength > 0 && 4 + this.StringLength <= base.PayloadLength) ? Encoding.ASCII.GetString(dataArray, 4, this.StringLength) : string.Empty);
            // A 3-character name needs a payload of at least 11 bytes to yield a value.
            this.value = ((this.StringLength > 0 && 8 + this.StringLength <= base.PayloadLength) ? BitConverter.ToSingle(dataArray, 4 + this.StringLength) : double.NaN);
        }

        private readonly double value;

        private readonly string description;

        private readonly int stringLength;
    }
}
