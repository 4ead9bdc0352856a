/*
 * Disposable contract that registers and unregisters communication ports per device, keeps a
 * separate list of AntUsb ports with a count and a free-position check, and reports port-name
 * changes.
 */
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using System;
using System.Collections.Generic;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IPortFactory : IDisposable
    {
        /// <summary>
        /// Reports the outcome as an UnregisterState code, such as EmptyList, NotInList or
        /// DeviceNull.
        /// </summary>
        UnregisterState UnregisterCommunicationPortByDevice(IConnect device);
        ICommunication RegisterCommunicationPortByDevice(IConnect device);
        int GetAntUsbListCount();
        void AddAntUsbPortToList(ICommunication port);
        void RemoveAntUsbPortFromList(ICommunication port);
        IEnumerable<string> GetPortNames();
        int ValidateFreeAntPortPosition(int count);
        /// <summary>
        /// Uses Action rather than EventHandler, so subscribers receive only the change arguments,
        /// without a sender.
        /// </summary>
        event Action<ComportCollectionChangedArgs> ComportPortNamesChanged;
    }
}
