namespace FennoLin.VMux.Core.Enums
{
    /// <summary>
    /// What a device or channel is, and which parser reads it.
    /// </summary>
    public enum ParserTypes
    {
        Unset,
        Dummy,
        Valvanex,
        Fischer,
        Mahr,
        TesaTwin,
        BleWin,
        UsbDevice,
        PeterHirtUsb,
        BleElias,
        BleTesa,
        Sylvac,
        Hct,
        HctBle,
        Mitutoyo,
        Testo,
        Mercury,
        Resi4,
        DE2D,
        IDC_V25Pl,
        Tronic5200
    }
}
