/*
 * Deletes the top-level files of a directory one at a time, logging each failure instead of
 * rethrowing it. It also keeps an observable list of devices that XAML can fill and that can be
 * searched by name or listed as names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;

public class DeviceRepositoryHelper
{
    public void CleanUpDirectory(string directoryPath)
    {
        MessageLogger<DeviceRepositoryHelper>.Log(nameof(CleanUpDirectory), "start clean up serialization directory ...");
        MessageLogger<DeviceRepositoryHelper>.Log(nameof(CleanUpDirectory), $"Directory path: {directoryPath}");

        var directory = new DirectoryInfo(directoryPath);

        // GetFiles lists only files directly in the directory, so subdirectories and their files
        // are left in place. A missing directory throws here, outside the per-file try, and the
        // exception reaches the caller.
        foreach (var file in directory.GetFiles())
        {
            // Each delete has its own try, so one locked or protected file is logged and the loop
            // moves on to the rest.
            try
            {
                file.Delete();
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageLogger<DeviceRepositoryHelper>.LogError(ex, nameof(CleanUpDirectory), "UnauthorizedAccessException Exception Handling");
            }
            catch (Exception ex)
            {
                MessageLogger<DeviceRepositoryHelper>.LogError(ex, nameof(CleanUpDirectory), "Main Exception Handling");
            }
        }
    }
}

/// <summary>
/// ContentProperty lets child elements written in XAML go straight into Devices.
/// </summary>
[ContentProperty("Devices")]
public class DeviceRepository : IDeviceRepository
{
    public DeviceRepository()
    {
        Devices = new ObservableCollection<IDevice>();
    }

    public ObservableCollection<IDevice> Devices { get; private set; }

    public IDevice GetDevice(string deviceName)
    {
        // An empty name throws ArgumentNullException too, not only null.
        if (string.IsNullOrEmpty(deviceName))
            throw new ArgumentNullException(nameof(deviceName));

        IDevice device = null;

        // The loop overwrites device on every match, so with duplicate names the last one in
        // collection order wins. With no match the method returns null.
        foreach (var dv in Devices.Where(dv => dv.DeviceName == deviceName)) device = dv;

        return device;
    }

    public IList<string> GetDeviceNames()
    {
        // Names come in collection order with duplicates kept, copied into a new list.
        return Devices.Select(device => device.DeviceName).ToList();
    }
}
