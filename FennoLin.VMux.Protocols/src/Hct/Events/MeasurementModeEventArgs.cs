namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Measurement Mode
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementModeEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the mode.
        /// </summary>
        public Enums.MeasureMode Mode => (Enums.MeasureMode)DataArray[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementModeEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementModeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
