namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// MeasurementUnit
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementUnitEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the unit.
        /// </summary>
        public Enums.MeasurementUnit Unit => (Enums.MeasurementUnit)DataArray[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementUnitEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementUnitEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
