using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg measurement configuration; reads the standard measurement unit.
    /// </summary>
    public class DeviceMeasurementConfigurationEventArgs : HctMainDcDgEventArgs
    {
        // StandardMeasureUnit (0x2000) is the first byte of the block.
        public MeasurementUnit MeasurementUnit => IsWholeMessage ? (MeasurementUnit)DataArray[0] : MeasurementUnit.Unknown;

        public DeviceMeasurementConfigurationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 1;
        }
    }
}
