namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// Measurements since recalibration
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementsSinceRecalibrationEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count => BitConverter.ToUInt16(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementsSinceRecalibrationEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementsSinceRecalibrationEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
