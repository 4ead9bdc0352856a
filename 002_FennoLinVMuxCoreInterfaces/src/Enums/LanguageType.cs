namespace FennoLin.VMux.Core.Enums
{
    public enum LanguageType
    {
        De,
        En,
        Fr,
        It
    }
}
