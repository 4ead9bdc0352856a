using System;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class BleGlobals
    {
        /* Configs, Views, Ports */
        public const string BleBlueGigaView = "BleBlueGigaView";
        public const string BleBlueGigaConfigView = "BleBlueGigaConfigView";

        public const string BleWinConfigView = "BleWinConfigView";
        public const string BleWinView = "BleWinView";

        public const string BlePort = "BlePort";
        public const string WinBlePort = "WinBlePort";

        /* errormessages */
        public const string DeviceNotAvailable = "Device isn't available";
        //indication
        public static byte[] IndicationBytes = { 0x02, 0x00 }; //0x0200
        //notification
        public static byte[] NotificationBytes = { 0x01, 0x00 }; //0x0100
        //Stopnotification
        public static byte[] UnsubscribeBytes = { 0x00, 0x00 }; //0x0000

        /* Generic BluetoothServices */
        //TxPowerService (UUID: 0x1804)
        public static byte[] TxPowerServiceBytes = { 0x04, 0x18 }; //0x1804
        //GenericAttributeProfile GATT (UUID: 0x1801)
        public static byte[] GenericAttributeServiceBytes = { 0x01, 0x18 }; //0x1801
        //GenericAccessProfile GAP (UUID: 0x1800)
        public static byte[] GenericAccessServiceBytes = { 0x00, 0x18 }; //0x1800
        //DeviceInformationService (UUID 0x180A)
        public static byte[] DeviceInformationServiceBytes = { 0x0A, 0x18 }; //0x180A
        //BatteryService (UUID 0x180F)
        public static byte[] BatteryServiceBytes = { 0x0F, 0x18 }; //0x180F


        /* Generic Descriptors */
        //Battery Level (2A19)
        public static byte[] BatteryLevelBytes = { 0x19, 0x2A }; //0x2A19
        //ClientCharacteristicConfig(2902)
        public static byte[] ClientCharacteristicConfigBytes = { 0x02, 0x29 }; //0x2902

        /* BT Key for measurement value */
        public static string RegexMeasureKey = @"[\+\-]\d{1,6}(\,|\.)\d{1,6}$";

        //ReconnectionConfigurationService (UUID: 0x1829)
        public static byte[] ReconnectionConfigurationServiceBytes = { 0x29, 0x18 }; //0x1829

        //Userdata :(UUID: 0x181C)
        public static byte[] UserDataServiceBytes = { 0x1C, 0x18 }; //0x181c

        //HID :(UUID: 0x1812)
        public static byte[] HidServiceBytes = { 0x12, 0x18 }; //0x1812

        //Device name characteristic (UUID 0x2A00) 
        public static byte[] DeviceNameCharacteristic = { 0x00, 0x2A }; //0x2a00
        //Appearance characteristic (UUID 0x2A01)
        public static byte[] AppearanceCharacteristic = { 0x01, 0x2A }; //0x2a01
        //Central Address Resolution characteristic (UUID 0x2AA6)
        public static byte[] CentralAddressResolutionCharacteristic = { 0xA6, 0x2A }; //0x2AA6
        //Reconnection Address characteristic (UUID 0x2A03)	
        public static byte[] ReconnectionAddressCharacteristic = { 0x03, 0x2A }; //0x2A03
        //	Peripheral Privacy Flag characteristic (UUID 0x2A02)
        public static byte[] PeripheralPrivacyFlagCharacteristic = { 0x02, 0x2A }; //0x2A02
        //Peripheral Preferred Connection Parameters characteristic (UUID 0x2A04)
        public static byte[] PeripheralPreferredConnectionParametersCharacteristic = { 0x04, 0x2A }; //0x2A04
        //Firmware Revision String characteristic(UUID 0x2A26)
        public static byte[] FirmwareRevisionStringCharacteristic = { 0x26, 0x2A }; //0x2A26
        //Hardware Revision String characteristic (UUID 0x2A27)
        public static byte[] HardwareRevisionStringCharacteristic = { 0x27, 0x2A }; //0x2A27
        //Software Revision String characteristic (UUID 0x2A28)
        public static byte[] SoftwareRevisionStringCharacteristic = { 0x28, 0x2A }; //0x2A28
        //Manufacturer Name String characteristic (UUID 0x2A29)
        public static byte[] ManufacturerNameStringCharacteristic = { 0x29, 0x2A }; //0x2A29
        //Model Number String characteristic (UUID 0x2A24)
        public static byte[] ModelNumberStringCharacteristic = { 0x24, 0x2A }; //0x2A24
        //Serial Number String characteristic (UUID 0x2A25)
        public static byte[] SerialNumberStringCharacteristic = { 0x25, 0x2A }; //0x2A25
        //System ID characteristic (UUID 0x2A23)
        public static byte[] SystemIdCharacteristic = { 0x23, 0x2A }; //0x2A23
        //Service Changed characteristic (UUID 0x2A05)
        public static byte[] ServiceChangedCharacteristic = { 0x05, 0x2A }; //0x2A05
        //TX Power Level characteristic (UUID 0x2A07)
        public static byte[] TxPowerLevelCharacteristic = { 0x07, 0x2A }; //0x2A07
        //Reconnection Configuration Feature characteristic (UUID 0x2B1D)
        public static byte[] ReconnectionConfigurationFeatureCharacteristic = { 0x1D, 0x2B }; //0x2B1D
        //Reconnection Configuration Settings characteristic (UUID 0x2B1E)
        public static byte[] ReconnectionConfigurationSettingsCharacteristic = { 0x1E, 0x2B }; //0x2B1E
        //Reconnection Configuration Control Point characteristic (UUID 0x2B1F)
        public static byte[] ReconnectionConfigurationControlPointCharacteristic = { 0x1F, 0x2B }; //0x2B1F
    }
}
