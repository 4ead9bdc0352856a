namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// What a climate channel measures.
    /// </summary>
    public enum ClimateElements
    {
        Humidity
    }
}
