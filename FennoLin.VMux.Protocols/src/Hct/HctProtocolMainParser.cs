/*
 * Abstract base for parsers that consume a byte payload; subclasses implement Parse and can use
 * GetPayloadData to copy a slice of that payload into a new array.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct
{
    public abstract class HctProtocolMainParser
    {
        protected const int FlagPosition = 6;
        protected const int AddressLength = 4;
        protected const int LengthBytes = 2;
        public abstract void Parse(byte[] payload);
        protected static byte[] GetPayloadData(byte[] payload, int dataLength, int payloadDataOffset)
        {
            var data = new byte[dataLength];
            Buffer.BlockCopy(payload, payloadDataOffset, data, 0, dataLength);
            return data;
        }
    }
}
