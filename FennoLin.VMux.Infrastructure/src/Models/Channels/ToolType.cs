/*
 * Tool categories; Unknown comes first, so it is the default value.
 */
namespace FennoLin.VMux.Infrastructure.Models.Channels
{

    public enum ToolType
    {
        Unknown,
        GarantTw,
        PriralorTw,
        Caliper,
        DialGauge,
        MicroMeter
    }
}
