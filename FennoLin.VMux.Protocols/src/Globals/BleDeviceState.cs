/*
 * BLE connection states numbered implicitly from Disconnected as 0, each next member one higher.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum BleDeviceState
    {
        Disconnected,
        Connecting,
        Connected,
        FindingService,
        Measurement,
        SendingTxBuffer,
        FindingCharacteristics,
        ReadingCharacteristics
    }
}
