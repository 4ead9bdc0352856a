using System;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.HctDcDg.Globals
{
    /// <summary>
    /// Live data identifiers and read requests for the calipers, dial gauges and micrometers. The
    /// tree holds no UUIDs of their own, so the HCT live data service and its first characteristic
    /// are used. Requests are read frames (address, data length, flag 0) of one address block.
    /// </summary>
    public static class HctBlePriralorDcDgGlobals
    {
        public static readonly Guid HctLiveDataServiceUuid = HctBleGlobals.HctLiveDataServiceUuid;
        public static readonly Guid HctLiveDataCharacteristicUuid = HctBleGlobals.HctLiveTorqueCharacteristicUuid;

        public static byte[] GetDeviceInformation = new byte[] {0x00, 0x00, 0x00, 0x00, 0x06, 0x00, 0x00};
        public static byte[] GetDeviceVersion = new byte[] {0x00, 0x01, 0x00, 0x00, 0x09, 0x00, 0x00};
        public static byte[] GetDeviceStatus = new byte[] {0x00, 0x02, 0x00, 0x00, 0x09, 0x00, 0x00};
        public static byte[] GetDeviceMeasurementCaseConfiguration = new byte[] {0x00, 0x22, 0x00, 0x00, 0x15, 0x00, 0x00};
        public static byte[] GetMeasurementRequest = new byte[] {0x00, 0x24, 0x00, 0x00, 0x0C, 0x00, 0x00};
    }
}
