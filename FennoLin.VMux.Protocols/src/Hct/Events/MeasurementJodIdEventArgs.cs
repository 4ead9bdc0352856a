namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// measurement job id
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementJodIdEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public int Id => BitConverter.ToInt16(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementJodIdEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementJodIdEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
