namespace FennoLin.VMux.Core.Enums
{
    public enum MainDeviceTypes
    {
        None,
        Valvanex,
        Fischer,
        Mahr,
        BlueWin,
        Usb
    }
}
