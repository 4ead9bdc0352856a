using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Desktop.Helper
{
    /// <summary>
    /// Gives the detail view of a device type.
    /// </summary>
    public interface IDeviceViewHelper
    {
        object GetView(ParserTypes deviceType);
    }
}
