/*
 * Reads the first two payload bytes as a signed 16-bit value in host byte order and casts it to
 * DeviceSubType, so unmatched numbers stay undefined enum values.
 */
using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DeviceSubTypeEventArgs : HctMainEventArgs
    {
        public DeviceSubType DeviceSubType => (DeviceSubType) BitConverter.ToInt16(DataArray, 0);

        public DeviceSubTypeEventArgs(byte[] dataArray, HctProtocolAddresses address, MessageFlag flag) : base(
            dataArray, address, flag)
        {
        }
    }
}
