using FennoLin.VMux.Core.Enums;
using System;
using System.ComponentModel;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    ///  Interface for the Channel
    /// </summary>
    public interface IChannel : INotifyPropertyChanged, IConnect, IDisposable
    {
        /// <summary>
        /// The measure unit of the channel.
        /// </summary>
        Unit MeasureUnit { get; set; }
        /// <summary>
        /// The channel number.
        /// </summary>
        int ChannelNumber { get; set; }
        /// <summary>
        /// The virtual channel number
        /// </summary>
        int VirtualChannelNumber { get; set; }
        /// <summary>
        /// Physical address of the channel.
        /// </summary>
        ulong Address { get; set; }
        /// <summary>
        /// Indicates whether the channel is alive.
        /// </summary>
        bool IsAlive { get; set; }
        /// <summary>
        /// Indicates whether the channel is active.
        /// </summary>
        bool IsActive { get; }
        /// <summary>
        /// The serial number of the channel.
        /// </summary>
        string SerialNumber { get; set; }
        /// <summary>
        /// The ID number of the channel.
        /// </summary>
        string IdNumber { get; set; }
        /// <summary>
        /// The current measurement of the channel.
        /// </summary>
        string Measurement { get; set; }
        /// <summary>
        /// Event handler for when data is received. Will be trigger by the corresponding parser!
        /// </summary>
        event EventHandler<string> DataReceivedEvent;
        /// <summary>
        /// Event handler for when IsActive changes of the channel changed from true to false or vice versa. Will be trigger by the corresponding parser!
        /// </summary>
        event EventHandler<bool> IsActiveChangedEvent;
        /// <summary>
        /// Event handler for when IsAlive changes of the device changed from true to false or vice versa. Will be trigger by the corresponding parser!
        /// </summary>
        event EventHandler<bool> IsAliveChangedEvent;
        /// <summary>
        /// Returns a string that represents the channel.
        /// </summary>
        /// <returns>A string containing the SerialNumber and the ChannelNumber</returns>
        string ToString();
        /// <summary>
        /// Initializes the channel.
        /// </summary>
        void InitializeChannel();
        /// <summary>
        /// Retrieves the current measurement of the channel.
        /// </summary>
        /// <param name="baseID">The base ID used for communication. If not specified will be overwritten by the channel itself or base address.</param>
        void GetMeasurement(string? baseID = null);
        /// <summary>
        ///  Enables the channel for measurement.
        /// </summary>
        void Enable();
        /// <summary>
        ///  Disables the channel from measurement.
        /// </summary>
        void Disable();
    }
}
