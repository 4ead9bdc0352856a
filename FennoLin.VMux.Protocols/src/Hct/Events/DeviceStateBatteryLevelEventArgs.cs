/*
 * Decodes an eight-byte status payload. Byte 0 is the battery level, bits 0 and 1 of byte 1 are
 * flags, bytes 2–3 are a signed 16-bit calibration state and bytes 4–7 a signed 32-bit counter.
 */
using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DeviceStateBatteryLevelEventArgs : HctMainEventArgs
    {
        public int BatteryLevel => DataArray[0];
        public bool IsCharging => (DataArray[1] & 0x01) == 1;
        /// <summary>
        /// Masks only bit 1, so a byte 1 of 0x03 sets both IsCharging and IsUsbConnected.
        /// </summary>
        public bool IsUsbConnected => (DataArray[1] & 0x02) == 2;
        public FactoryCalibrationState State => (FactoryCalibrationState) BitConverter.ToInt16(DataArray, 2);
        public int LifetimeCounter => BitConverter.ToInt32(DataArray, 4);


        public DeviceStateBatteryLevelEventArgs(byte[] dataArray, HctProtocolAddresses address, MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
