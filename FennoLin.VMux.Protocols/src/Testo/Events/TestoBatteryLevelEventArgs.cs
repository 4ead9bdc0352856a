using System;
using System.Text;
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    /// <summary>
    /// Payload layout: byte 0 is the name length, the name starts at byte 4, and a 4-byte float
    /// follows the name.
    /// </summary>
    public class TestoBatteryLevelEventArgs : TestoMainEventArgs {
        public double Value => this.value;

        public string Description => this.description;

        public int StringLength => this.stringLength;

        public TestoBatteryLevelEventArgs(byte[] dataArray, int payloadLength, MessageType messageType) : base(dataArray, payloadLength, messageType) {
            // The name length is read only when the payload is non-empty; otherwise it is zero.
            this.stringLength = ((base.PayloadLength > 0) ? dataArray[0] : 0);
            // Bounds are checked against the payload length, so bytes beyond the payload are not read.
            this.description = ((this.StringLength > 0 && 4 + this.StringLength <= base.PayloadLength) ? Encoding.ASCII.GetString(dataArray, 4, this.StringLength) : string.Empty);
            // For example, a name length of 5 puts the float at bytes 9-12; the value is NaN when
            // there is no name or the payload is too short.
            this.value = ((this.StringLength > 0 && 8 + this.StringLength <= base.PayloadLength) ? BitConverter.ToSingle(dataArray, 4 + this.StringLength) : double.NaN);
        }

        private readonly double value;

        private readonly string description;

        private readonly int stringLength;
    }
}
