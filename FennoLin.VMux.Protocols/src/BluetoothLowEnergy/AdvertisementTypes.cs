/*
 * Names the one-byte AD type codes that tag each length-type-data structure in a Bluetooth LE
 * advertising or scan response payload, following the GAP assigned numbers. The underlying type is
 * int, but every value fits in a byte, so a raw type byte can be cast straight to this enum.
 */
using System;

namespace FennoLin.VMux.Protocols.BluetoothLowEnergy
{
    //https://www.bluetooth.com/specifications/assigned-numbers/generic-access-profile
    public enum AdvertisementTypes
    {
        Flags = 0x01,
        Incomplete16Uuid = 0x02,
        Complete16Uuid = 0x03,
        Incomplete32Uuid = 0x04,
        Complete32Uuid = 0x05,
        Incomplete128Uuid = 0x06,
        Complete128Uuid = 0x07,
        ShortLocalName = 0x08,
        CompleteLocalName = 0x09,
        TxPowerLevel = 0x0A,
        /// <summary>
        /// 0x0B, 0x0C and 0x13 have no member, so a payload using one of them casts to an unnamed
        /// value.
        /// </summary>
        ClassOfDevice = 0x0D,
        SimplePairingHash = 0x0E,
        SimplePairingRandomizer = 0x0F,
        TkValue = 0x10,
        SecurityManagerFlag = 0x11,
        SlaveConnectionIntervalRange = 0x12,
        Service16Uuid = 0x14,
        Service128Uuid = 0x15,
        ServiceData16Uuid = 0x16,
        PublicTargetAddress = 0x17,
        RandomTargetAddress = 0x18,
        Appearance = 0x19,
        AdvertisingInterval = 0x1A,
        BleDeviceAddress = 0x1B,
        BleRole = 0x1C,
        SimplePairingHashC256 = 0x1D,
        SimplePairingRandomizerR256 = 0x1E,
        ServiceSolicitation32Uuid = 0x1F,
        ServiceData32Uuid = 0x20,
        ServiceData128Uuid = 0x21,
        LeSecureConnectionConfirmationValue = 0x22,
        LeSecureConnectionRandomValue = 0x23,
        BleUri = 0x24,
        IndoorPositioning = 0x25,
        TransportDiscoveryData = 0x26,
        LeSupportedFeatures = 0x27,
        ChannelMapUpdateIndication = 0x28,
        MeshPbAdv = 0x29,
        MeshMessage = 0x2A,
        MeshBeacon = 0x2B,
        BigInfo = 0x2C,
        BroadcastCode = 0x2D,
        ResolvableSetIdentifier = 0x2E,
        AdvertisingIntervalLong = 0x2F,
        /// <summary>
        /// 0xFF is declared before 0x3D, so the members are not in numeric order.
        /// </summary>
        ManufacturerSpecificData = 0xFF,
        InformationData3D = 0x3D,
    }
}
