using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Desktop.Helper
{
    // Moves a dragged channel to the drop position within its list.
    public class ChannelDropHandler : ListDropHandler<IChannel>
    {
    }
}
