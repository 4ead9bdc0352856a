/*
 * Maps 16-bit Bluetooth company identifiers, which open manufacturer-specific advertising data, to
 * names.
 */
namespace FennoLin.VMux.Protocols.BluetoothLowEnergy
{
    //Company id's assigned
    //https://www.bluetooth.com/specifications/assigned-numbers/company-identifiers
    public enum CompanyIdentifier
    {
        EliasGmbH = 0x0294,
        TesaSe = 0x053D,
        HoffmannSe = 0x08A3,
        DefaultCompanyId = 0xFFFF
    }
}
