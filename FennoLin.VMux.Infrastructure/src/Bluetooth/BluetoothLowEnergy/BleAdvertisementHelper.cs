/*
 * Adds match criteria to a Windows Bluetooth LE advertisement filter that the caller passes in.
 * One method adds manufacturer data entries for three company IDs. The other sets a required local
 * name. Both change the given filter in place and return nothing.
 */
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Hct.Globals;
using Windows.Devices.Bluetooth.Advertisement;

namespace FennoLin.VMux.Infrastructure.Bluetooth.BluetoothLowEnergy
{
    public class BleAdvertisementHelper
    {
        /// <summary>
        /// Appends to the filter's manufacturer data list, so entries added earlier stay in place.
        /// </summary>
        public static void AddManufacturerAdvertisementFilter(BluetoothLEAdvertisementFilter filter)
        {
            //only known measurement device manufacturers by Company ID
            //https://www.bluetooth.com/specifications/assigned-numbers/company-identifiers/

            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = HctBleGlobals.CompanyId });
            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = TesaBleGlobals.CompanyId });
            filter.Advertisement.ManufacturerData.Add(new BluetoothLEManufacturerData { CompanyId = EliasBleGlobals.CompanyId });
        }

        public static void AddLocalNameAdvertisementFilter(BluetoothLEAdvertisementFilter filter)
        {
            // Assigning the property replaces any local name already set on this filter.
            filter.Advertisement.LocalName = "SY"; //All Sylvac Devices starts with SY
        }
    }
}
