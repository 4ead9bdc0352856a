using System.Text;
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    /// <summary>
    /// Uses the same name layout as the measurement events but carries no value.
    /// </summary>
    public class TestoButtonClickEventArgs : TestoMainEventArgs {
        public string Description => this.description;

        public int StringLength => this.stringLength;

        public TestoButtonClickEventArgs(byte[] dataArray, int payloadLength, MessageType messageType)
            : base(dataArray, payloadLength, messageType) {
            this.stringLength = ((base.PayloadLength > 0) ? dataArray[0] : 0);
            // The text is empty when the length is zero or the name would run past the payload.
            this.description = ((this.StringLength > 0 && 4 + this.StringLength <= base.PayloadLength) ? Encoding.ASCII.GetString(dataArray, 4, this.StringLength) : string.Empty);
        }

        private readonly string description;

        private readonly int stringLength;
    }
}
