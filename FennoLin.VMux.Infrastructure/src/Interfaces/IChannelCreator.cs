/*
 * Declares device-driven operations for adding a channel and setting a configuration view model.
 */
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IChannelCreator
    {
        void AddNewChannelByDeviceType(IDevice device);
        void SetDeviceConfigViewModel(IDevice device);
    }
}
