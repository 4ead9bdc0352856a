/*
 * Device model codes numbered 0 to 4 in declaration order.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum PeterHirtDeviceTypes
    {
        TESA_GTL_21 = 0,
        TESA_GTL_22 = 1,
        TESA_GT_61 = 2,
        TESA_GT_62 = 3,
        DGHUSBCDC = 4,
    }
}
