namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// MeasurementResultDataCount
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementResultDataCountEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count => BitConverter.ToInt32(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementResultDataCountEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementResultDataCountEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
