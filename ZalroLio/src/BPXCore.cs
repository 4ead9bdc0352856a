/*
 * Enumerations of modes, parts, statuses, a twin mode and the length unit, each member given an
 * explicit numeric value.
 */
namespace ZalroLio
{
    /// <summary>
    /// WS=Wireless Sensor
    /// </summary>
    public enum WS_MODE : int
    {
        OFF = 0,
        DS_STANDBY = 1,
        DS_SLOW_ACQUISITION = 2,
        DS_FAST_ACQUISITION = 3
    };

    /// <summary>
    /// Backed by byte, like WS_STATUS, so each value fits in one byte, while the other enums here
    /// use int.
    /// </summary>
    public enum WS_PARTS : byte
    {
        RF_MODULE = 0,
        DS_SENSOR = 1,
        HOST_CONTROLLER = 2
    };

    public enum WS_STATUS : byte
    {
        ATTACHED = 0,
        DETACHED = 1,
        ASSOCIATED = 2,
        DISASSOCIATED = 3
    }

    public enum TWIN_MODE : int
    {
        UNKNOWN = 0,
        PROBE = 1,
        CAP = 2
    };

    /// <summary>
    /// System units
    /// </summary>
    public enum Unit : int
    {
        MM = 0,
        INCH = 1,
    };
}
