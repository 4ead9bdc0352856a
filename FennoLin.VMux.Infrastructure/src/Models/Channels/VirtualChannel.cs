/*
 * Pairs a device channel with a device name and enable and disable telegram strings. It offers a
 * command that switches the wrapped channel on or off, and it orders instances by the channel's
 * VirtualChannelNumber so that lists of them can be sorted.
 */
namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    using FennoLin.Common.HelperClasses;
    using FennoLin.VMux.Core.Interfaces;
    using System;
    using System.Windows.Input;

    #region Virtual Channel

    public class VirtualChannel : IComparable
    {
        private string f_DeviceName;

        private IChannel f_DeviceChannel;

        private string f_EnableTelegram;

        private string f_DisableTelegram;

        public string DeviceName
        {
            get { return f_DeviceName; }
            set { f_DeviceName = value; }
        }

        public IChannel DeviceChannel
        {
            get { return f_DeviceChannel; }
            set { f_DeviceChannel = value; }
        }

        public string EnableTelegram
        {
            get { return f_EnableTelegram; }
            set { f_EnableTelegram = value; }
        }

        public string DisableTelegram
        {
            get { return f_DisableTelegram; }
            set { f_DisableTelegram = value; }
        }

        public VirtualChannel() 
        {
            // With no DeviceChannel set, the command does nothing. Otherwise it flips the channel
            // through its own Enable or Disable, so the active state lives in the IChannel, not
            // here.
            EnableDisableChannel = new ActionCommand(b => 
            { 
                if( DeviceChannel == null )
                    return;

                if (DeviceChannel.IsActive) 
                    DeviceChannel.Disable(); 
                else 
                    DeviceChannel.Enable(); 
            }, b => 
            { 
                return true; 
            });
        }

        public ICommand EnableDisableChannel { get; private set; }


        #region IComopareable

        /// <summary>
        /// Throws NullReferenceException when obj is null or not a VirtualChannel, and needs both
        /// DeviceChannels set. The sign of the difference gives the order: virtual numbers 3 and 7
        /// give -4, so this instance sorts first.
        /// </summary>
        public int CompareTo(Object obj)
        {
            VirtualChannel w = obj as VirtualChannel;

            if (w == null)
                throw new NullReferenceException();

            return this.DeviceChannel.VirtualChannelNumber - w.DeviceChannel.VirtualChannelNumber;
        }

        #endregion
    }

    #endregion
}
