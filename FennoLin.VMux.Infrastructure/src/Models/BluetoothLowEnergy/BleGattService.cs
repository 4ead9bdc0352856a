/*
 * Describes one GATT service as a UUID, a display description, a service type and an
 * attribute-handle range. The range start and end are meant to be filled in by whatever looks the
 * service up, and IsAvailable is derived from the range start alone. All members are plain
 * settable properties.
 */
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Models.BluetoothLowEnergy
{
    public class BleGattService
    {
        private string description;
        private byte[] serviceUuid;
        private int attHandleSearchStart;
        private int attHandleSearchEnd;
        private GattServiceType gattServiceType;

        public string Description
        {
            get => description;
            set => description = value;
        }

        public byte[] ServiceUuid
        {
            get => serviceUuid;
            set => serviceUuid = value;
        }

        public int AttHandleSearchStart
        {
            get => attHandleSearchStart;
            set => attHandleSearchStart = value;
        }
        
        public int AttHandleSearchEnd
        {
            get => attHandleSearchEnd;
            set => attHandleSearchEnd = value;
        }

        public bool IsAvailable
        {
            // A start of 0, the default, counts as not found; a start of 16 gives true whatever
            // AttHandleSearchEnd holds.
            get => AttHandleSearchStart > 0;
        }
        
        public GattServiceType GattServiceType
        {
            get => gattServiceType;
            set => gattServiceType = value;
        }
    }
}
