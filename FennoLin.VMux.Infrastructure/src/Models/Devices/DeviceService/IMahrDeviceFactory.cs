/*
 * Declares Build, and a Recover that takes the root JSON element.
 */
using FennoLin.VMux.Core.Interfaces;
using System.Text.Json;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public interface IMahrDeviceFactory
    {
        void Build();
        void Recover(JsonElement root);
    }
}
