/*
 * Reads the first two payload bytes as a signed 16-bit value in host byte order and casts it to
 * DeviceClassType, so unmatched numbers stay undefined enum values.
 */
using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DeviceClassEventArgs : HctMainEventArgs
    {
        public DeviceClassType DeviceClassType => (DeviceClassType) BitConverter.ToInt16(DataArray, 0);

        public DeviceClassEventArgs(byte[] dataArray, HctProtocolAddresses address, MessageFlag flag) : base(dataArray,
            address, flag)
        {
        }
    }
}
