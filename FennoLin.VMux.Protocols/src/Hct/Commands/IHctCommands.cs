// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Commands
{
    /// <summary>
    /// An HCT command as address, data-length and flag bytes plus settable data, serialised by
    /// CommandBytes with an optional payload.
    /// </summary>
    public interface IHctCommands
    {
        byte[] Address { get; }
        byte[] DataLength { get; }
        byte Flag { get; }
        byte[] Data { get; set; }
        byte[] CommandBytes(byte[] payloadBytes = null);
    }
}
