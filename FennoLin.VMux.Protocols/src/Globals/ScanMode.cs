/*
 * Byte codes for BLE scan mode: passive 0, active 1.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum ScanMode : byte
    {
        Passiv = 0,
        Active = 1
    }
}
