namespace FennoLin.VMux.Core.Enums
{
    /// <summary>
    /// The languages the program can show.
    /// </summary>
    public enum LanguageType
    {
        De,
        En,
        Fr,
        It
    }
}
