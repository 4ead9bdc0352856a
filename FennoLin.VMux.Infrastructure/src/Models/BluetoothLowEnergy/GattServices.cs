using FennoLin.VMux.Protocols.Globals;
using System.Collections.Generic;

namespace FennoLin.VMux.Infrastructure.Models.BluetoothLowEnergy
{
    public class GattServices : IReadOnlyCollection<BleGattService>
    {
        /// <summary>
        /// Fixed at construction and exposed only read-only, so entries cannot be added or removed,
        /// though each service's properties stay settable.
        /// </summary>
        private readonly IReadOnlyCollection<BleGattService> gattServices;

        public int Count => gattServices.Count;

        public GattServices()
        {
            // Each GattServices instance gets its own new BleGattService objects with handle
            // ranges at 0, so IsAvailable starts false for every entry. The order written here is
            // the enumeration order.
            gattServices = new List<BleGattService>(new BleGattService[]
            {
                new BleGattService { Description = "Generic Access", GattServiceType = GattServiceType.GenericAccess, ServiceUuid = new byte[] { 0x00, 0x18 } },
                new BleGattService { Description = "Batterie Service", GattServiceType = GattServiceType.Battery, ServiceUuid = new byte[] { 0x0F, 0x18 } },
                new BleGattService { Description = "Device Information", GattServiceType = GattServiceType.DeviceInformation, ServiceUuid = new byte[] { 0x0A, 0x18 } },
                new BleGattService { Description = "Generic Attribute", GattServiceType = GattServiceType.GenericAttribute, ServiceUuid = new byte[] { 0x01, 0x18 } },
                new BleGattService { Description = "Tx Power", GattServiceType = GattServiceType.TxPower, ServiceUuid = new byte[] { 0x04, 0x18 } },
                new BleGattService { Description = "Elias Measurement Service", GattServiceType = GattServiceType.Elias, ServiceUuid = EliasBleGlobals.MainMeasurementService },
                new BleGattService { Description = "Sylvac Measurement Service", GattServiceType = GattServiceType.Sylvac, ServiceUuid = SylvacBleGlobals.SylvacMeasurementService },
                new BleGattService { Description = "Tesa Measurement Service", GattServiceType = GattServiceType.Tesa, ServiceUuid = TesaBleGlobals.TesaMainServiceUuidBytes }
            });
        }

        /// <summary>
        /// Delegates to the inner list, so enumeration follows the constructor's order.
        /// </summary>
        public IEnumerator<BleGattService> GetEnumerator()
        {
            return gattServices.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return gattServices.GetEnumerator();
        }
    }
}
