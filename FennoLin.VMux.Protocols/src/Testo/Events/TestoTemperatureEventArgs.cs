/*
 * Decodes a named temperature reading; the parser builds it for air, surface and plain temperature
 * messages alike, so only MessageType tells them apart.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    public class TestoTemperatureEventArgs : TestoMainEventArgs {
        public double Value => this.value;

        public string Description => this.description;

        public int StringLength => this.stringLength;

        public TestoTemperatureEventArgs(byte[] dataArray, int payloadLength, MessageType messageType)
            : base(dataArray, payloadLength, messageType) {
            this.stringLength = ((base.PayloadLength > 0) ? dataArray[0] : 0);
            this.description = ((this.StringLength > 0 && 4 + this.StringLength <= base.PayloadLength) ? Encoding.ASCII.GetString(dataArray, 4, this.StringLength) : string.Empty);
            // The float starts right after the name; with a 4-character name it spans bytes 8 to
            // 11, so any payload under 12 bytes gives NaN.
            this.value = ((this.StringLength > 0 && 8 + this.StringLength <= base.PayloadLength) ? BitConverter.ToSingle(dataArray, 4 + this.StringLength) : double.NaN);
        }

        private readonly double value;

        private readonly string description;

        private readonly int stringLength;
    }
}
