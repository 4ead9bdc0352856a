/*
 * Saves any object as XAML to a file and loads one back, returning null when the loaded object is
 * not an INewLineItemRepository.
 */
using System.Xaml;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public class NewLineRepositoryHelper
    {
        public static void SerializeDeviceRepository(string filePath, object source)
        {
            XamlServices.Save(filePath, source);
        }

        public static INewLineItemRepository DeserializeDeviceRepository(string path)
        {
            return XamlServices.Load(path) as INewLineItemRepository;
        }
    }
}
