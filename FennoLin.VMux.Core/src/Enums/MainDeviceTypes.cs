namespace FennoLin.VMux.Core.Enums
{
    /// <summary>
    /// The device families a user can add.
    /// </summary>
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
