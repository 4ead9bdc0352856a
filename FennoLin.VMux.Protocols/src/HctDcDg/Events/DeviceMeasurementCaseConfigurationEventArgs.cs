using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg measurement case configuration; reads the measurement unit.
    /// </summary>
    public class DeviceMeasurementCaseConfigurationEventArgs : HctMainDcDgEventArgs
    {
        // MeasurementUnit (0x2207) is byte 7 of the block that starts at 0x2200.
        public MeasurementUnit MeasurementUnit => IsWholeMessage ? (MeasurementUnit)DataArray[7] : MeasurementUnit.Unknown;

        public DeviceMeasurementCaseConfigurationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 8;
        }
    }
}
