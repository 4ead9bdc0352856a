/*
 * Models a GATT descriptor; it has only a parameterless constructor and holds no state.
 */
namespace FennoLin.VMux.Infrastructure.Models.BluetoothLowEnergy
{
    public class BleGattDescriptor
    {
        public BleGattDescriptor()
        {

        }
    }
}
