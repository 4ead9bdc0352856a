using FennoLin.VMux.Core.Enums;
using System;
using System.Collections.ObjectModel;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Represents a device interface.
    /// </summary>
    public interface IDevice : IConnect, IDisposable
    {
        /// <summary>
        /// The description of the device.
        /// </summary>
        string? Description { get; set; }
        /// <summary>
        /// The new line item of the device.
        /// </summary>
        string? NewLineItem { get; set; }
        /// <summary>
        /// The new line item out of the device.
        /// </summary>
        string? NewLineItemOut { get; set; }
        /// <summary>
        /// Indicates whether load is enabled.
        /// </summary>
        bool IsLoadEnabled { get; set; }
        /// <summary>
        /// Indicates whether VMux is connected.
        /// </summary>
        bool IsVMuxConnected { get; }
        /// <summary>
        /// The main device type.
        /// </summary>
        MainDeviceTypes MainDeviceType { get; }
        /// <summary>
        /// The channels of the device.
        /// </summary>
        ObservableCollection<object> Channels { get; }
        /// <summary>
        /// The unique identifier of the device.
        /// </summary>
        Guid Guid { get; }
        /// <summary>
        /// Event that is raised when data is received.
        /// </summary>
        event EventHandler<string> DataReceived;
        /// <summary>
        /// Event that is raised when the device channels have changed.
        /// </summary>
        event EventHandler DeviceChannelsChanged;
        /// <summary>
        /// Event that is raised when the parser type has changed.
        /// </summary>
        event EventHandler<ParserTypes> ParsetypeChanged;
        /// <summary>
        /// Returns a string that represents the device.
        /// </summary>
        /// <returns>The string that represents the device.</returns>
        string ToString();
        /// <summary>
        /// Refreshes the IsLoadEnabled of the device based on the corresponding Ringindicator pin RI status.
        /// </summary>
        void Refresh();
        /// <summary>
        /// Adds a new channel to the device.
        /// </summary>
        /// <param name="channel">The channel to add.</param>
        void AddNewChannel(IChannel channel);
        /// <summary>
        /// Removes a channel from the device.
        /// </summary>
        /// <param name="channel">The channel to remove.</param>
        void RemoveChannel(IChannel channel);
        /// <summary>
        /// Initializes the device.
        /// </summary>
        void Initialize();
    }
}
