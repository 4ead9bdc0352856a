/*
 * Models one GATT characteristic: its attribute handle, UUID bytes, description, the service type
 * it belongs to, and the client-configuration subscription state with its payload bytes. Two flags
 * are computed rather than stored: availability comes from the handle and client-configuration
 * identity from the UUID. Every value has a public setter, so the parameterless constructor lets
 * an instance be filled field by field.
 */
using FennoLin.VMux.Protocols.Globals;
using System;
using System.Linq;

namespace FennoLin.VMux.Infrastructure.Models.BluetoothLowEnergy
{
    public class BleGattCharacteristic
    {
        /// <summary>
        /// Marked NonSerialized, so field-based serializers that honor the attribute leave out the
        /// subscription flag and it comes back false.
        /// </summary>
        [NonSerialized]
        private bool isClientConfigurationSubscribed;
        private int characteristicHandle;
        private byte[] uuid;
        private byte[] cccSubscriptionBytes;
        private string description;
        private GattServiceType gattServiceType;

        /// <summary>
        /// Leaves the handle at 0, so a characteristic built this way reports IsAvailable false
        /// until a handle is set.
        /// </summary>
        public BleGattCharacteristic()
        {

        }

        public BleGattCharacteristic(int characteristicHandle, byte[] uuid, string description, GattServiceType gattServiceType)
        {
            CharacteristicHandle = characteristicHandle;
            Uuid = uuid;
            Description = description;
            GattServiceType = gattServiceType;
        }

        public int CharacteristicHandle
        {
            get => characteristicHandle;
            set => characteristicHandle = value;
        }

        public byte[] Uuid
        {
            get => uuid;
            set => uuid = value;
        }

        public bool IsAvailable
        {
            // A handle of 0 or below means none has been found; a handle of 3 makes this true.
            get => CharacteristicHandle > 0;
        }

        public bool IsClientConfiguration
        {
            // Compares the UUID byte by byte with the global client-configuration UUID; a null
            // Uuid yields false.
            get => Uuid != null ? Uuid.SequenceEqual(BleGlobals.ClientCharacteristicConfigBytes) : false;   
        }

        public bool IsClientConfigurationSubscribed
        {
            get => isClientConfigurationSubscribed;
            set => isClientConfigurationSubscribed = value;
        }

        public byte[] CccSubscriptionBytes
        {
            get => cccSubscriptionBytes;
            set => cccSubscriptionBytes = value;
        }

        public string Description
        {
            get => description;
            set => description = value;
        }

        public GattServiceType GattServiceType
        {
            get => gattServiceType;
            set => gattServiceType = value;
        }
    }
}
