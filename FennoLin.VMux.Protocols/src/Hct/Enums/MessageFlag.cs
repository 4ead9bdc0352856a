// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    /// <summary>
    /// HCT message flags 0 to 4, passed in when SetPointDataBlockEventArgs is constructed.
    /// </summary>
    public enum MessageFlag
    {
        RequestData = 0x00,
        TransmitData = 0x01,
        Acknowledge = 0x02,
        ResponseDataRequest = 0x03,
        PublishData = 0x04
    }
}
