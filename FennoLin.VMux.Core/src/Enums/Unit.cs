namespace FennoLin.VMux.Core.Enums
{
    public enum Unit
    {
        Unknown,
        Millimeter,
        Inch,
        Hex16Bit,
        KiloOhms,
        MegaOhms
    }
}
