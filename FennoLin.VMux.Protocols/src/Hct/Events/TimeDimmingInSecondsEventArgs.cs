namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// TimeDimmingInSeconds
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class TimeDimmingInSecondsEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the timer dimming.
        /// </summary>
        public int TimerDimming => BitConverter.ToUInt16(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDimmingInSecondsEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public TimeDimmingInSecondsEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
