/*
 * Adds nothing to the base event data; handlers recognise a first-connection response by this type
 * or its MessageType.
 */
using FennoLin.VMux.Protocols.Testo.Enums;

namespace FennoLin.VMux.Protocols.Testo.Events {
    public class TestoMainFirstConnectionResponseEventArgs : TestoMainEventArgs {
        public TestoMainFirstConnectionResponseEventArgs(byte[] dataArray, int payloadLength, MessageType messageType)
            : base(dataArray, payloadLength, messageType) {
        }
    }
}
