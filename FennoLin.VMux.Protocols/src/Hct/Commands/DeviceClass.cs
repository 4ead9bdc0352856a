namespace FennoLin.VMux.Protocols.Hct.Commands
{
    using Enums;
    using System;

    /// <summary>
    /// Representing MsgDeviceCls
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Commands.IHctCommands" />
    public class DeviceClass : IHctCommands
    {
        /// <summary>
        /// Data is only stored here. CommandBytes builds its frame from its argument, not from this
        /// field.
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Gets the address.
        /// </summary>
        public byte[] Address => new byte[4];

        /// <summary>
        /// Gets the length of the data.
        /// </summary>
        public byte[] DataLength => new byte[] { 0x02, 0x00 };

        /// <summary>
        /// Gets the flag.
        /// </summary>
        public byte Flag => 0;

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public byte[] Data
        {
            get { return this.data; }
            set { this.data = value; }
        }

        /// <summary>
        /// Commands the bytes.
        /// </summary>
        /// <param name="payloadBytes">The payload bytes.</param>
        public byte[] CommandBytes(byte[] payloadBytes = null)
        {
            // The header is 7 bytes: a 4-byte address, a 2-byte data length, then the flag at
            // index 6.
            var length = 7;

            // A null payload yields only the 7-byte header.
            if (payloadBytes != null)
            {
                length += payloadBytes.Length;
            }

            var bytes = new byte[length];

            Buffer.BlockCopy(this.Address, 0, bytes, 0, Address.Length);
            // The declared length is always 2 (stored as 0x02, 0x00), whatever the payload size.
            Buffer.BlockCopy(DataLength, 0, bytes, Address.Length, DataLength.Length);
            bytes[6] = Flag;

            if (payloadBytes != null)
            {
                // The payload is appended after the header, unchanged and at its full length.
                Buffer.BlockCopy(payloadBytes, 0, bytes, 7, payloadBytes.Length);
            }

            return bytes;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceClass"/> class.
        /// </summary>
        public DeviceClass()
        {
        }
    }
}
