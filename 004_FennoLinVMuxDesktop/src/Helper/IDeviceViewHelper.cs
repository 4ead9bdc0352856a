using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Desktop.Helper
{
    public interface IDeviceViewHelper
    {
        object GetView(ParserTypes deviceType);
    }
}
