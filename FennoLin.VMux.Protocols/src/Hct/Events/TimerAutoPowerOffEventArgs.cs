namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// TimerAutoPowerOff
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class TimerAutoPowerOffEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the timer power off.
        /// </summary>
        public int TimerPowerOff => BitConverter.ToUInt16(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="TimerAutoPowerOffEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public TimerAutoPowerOffEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
