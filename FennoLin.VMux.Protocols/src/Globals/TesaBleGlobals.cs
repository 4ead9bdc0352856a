/*
 * Holds the TESA BLE company identifier, a measurement pattern with optional sign, and the
 * service, RX and TX UUIDs, each both as a 16-byte array and as a Guid.
 */
using System;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class TesaBleGlobals
    {
        //Regular expression to extract measurement float value back
        public static string RegexMeasureKey = @"[\+-]?\d{1,6}[\,\.]\d{1,6}$";

        //MuTIP / CustomerId : https://www.bluetooth.com/specifications/assigned-numbers/
        public const ushort CompanyId = 0x053D;

        //TX Characteristic UUID: 6e400003-b5a3-f393-e0a9-e50e24dcca9e
        public static byte[] TesaTxCharacteristicUuidBytes = { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x03, 0x00, 0x40, 0x6E };

        //RX characteristic UUID: 6e400002-b5a3-f393-e0a9-e50e24dcca9e
        public static byte[] TesaRxCharacteristicUuidBytes = { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x02, 0x00, 0x40, 0x6E };

        //Main Measurement service UUID: 6e400001-b5a3-f393-e0a9-e50e24dcca9e
        public static byte[] TesaMainServiceUuidBytes = { 0x9E, 0xCA, 0xDC, 0x24, 0x0E, 0xE5, 0xA9, 0xE0, 0x93, 0xF3, 0xA3, 0xB5, 0x01, 0x00, 0x40, 0x6E };

        /// <summary>
        /// Guid form of the main service UUID; it differs from the RX and TX Guids below only in
        /// the digits ending the first group, 01, 02 and 03.
        /// </summary>
        public static readonly Guid TesaMainServiceUuid = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e");

        public static readonly Guid TesaRxCharacteristicUuid = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e");

        public static readonly Guid TesaTxCharacteristicUuid = new Guid("6e400003-b5a3-f393-e0a9-e50e24dcca9e");
    }
}
