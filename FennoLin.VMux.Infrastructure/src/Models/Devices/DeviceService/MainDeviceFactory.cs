/*
 * Creates and restores devices by sending each main device type to its own factory, which is
 * resolved from the Unity container. BuildDeviceByMainDeviceType and Recover use the same switch
 * over the enum, so they must stay in step when a type is added. RecoverDevices reads every JSON
 * file in the configured serialization folder and takes the numeric MainDeviceType property from
 * it. It then passes the file's root element on to Recover. GetDevice hands any resolution
 * straight to the container.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Unity;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;

public class MainDeviceFactory : IDeviceFactory
{
    private readonly IUnityContainer _container;
    private readonly IAppSettings _appSettings;

    public MainDeviceFactory(IUnityContainer container, IAppSettings appSettings)
    {
        _container = container;
        _appSettings = appSettings;
    }

    /// <summary>
    /// None does nothing, and a value with no case throws ArgumentOutOfRangeException; the factory
    /// is resolved from the container on each call.
    /// </summary>
    public void BuildDeviceByMainDeviceType(MainDeviceTypes deviceType)
    {
        switch (deviceType)
        {
            case MainDeviceTypes.None:
                break;
            case MainDeviceTypes.Valvanex:
                _container.Resolve<IValvanexDeviceFactory>().Build();
                break;
            case MainDeviceTypes.Fischer:
                _container.Resolve<IFischerDeviceFactory>().Build();
                break;
            case MainDeviceTypes.Mahr:
                _container.Resolve<IMahrDeviceFactory>().Build();
                break;
            case MainDeviceTypes.BlueWin:
                _container.Resolve<IBlueWinDeviceFactory>().Build();
                break;
            case MainDeviceTypes.Usb:
                _container.Resolve<IUsbDeviceFactory>().Build();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(deviceType), deviceType, null);
        }
    }

    /// <summary>
    /// Recover devices like valvanex or fischer
    /// </summary>
    public async void RecoverDevices()
    {
        // Because the method is async void, callers cannot await it or catch its errors; this
        // outer handler logs failures outside the file loop, such as a missing serialization
        // folder.
        try
        {
        // The factories resolve the executor, whose constructor calls this method: yielding first
        // lets that construction finish, so the container never builds a second executor.
        await Task.Yield();
        //foreach file in serialization path directory
        foreach (var fileName in Directory.EnumerateFiles(_appSettings.SerializationPath, "*.json"))
        {
            // A file that fails to read, parse or recover is logged and skipped, and the loop goes
            // on with the remaining files.
            try
            {
                string jsonString;
                using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var reader = new StreamReader(stream);
                    jsonString = await reader.ReadToEndAsync();
                }
                var root = JsonDocument.Parse(jsonString).RootElement;
                // Arrays or scalar roots are skipped without logging.
                if (root.ValueKind != JsonValueKind.Object) continue;

                //serializer properties
                if (!root.TryGetProperty(nameof(IDevice.MainDeviceType), out var typeProperty)) continue;
                // The property name is matched case-sensitively as "MainDeviceType", and its value
                // must be a JSON number; a string such as "1" is skipped.
                if (typeProperty.ValueKind != JsonValueKind.Number) continue;

                // GetInt16 throws on fractions or values outside Int16, which the per-file handler
                // logs. An in-range number with no enum member, such as 99, casts without error,
                // then makes Recover throw, so that file is logged and skipped.
                var mainDeviceType = (MainDeviceTypes)typeProperty.GetInt16();

                //recover device json
                Recover(mainDeviceType, root);
            }
            catch (Exception ex)
            {
                MessageLogger<MainDeviceFactory>.LogError(ex, "Recover Devices Exception Handling");
            }
        }
        }
        catch (Exception ex)
        {
            MessageLogger<MainDeviceFactory>.LogError(ex, "Recover Devices Exception Handling");
        }
    }

    /// <summary>
    /// Mirrors the Build switch but hands the parsed root element to the factory's Recover.
    /// </summary>
    private void Recover(MainDeviceTypes deviceType, JsonElement root)
    {
        switch (deviceType)
        {
            case MainDeviceTypes.None:
                break;
            case MainDeviceTypes.Valvanex:
                _container.Resolve<IValvanexDeviceFactory>().Recover(root);
                break;
            case MainDeviceTypes.Fischer:
                _container.Resolve<IFischerDeviceFactory>().Recover(root);
                break;
            case MainDeviceTypes.Mahr:
                _container.Resolve<IMahrDeviceFactory>().Recover(root);
                break;
            case MainDeviceTypes.BlueWin:
                _container.Resolve<IBlueWinDeviceFactory>().Recover(root);
                break;
            case MainDeviceTypes.Usb:
                _container.Resolve<IUsbDeviceFactory>().Recover(root);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(deviceType), deviceType, null);
        }
    }

    /// <summary>
    /// Resolves whatever type is asked for, with no check that it is a device.
    /// </summary>
    public T GetDevice<T>()
    {
        return _container.Resolve<T>();
    }
}
