/*
 * Contract for the executor that holds one output Port, the connected Devices and the
 * VirtualChannels. It switches the output port and the output protocol strategy, and raises events
 * when the port, its open state or the error message change.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IVirtualMuxExecutor : IConnect
    {
        /// <summary>
        /// Can be set directly, while ChangePort selects a port by OutputPortType instead.
        /// </summary>
        ICommunication Port { get; set; }
        event Action<ICommunication> OutPutPortChanged;
        OutputProtocolType OutputProtocolType { get;  }
        bool IsPortOpen { get; }
        bool IsDoubleChannelAllowed { get; set; }
        event EventHandler<bool> PortOpenChanged;
        event EventHandler<string> ErrorMessageChanged;
        ObservableCollection<IDevice> Devices { get; }
        ObservableCollection<VirtualChannel> VirtualChannels { get; }
        bool IsSessionEnding { get; set; }
        void AddDevices(IDevice device);
        void RemoveDevice(IDevice device);
        void UpdateChannels();
        void SerializeVMux();
        /// <summary>
        /// Redeclares ToString so that it is part of the interface contract.
        /// </summary>
        string ToString();
        void ChangePort(OutputPortType outputPortType);
        void EnableDisableVirtualLoadButton(bool enabled);
        void ChangeOutputProtocolStrategy(OutputProtocolType outputProtocolType);
        int GetAvailableVirtualChannelNumber(IChannel channel, int counter);
    }
}
