/*
 * Rebuilds framed messages from incoming byte chunks and raises one event per message. A frame has
 * an 8-byte header, with the address in byte 0, the payload length in byte 2 and the message type
 * in bytes 6 and 7, followed by the payload. A frame may arrive in one call or across two
 * consecutive calls; fields carry the partial frame between them, so chunks of one stream must be
 * fed in order, one at a time. Value decoding is left to the event-args classes.
 */
using System;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Testo.Enums;
using FennoLin.VMux.Protocols.Testo.Events;
using FennoLin.Common.Logger;

namespace FennoLin.VMux.Protocols.Testo {
    public class TestoProtocolParser {
        public event EventHandler<TestoMainEventArgs> TestoMainEvent;

        public void Parse(byte[] payload) {
            if (payload == null) {
                throw new ArgumentNullException("payload");
            }

            // A continuation chunk is appended where the first part stopped and the frame is then
            // dispatched even if still short, so a message spans at most two calls.
            if (this.isWaitingForMoreData) {
                this.isWaitingForMoreData = false;
                // With payload length 30 and a 20-byte first chunk, 12 bytes are stored and
                // dataOffset is 12; a 20-byte second chunk then gets min(20, 40 - 12) = 20 bytes
                // copied to positions 12 to 31.
                int count = Math.Min(payload.Length, this.dataBuffer.Length - this.dataOffset);
                if (count > 0) {
                    Buffer.BlockCopy(payload, 0, this.dataBuffer, this.dataOffset, count);
                }
            } else {
                // With no partial frame pending, a chunk shorter than the header is dropped and
                // nothing of it is kept.
                if (payload.Length < 8) {
                    MessageLogger<TestoProtocolParser>.LogVerbose("Parse", "payload length is less than 8 bytes, waiting for more data");
                    return;
                }

                this.dataOffset = 0;
                this.address = (TestoProtocolAddresses)payload[0];
                this.payloadLength = payload[2];
                this.msgType = (MessageType)BitConverter.ToUInt16(payload, 6);
                // The buffer only grows, to exactly the announced length, and is never cleared, so
                // bytes past payloadLength may belong to an earlier frame.
                if (this.payloadLength > this.dataBuffer.Length) {
                    this.dataBuffer = new byte[this.payloadLength];
                }
                // A zero length copies nothing and dispatches at once; the decoding classes then
                // find no name and report empty text and NaN.
                if (this.payloadLength > 0) {
                    if (this.payloadLength + 8 > payload.Length) {
                        MessageLogger<TestoProtocolParser>.LogVerbose("Parse", $"payload length is less than {this.payloadLength} bytes, waiting for more data");
                        this.isWaitingForMoreData = true;
                        Buffer.BlockCopy(payload, 8, this.dataBuffer, 0, payload.Length - 8);
                    } else {
                        Buffer.BlockCopy(payload, 8, this.dataBuffer, 0, this.payloadLength);
                    }
                }
            }

            if (this.isWaitingForMoreData) {
                // Records how many payload bytes the first chunk supplied, so the next call
                // appends after them.
                this.dataOffset = payload.Length - 8;
                return;
            }

            switch (this.address) {
                case TestoProtocolAddresses.ResponseMessage:
                    if (this.msgType == MessageType.MainFirstConnectionResponse) {
                        // The args hold the parser's live buffer, which a later Parse call
                        // overwrites; the decoded properties are fixed at construction and stay
                        // valid.
                        var testoMainFirstConnectionResponseEventArgs = new TestoMainFirstConnectionResponseEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                        // The null-conditional call reads the handler once, so an unsubscribe
                        // between the check and the call cannot cause a null call.
                        this.TestoMainEvent?.Invoke(this, testoMainFirstConnectionResponseEventArgs);
                        return;
                    }
                    // The hex dump is given the whole buffer, not only the first payloadLength
                    // bytes.
                    MessageLogger<TestoProtocolParser>.LogWarning("Parse", $"{"ResponseMessage"} => Unknown message type {this.msgType}. Payload: {this.dataBuffer.ByteArrayToHexString()}");
                    return;
                case TestoProtocolAddresses.PayloadMessage:
                    switch (this.msgType) {
                        case MessageType.AirTemperature:
                            var testoAirTemperatureEventArgs = new TestoTemperatureEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoAirTemperatureEventArgs);
                            return;
                        case MessageType.SurfaceTemperature:
                            var testoSurfaceTemperatureEventArgs = new TestoTemperatureEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoSurfaceTemperatureEventArgs);
                            return;
                        case MessageType.Temperature:
                            var testoTemperatureEventArgs = new TestoTemperatureEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoTemperatureEventArgs);
                            return;
                        case MessageType.ButtonClick:
                            var testoButtonClickEventArgs = new TestoButtonClickEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoButtonClickEventArgs);
                            return;
                        case MessageType.Humidity:
                            var testoAdditionalChannelEventArgs = new TestoAdditionalChannelEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoAdditionalChannelEventArgs);
                            return;
                        case MessageType.BatteryLevel:
                            var testoBatteryLevelEventArgs = new TestoBatteryLevelEventArgs(this.dataBuffer, this.payloadLength, this.msgType);
                            this.TestoMainEvent?.Invoke(this, testoBatteryLevelEventArgs);
                            return;
                        default:
                            MessageLogger<TestoProtocolParser>.LogWarning("Parse", $"{"PayloadMessage"} => Unknown message type {this.msgType}. Payload: {this.dataBuffer.ByteArrayToHexString()}");
                            return;
                    }
            }

            // Both handled addresses return on every path, so only other address values reach this
            // warning.
            MessageLogger<TestoProtocolParser>.LogWarning("Parse", $"Unknown message id: {this.address} messageType: {this.msgType}. Payload: {this.dataBuffer.ByteArrayToHexString()}");
        }

        public TestoProtocolParser() {
            // Starting size of the payload buffer; a longer frame replaces it with a larger array.
            this.dataBuffer = new byte[40];
        }

        private bool isWaitingForMoreData;

        private int dataOffset;

        private int payloadLength;

        private byte[] dataBuffer;

        private TestoProtocolAddresses address;

        private MessageType msgType;
    }
}
