using System;

namespace FennoLin.VMux.Protocols.Garant
{
    /// <summary>
    /// Service identifiers and read requests for the Garant wrench. The tree holds no Garant UUIDs;
    /// these follow the HctBleGlobals layout with 02 in place of 01 in the first group. Requests
    /// are read frames (address, data length, flag 0) of one address block.
    /// </summary>
    public static class GarantGlobals
    {
        public static readonly Guid GarantMainServiceUuid = new Guid("10150200-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantRxCharacteristicUuid = new Guid("10150201-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantTxCharacteristicUuid = new Guid("10150202-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantLiveDataServiceUuid = new Guid("10150220-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantLiveTorqueCharacteristicUuid = new Guid("10150221-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantLivePeakTorqueCharacteristicUuid = new Guid("10150222-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantLiveAngleCharacteristicUuid = new Guid("10150223-34bb-41c7-bc33-78855b62d28e");
        public static readonly Guid GarantLivePealAngleCharacteristicUuid = new Guid("10150224-34bb-41c7-bc33-78855b62d28e");

        public static byte[] GetDeviceMeasurementConfiguration = new byte[] {0x00, 0x0C, 0x00, 0x00, 0x21, 0x00, 0x00};
        public static byte[] GetDeviceState = new byte[] {0x00, 0x08, 0x00, 0x00, 0x05, 0x00, 0x00};
    }
}
