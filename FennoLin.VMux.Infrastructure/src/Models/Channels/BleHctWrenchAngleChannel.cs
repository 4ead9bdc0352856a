/*
 * Provides a wrench channel whose overrides do no work: connecting and measurement requests finish
 * at once with a completed task, enable and disable only write a log entry with the device name,
 * and every characteristic, mode and unit callback returns without reading its arguments.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Protocols.Hct.Enums;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace FennoLin.VMux.Infrastructure.Models.Channels;

public class BleHctWrenchAngleChannel : BleHctWrenchBaseChannel
{
    /// <summary>
    /// Awaiting callers resume immediately, with no device traffic.
    /// </summary>
    public override Task ConnectAsync() => Task.CompletedTask;
    protected override void EnableAsync()
    {
    }

    /// <summary>
    /// Only writes a log entry; nothing is unsubscribed or written to the device.
    /// </summary>
    public override void Disable() => MessageLogger<BleHctWrenchAngleChannel>.Log("Disable", DeviceName, "nothing to do with this channel");
    public override void Enable() => MessageLogger<BleHctWrenchAngleChannel>.Log("Enable", DeviceName, "nothing to do with this channel");
    protected override void DisableAsync()
    {
    }

    protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) { }

    protected override Task GetMeasurementAsync() => Task.CompletedTask;

    protected override void OnMeasureModeChanged(MeasureMode measureMode) { }

    public override void OnMeasurementUnitChanged(MeasurementUnit unit) { }

    protected override void OnLiveActualTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) { }

    protected override void OnLivePeakTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) { }

    /// <summary>
    /// Empty, so any angle notification reaching this handler is dropped.
    /// </summary>
    protected override void OnLiveActualAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) 
    { 
    }

    protected override void OnLivePeakAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) 
    {
    }
}
