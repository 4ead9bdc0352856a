namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// MeasurementResultDataFactoryCalibrationState
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementResultDataFactoryCalibrationStateEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        public bool IsValid => (DataArray[0] & 0x01) == 0x01;

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementResultDataFactoryCalibrationStateEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementResultDataFactoryCalibrationStateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
