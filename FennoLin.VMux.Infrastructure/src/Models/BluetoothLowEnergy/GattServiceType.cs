/*
 * Names the GATT services the code tells apart; Elias comes first, so it is the default value.
 */
namespace FennoLin.VMux.Infrastructure.Models.BluetoothLowEnergy
{
    public enum GattServiceType
    {
        Elias,
        Battery,
        Tesa,
        Sylvac,
        GenericAccess,
        DeviceInformation,
        GenericAttribute,
        TxPower,
        ReconnectionConfiguration,
        UserData,
        Hid,
        Hct
    }
}
