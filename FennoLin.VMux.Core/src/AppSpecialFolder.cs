namespace FennoLin.VMux.Core
{
    /// <summary>
    /// The program's folders under the user's application data.
    /// </summary>
    public enum AppSpecialFolder
    {
        UsersApplicationData,
        Trace,
        Log,
        Config
    }
}
