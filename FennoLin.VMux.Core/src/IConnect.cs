/*
 * Declares connect, disconnect and the port config, parser, device type and communication port
 * that channels and devices share.
 */
using FennoLin.VMux.Core.Enums;
using System;

namespace FennoLin.VMux.Core.Interfaces
{
    public interface IConnect : IDisposable
    {
        void Connect();
        void Disconnect();
        IPortConfig PortConfig { get; set; }
        /// <summary>
        /// Nullable, so it may be unset.
        /// </summary>
        IParser? Parser { get; set; }
        ParserTypes DeviceType { get; set; }
        string DeviceName { get; set; }
        ICommunication CommunicationPort { get; set; }
    }
}
