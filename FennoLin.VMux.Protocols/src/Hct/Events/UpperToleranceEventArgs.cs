namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// UpperTolerance
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class UpperToleranceEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        public int Value => BitConverter.ToInt32(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="UpperToleranceEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public UpperToleranceEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        {
        }
    }
}
