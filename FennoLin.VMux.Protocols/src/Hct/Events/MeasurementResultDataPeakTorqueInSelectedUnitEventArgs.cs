namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// MeasurementResultDataPeakTorqueInSelectedUnit
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementResultDataPeakTorqueInSelectedUnitEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        public double Value => BitConverter.ToSingle(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementResultDataPeakTorqueInSelectedUnitEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementResultDataPeakTorqueInSelectedUnitEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
