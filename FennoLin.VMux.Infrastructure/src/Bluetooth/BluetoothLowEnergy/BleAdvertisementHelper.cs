using Windows.Devices.Bluetooth.Advertisement;

namespace FennoLin.VMux.Infrastructure.Bluetooth.BluetoothLowEnergy
{
    public class BleAdvertisementHelper
    {
        public static void AddManufacturerAdvertisementFilter(BluetoothLEAdvertisementFilter filter)
        {
            //only known measurement device manufacturers by Company ID
            //https://www.bluetooth.com/specifications/assigned-numbers/company-identifiers/

            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = 0x08A3 });
            // Each entry adds another accepted company ID, so a device matches if it advertises
            // any of them.
            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = 0x053D });
            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = 0x0294 });
        }

        public static void AddLocalNameAdvertisementFilter(BluetoothLEAdvertisementFilter filter)
        {
            // Only devices whose advertised local name matches this value pass the filter.
            filter.Advertisement.LocalName = "SY"; //All Sylvac Devices starts with SY
        }
    }
}
