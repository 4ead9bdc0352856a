using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Desktop.Helper
{
    /// <summary>
    /// Moves a dragged channel to the drop position within its list.
    /// </summary>
    public class ChannelDropHandler : ListDropHandler<IChannel>
    {
    }
}
