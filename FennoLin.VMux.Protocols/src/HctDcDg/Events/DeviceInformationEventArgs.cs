using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class DeviceInformationEventArgs : HctMainDcDgEventArgs
    {
        public DeviceClassType DeviceClassId => IsWholeMessage ? (DeviceClassType)BitConverter.ToInt16(DataArray, 0) : DeviceClassType.NotDefined;

        public DeviceSubType DeviceSubTypeId => IsWholeMessage ? (DeviceSubType)DataArray[2] : DeviceSubType.NotDefined;

        public int ProtocolType => IsWholeMessage ? DataArray[3] : -1;

        public string ProtocolVersion => IsWholeMessage ? BitConverter.ToInt16(DataArray, 4).ToString() : "##";

        public DeviceInformationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            // Class (2 bytes), sub type, protocol type and a 2-byte protocol version.
            IsWholeMessage = dataArray.Length >= 6;
        }
    }
}
