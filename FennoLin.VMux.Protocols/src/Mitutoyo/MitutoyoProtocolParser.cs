/*
 * Decodes a payload of at least seven bytes into one measurement and raises MitutoyoMainEvent with
 * it; null or shorter payloads are logged as a warning and dropped without raising anything.
 */
using FennoLin.Common.Logger;
using System;

namespace FennoLin.VMux.Protocols.Mitutoyo
{
    public class MitutoyoProtocolParser
    {
        public event EventHandler<MitutoyoMainEventArgs> MitutoyoMainEvent;
        public void Parse(byte[] payload)
        {
            if (payload == null || payload.Length < 7)
            {
                MessageLogger<MitutoyoProtocolParser>.LogWarning("payload is null or the length is less than seven bytes long");
                return;
            }

            var sequence = payload[1];
            // Byte 2 packs the unit in its high nibble and the decimal count in its low nibble, so
            // 0x13 gives unit 1 and three decimals.
            var unit = (payload[2] & 0b11110000) >> 4;
            var decimalPoint = payload[2] & 0b00001111;
            var buffer = new byte[4];
            Array.Copy(payload, 3, buffer, 0, buffer.Length);
            // Bytes 3 to 6 are read as a signed 32-bit value in the machine's byte order, which is
            // what BitConverter uses.
            var measurement = BitConverter.ToInt32(buffer, 0);

            var mitutoyoMeasurementArgs = new MitutoyoMeasurementEventArgs(unit, decimalPoint, measurement, sequence);
            OnMitutoyoMainEvent(mitutoyoMeasurementArgs);
        }
        protected virtual void OnMitutoyoMainEvent(MitutoyoMainEventArgs e)
        {
            MitutoyoMainEvent?.Invoke(this, e);
        }
    }
}
