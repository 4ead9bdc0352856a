namespace FennoLin.VMux.Core
{
    public enum AppSpecialFolder
    {
        UsersApplicationData,
        Trace,
        Log,
        Config
    }
}
