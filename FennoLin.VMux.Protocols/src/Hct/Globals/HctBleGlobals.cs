/*
 * Holds shared constants for the Hct BLE link: service and characteristic identifiers, sentinel
 * values, a company identifier and fixed request byte sequences. Each identifier appears twice,
 * once as a 16-byte array field and once as a Guid field with a matching name.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Globals
{
    public static class HctBleGlobals
    {
        /// <summary>
        /// No field here is built from another, so editing one field of a byte-array and Guid pair
        /// leaves its partner unchanged; keep both in step by hand.
        /// </summary>
        public static byte[] MainCommunicationService = new byte[]
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x00, 0x01, 0x15, 0x10};

        /// <summary>
        /// Guid fields are readonly, but the byte-array fields around them are plain static fields,
        /// so their references can be reassigned at runtime.
        /// </summary>
        public static readonly Guid HctMainServiceUuid = new Guid("10150100-34bb-41c7-bc33-78855b62d28e");
        public static byte[] HctRxCharacteristic = new byte[] {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x01, 0x01, 0x15, 0x10};
        public static readonly Guid HctRxCharacteristicUuid = new Guid("10150101-34bb-41c7-bc33-78855b62d28e");
        public static byte[] HctTxCharacteristic = new byte[] {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x02, 0x01, 0x15, 0x10};
        public static readonly Guid HctTxCharacteristicUuid = new Guid("10150102-34bb-41c7-bc33-78855b62d28e");

        /// <summary>
        /// The live data group follows: one service and four characteristics, each again defined as
        /// an array and Guid pair.
        /// </summary>
        public static byte[] HctLiveDataService = new byte[]
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x20, 0x01, 0x15, 0x10};

        public static readonly Guid HctLiveDataServiceUuid = new Guid("10150120-34bb-41c7-bc33-78855b62d28e");

        public static byte[] HctLiveTorqueCharacteristic = new byte[]
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x21, 0x01, 0x15, 0x10};

        public static readonly Guid HctLiveTorqueCharacteristicUuid = new Guid("10150121-34bb-41c7-bc33-78855b62d28e");

        public static byte[] HctLiveTorquePeakCharacteristic = new byte[]
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x22, 0x01, 0x15, 0x10};

        public static readonly Guid HctLiveTorquePeakCharacteristicUuid =
            new Guid("10150122-34bb-41c7-bc33-78855b62d28e");

        public static byte[] HctLiveAngleCharacteristic =
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x23, 0x01, 0x15, 0x10};

        public static readonly Guid HctLiveAngleCharacteristicUuid = new Guid("10150123-34bb-41c7-bc33-78855b62d28e");

        public static byte[] HctLiveAnglePeakCharacteristic = new byte[]
            {0x8E, 0xD2, 0x62, 0x5B, 0x85, 0x78, 0x33, 0xBC, 0xC7, 0x41, 0xBB, 0x34, 0x24, 0x01, 0x15, 0x10};

        public static readonly Guid HctLiveAnglePeakCharacteristicUuid =
            new Guid("10150124-34bb-41c7-bc33-78855b62d28e");

        /// <summary>
        /// Sentinel values for reads that yield no data; the Hct and Garant event args such as
        /// DeviceMeasurementControlEventArgs return them.
        /// </summary>
        public const double DefaultDoubleValue = -999.999;
        public const int DefaultIntValue = -999;
        /// <summary>
        /// Stored as a ushort, so any replacement must fit the 0–65535 range.
        /// </summary>
        public const ushort CompanyId = 2211;

        /// <summary>
        /// These three request sequences are seven bytes long. Nothing in this class builds or
        /// edits them, so callers receive the literal bytes shown.
        /// </summary>
        public static byte[] ActualTorqueRequestByte = new byte[] {0x08, 0x24, 0x00, 0x00, 0x04, 0x00, 0x00};
        public static byte[] GetDeviceTypeByte = new byte[] {0x00, 0x00, 0x00, 0x00, 0x04, 0x00, 0x00};
        public static byte[] ValueSetPointByte = new byte[] {0x0B, 0x22, 0x00, 0x00, 0x04, 0x00, 0x00};

        /// <summary>
        /// These two requests are eight bytes long, one byte longer than the sequences above.
        /// </summary>
        public static byte[] GetMeasurementRequest = new byte[] {0x00, 0x0E, 0x00, 0x00, 0x04, 0x00, 0x00, 0x00};
        public static byte[] GetDeviceMeasurementCaseConfiguration = new byte[] {0x00, 0x22, 0x00, 0x00, 0x28, 0x00, 0x00, 0x00};
    }
}
