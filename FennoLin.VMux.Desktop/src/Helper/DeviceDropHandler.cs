using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Desktop.Helper
{
    /// <summary>
    /// Moves a dragged device to the drop position within its list.
    /// </summary>
    public class DeviceDropHandler : ListDropHandler<IDevice>
    {
    }
}
