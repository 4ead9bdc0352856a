namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public enum ClimateElements
    {
        Humidity
    }
}
