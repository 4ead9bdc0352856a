/*
 * Names GATT unit UUID values, with zero meaning Unknown.
 */
namespace FennoLin.VMux.Protocols.BluetoothLowEnergy
{
    public enum GattUnit
    {
        Unknown = 0x0000,
        Unitless = 0x2700,
        LengthInMeter = 0x2701,
        PlaneAngle = 0x2720
    }
}
