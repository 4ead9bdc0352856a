using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Desktop.Helper
{
    // Moves a dragged device to the drop position within its list.
    public class DeviceDropHandler : ListDropHandler<IDevice>
    {
    }
}
