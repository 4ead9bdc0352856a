/*
 * Extends a channel contract with Bluetooth Low Energy device details such as state, handle,
 * signal strength and address. AddressType and ChannelParserType are read-only, and callers can
 * set the rest.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IBleChannel : IChannel
    {
        BleDeviceState DeviceState { get; set; }
        bool IsAlreadyKnown { get; set; }
        int DeviceHandle { get; set; }
        int Rssi { get; set; }
        byte[] DeviceAddress { get; set; }
        AddressType AddressType { get;}
        void ReadAllCharacteristics();
        ParserTypes ChannelParserType { get; }
        string DeviceAddressString { get; set; }
    }
}
