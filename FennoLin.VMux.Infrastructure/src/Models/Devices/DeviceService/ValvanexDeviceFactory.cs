/*
 * Creates Valvanex devices in two ways. Build shows a factory view in "DeviceDetailRegion": it
 * deactivates whatever view is active, reuses a view already added under the interface name or
 * resolves and adds one, then hooks the view model's CancelAction. When a view is active,
 * OnCancelAction removes it and sets every stored dependency to null, so the factory cannot run
 * Build or Recover afterwards. Recover reads a saved device's name, guid, channels and port
 * settings, and registers a communication port through the port factory. It adds the device to the
 * executor even when port registration fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Models.Devices.ViewModels;
using FennoLin.VMux.Infrastructure.Models.Devices.Views;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    /// <summary>
    /// Creates Valvanex devices, either through a detail view the user fills in or by rebuilding
    /// one from saved JSON, and hands each device to the executor.
    /// </summary>
    public class ValvanexDeviceFactory : IValvanexDeviceFactory
    {
        /// <summary>
        /// These fields are not readonly because OnCancelAction sets them all to null.
        /// </summary>
        private IRegionManager regionManager;
        private IUnityContainer container;
        private IVirtualMuxExecutor virtualMuxExecutor;
        private IPortFactory portFactory;
        private IEventAggregator eventAggregator;
        private ValvanexDeviceFactoryViewModel valvanexDeviceFactoryViewModel;

        public ValvanexDeviceFactory(
            IRegionManager regionManager,
            IUnityContainer container,
            IVirtualMuxExecutor virtualMuxExecutor,
            IPortFactory portFactory,
            IEventAggregator eventAggregator)

        {
            this.regionManager = regionManager;
            this.container = container;
            this.virtualMuxExecutor = virtualMuxExecutor;
            this.portFactory = portFactory;
            this.eventAggregator = eventAggregator;

            // The view model and view are registered here so that Build can resolve the view, and
            // the view's DataContext is expected to be a ValvanexDeviceFactoryViewModel.
            container.RegisterType<ValvanexDeviceFactoryViewModel>();
            container.RegisterType<IValvanexDeviceFactoryView, ValvanexDeviceFactoryView>();
        }

        public void Build()
        {
            IRegion deviceDetailRegion = regionManager.Regions["DeviceDetailRegion"];

            var view1 = deviceDetailRegion.ActiveViews.FirstOrDefault();
            if (view1 != null)
            {
                deviceDetailRegion.Deactivate(view1);
            }
         
            // The view is looked up by the name it was added under, so repeated Build calls reuse
            // one view and its view model instead of stacking new ones.
            var view = (IValvanexDeviceFactoryView)deviceDetailRegion.GetView(nameof(IValvanexDeviceFactoryView));
            if (view == null)
            {
                view = container.Resolve<IValvanexDeviceFactoryView>();
                deviceDetailRegion.Add(view, nameof(IValvanexDeviceFactoryView));
            }

            // The cast throws if the view's DataContext is anything other than a
            // ValvanexDeviceFactoryViewModel.
            valvanexDeviceFactoryViewModel = (ValvanexDeviceFactoryViewModel)view.DataContext;
            // Any earlier handler is removed before adding, so only one is attached, and
            // OnCancelAction removes it when it runs.
            valvanexDeviceFactoryViewModel.CancelAction -= OnCancelAction;
            valvanexDeviceFactoryViewModel.CancelAction += OnCancelAction;

            deviceDetailRegion.Activate(view);
        }

        private void OnCancelAction()
        {
            // The handler is detached first, so it is removed even when there is no active view
            // and the method returns early.
            valvanexDeviceFactoryViewModel.CancelAction -= OnCancelAction;
            IRegion deviceDetailRegion = regionManager.Regions["DeviceDetailRegion"];
            var view = deviceDetailRegion.ActiveViews.FirstOrDefault();
            if (view == null)
            {
                // On this early return, the dependencies below stay set.
                return;
            }

            deviceDetailRegion.Deactivate(view);
            deviceDetailRegion.Remove(view);

            // After this point any later Build or Recover on this instance fails with a
            // NullReferenceException when it reaches regionManager or container.
            regionManager = null;
            container = null;
            virtualMuxExecutor = null;
            portFactory = null;
            eventAggregator = null;
            valvanexDeviceFactoryViewModel = null;
        }

        public void Recover(System.Text.Json.JsonElement root)
        {
            // A parser is resolved from the container on each recovery, which is why a cancelled
            // factory with a null container cannot recover.
            var parser = container.Resolve<IDeviceStringParseFactory>();
            var vmuxDevice = new ValvanexDevice(parser, eventAggregator, portFactory);


            if (root.TryGetProperty("DeviceName", out var deviceName))
                vmuxDevice.DeviceName = deviceName.GetString();

            if (root.TryGetProperty("Guid", out var deviceGuid))
                vmuxDevice.Guid = deviceGuid.GetGuid();

            if (root.TryGetProperty("Parser", out var deviceParser))
            {
                if (deviceParser.TryGetProperty("ParseName", out var vmuxDeviceParseName))
                {
                  var _ =  vmuxDeviceParseName.GetInt16();
                }
            }

            if (root.TryGetProperty("Channels", out var vmuxChannels) && vmuxChannels.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                foreach (System.Text.Json.JsonElement ch in vmuxChannels.EnumerateArray())
                {
                    // Every recovered channel can be enabled or disabled and starts active.
                    var vmuxDevChannel = new ValvanexChannel
                    {
                        CanEnableDisable = true,
                        IsActive = true
                    };

                    if (ch.TryGetProperty("ChannelNumber", out var channelNumber))
                        vmuxDevChannel.ChannelNumber = channelNumber.GetInt16();

                    if (ch.TryGetProperty("VirtualChannelNumber", out var virtualChannelNumber))
                        vmuxDevChannel.VirtualChannelNumber = virtualChannelNumber.GetInt16();

                    if (ch.TryGetProperty("DeviceName", out var definedDeviceName))
                        vmuxDevChannel.DeviceName = definedDeviceName.GetString();

                    if (ch.TryGetProperty("SerialNumber", out var serialNumber))
                        vmuxDevChannel.SerialNumber = serialNumber.GetString();

                    if (ch.TryGetProperty("MeasureUnit", out var measureUnit))
                        vmuxDevChannel.MeasureUnit = (Unit)measureUnit.GetInt16();

                    // Without a saved telegram, the channel number is formatted to at least two
                    // digits, for example 3 gives "03" and 12 gives "12".
                    if (ch.TryGetProperty("TelegramString", out var telegramString))
                        vmuxDevChannel.TelegramString = telegramString.GetString();
                    else
                        vmuxDevChannel.TelegramString = vmuxDevChannel.ChannelNumber.ToString("D2");

                    vmuxDevChannel.ParentDevice = vmuxDevice;
                    // Channels are appended directly with their saved ChannelNumber, unlike the
                    // Mahr path, which renumbers by position.
                    vmuxDevice.Channels.Add(vmuxDevChannel);
                }
            }
            // When "PortConfig" is missing, these defaults give 9600 baud, 8 data bits, a -1 read
            // timeout and a 500 write timeout, with Parity left at the object's default.
            vmuxDevice.PortConfig = JsonObjectRecoverHelper.GetPortConfig(root, "PortConfig") ?? new VirtualPortConfig()
            {
                PortName = string.Empty,
                DataBits = 8, 
                DataBaud = 9600,
                NewLineCharString = Protocols.Globals.GlobalStrings.Cr,
                NewLineCharStringOut = Protocols.Globals.GlobalStrings.CrLf, 
                ReadTimeOut = -1,
                WriteTimeOut = 500,
            };

            // The "CommunicationPort" object is read only when the port name is still null or
            // empty. Its values then overwrite those from PortConfig or the defaults. Note that
            // its keys differ: "WriteTimeout", "NewLineCharOut" and "NewLineChar".
            if (root.TryGetProperty("CommunicationPort", out var vmuxPortConfig) && string.IsNullOrEmpty(vmuxDevice.PortConfig.PortName))
            {
                if (vmuxPortConfig.TryGetProperty("PortName", out var portName))
                    vmuxDevice.PortConfig.PortName = portName.GetString();

                // Read as Int32, so common baud rates such as 115200 are accepted.
                if (vmuxPortConfig.TryGetProperty("DataBaud", out var dataBaud))
                    vmuxDevice.PortConfig.DataBaud = dataBaud.GetInt32();

                if (vmuxPortConfig.TryGetProperty("DataBits", out var dataBits))
                    vmuxDevice.PortConfig.DataBits = dataBits.GetInt16();

                if (vmuxPortConfig.TryGetProperty("WriteTimeout", out var writeTimeout))
                    vmuxDevice.PortConfig.WriteTimeOut = writeTimeout.GetInt16();

                if (vmuxPortConfig.TryGetProperty("ReadTimeOut", out var readTimeOut))
                    vmuxDevice.PortConfig.ReadTimeOut = readTimeOut.GetInt16();

                if (vmuxPortConfig.TryGetProperty("NewLineCharOut", out var newLineCharOut))
                    vmuxDevice.PortConfig.NewLineCharStringOut = newLineCharOut.GetString();

                if (vmuxPortConfig.TryGetProperty("NewLineChar", out var newLineChar))
                    vmuxDevice.PortConfig.NewLineCharString = newLineChar.GetString();
            }

            try
            {
                // Registration uses the PortConfig settled above, so the port name must be final
                // before this call.
                vmuxDevice.CommunicationPort = portFactory.RegisterCommunicationPortByDevice(vmuxDevice);
            }
            catch (PortIsAlreadyInUseException ex)
            {
                // Each failure is logged with the device name, or an empty string when the name is
                // null, and leaves the device without a port rather than stopping recovery.
                MessageLogger<ValvanexDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port {vmuxDevice.PortConfig.PortName} is already in use");
                vmuxDevice.CommunicationPort = null;
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException from registration is reported as a port that does not
                // exist.
                MessageLogger<ValvanexDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port {vmuxDevice.PortConfig.PortName} does not exist ");
                vmuxDevice.CommunicationPort = null;
            }
            catch (Exception ex)
            {
                MessageLogger<ValvanexDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port Main Exception Handling");
                vmuxDevice.CommunicationPort = null;
            }
            
            // JSON parsing errors earlier in this method are not caught here. They reach the
            // caller, and no device is added.
            virtualMuxExecutor.AddDevices(vmuxDevice);


        }


    }
}
