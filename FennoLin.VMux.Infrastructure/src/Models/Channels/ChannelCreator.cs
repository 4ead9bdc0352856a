/*
 * Builds channels and configuration view models for a device, choosing the path by the device's
 * parser type and using only the services injected through the constructor.
 * AddNewChannelByDeviceType fills a Valvanex or Fischer channel in place, numbering it from the
 * device's current channel count and the executor's virtual channel count. For Mahr, TesaTwin,
 * BleWin and USB devices it passes the device to CreateNewChannelByDeviceType, which builds a
 * configuration view model instead of a channel. After any handled type it publishes the
 * executor's output protocol type. SetDeviceConfigViewModel does the same view-model step for
 * device setup, which only Valvanex has.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Core;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels.ViewModels;
using FennoLin.VMux.Infrastructure.Models.Devices.ViewModels;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using System;
using Microsoft.Practices.Unity;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// Keeps no state besides the injected services; each call works only on the device passed in.
    /// </summary>
    public class ChannelCreator : IChannelCreator
    {
        private readonly IVirtualMuxExecutor _executor;
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        private readonly IRegionManager _regionManager;
        private readonly IDeviceStringParseFactory _factory;
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private readonly IViewService _viewService;

        public ChannelCreator(IVirtualMuxExecutor executor, IUnityContainer container, IEventAggregator eventAggregator, IDialogService dialogService, IRegionManager regionManager, IDeviceStringParseFactory deviceStringParseFactory, IPortFactory portFactory, IAppSettings appSettings, IViewService viewService)
        {
            _executor = executor;
            _container = container;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _regionManager = regionManager;
            _factory = deviceStringParseFactory;
            _portFactory = portFactory;
            _appSettings = appSettings;
            _viewService = viewService;
        }

        /// <summary>
        /// Virtual Channel creator depends on device type
        /// </summary>
        /// <param name="device"></param>
        public void AddNewChannelByDeviceType(IDevice device)
        {
            // A null device returns before anything is published.
            if (device == null)
                return;

            switch (device.DeviceType)
            {
                case ParserTypes.Valvanex:
                    {
                        // All numbers come from counts read before the add, so a device with 3
                        // channels while the executor holds 7 virtual channels gets ChannelNumber
                        // 4, TelegramString "04" and VirtualChannelNumber 8; D2 only pads to two
                        // digits, so channel 12 gives "12". The initializer sets IsActive before
                        // CanEnableDisable and ParentDevice, so the Connect run by the IsActive
                        // setter sees CanEnableDisable false and no parent: it logs a warning and
                        // attaches no port handler.
                        ValvanexChannel addChannel = new ValvanexChannel()
                        {
                            ChannelNumber = device.Channels.Count + 1,
                            DeviceName = $"{Resources.Channel} {device.Channels.Count + 1}",
                            TelegramString = $"{device.Channels.Count + 1:D2}",
                            VirtualChannelNumber = _executor.VirtualChannels.Count + 1,
                            IsActive = true,
                            CanEnableDisable = true,
                            ParentDevice = device
                        };
                        device.AddNewChannel(addChannel);
                        break;
                    }
                case ParserTypes.Fischer:
                    {
                        // No ParentDevice or TelegramString is set here, unlike the Valvanex
                        // channel.
                        FischerChannel addChannel = new FischerChannel()
                        {
                            ChannelNumber = device.Channels.Count + 1,
                            DeviceName = $"{Resources.Channel} {device.Channels.Count + 1}",
                            VirtualChannelNumber = _executor.VirtualChannels.Count + 1,
                            IsActive = true
                        };
                        device.AddNewChannel(addChannel);
                        break;
                    }
                case ParserTypes.Mahr:
                case ParserTypes.TesaTwin:
                case ParserTypes.BleWin:
                case ParserTypes.UsbDevice:
                    // No channel is added for these types here; a configuration view model is
                    // built instead.
                    CreateNewChannelByDeviceType(device);
                    break;
                // The position of default does not matter: Dummy is still matched below and does
                // nothing. An unlisted type throws before the event is published.
                default:
                    throw new ArgumentOutOfRangeException();
                case ParserTypes.Dummy:
                    break;
            }

            // Runs for Dummy as well, and for the view-model types before any channel has been
            // added.
            _eventAggregator.GetEvent<OutputProtocolMessageEvent>().Publish(_executor.OutputProtocolType);
        }

        /// <summary>
        /// Create New Channel from channel configview
        /// </summary>
        /// <param name="device"></param>
        private void CreateNewChannelByDeviceType(IDevice device)
        {
            switch (device.DeviceType)
            {
                case ParserTypes.Mahr:
                    {
                        // This class keeps no reference to the view model; the lambda disposes it
                        // when it raises CloseActionEvent.
                        var mahrChoiceViewModel = new MahrDeviceChoiceViewModel(device, _regionManager, _executor, _dialogService, _container, _eventAggregator);
                        mahrChoiceViewModel.CloseActionEvent += () => mahrChoiceViewModel.Dispose();
                        break;
                    }
                case ParserTypes.TesaTwin:
                    {
                        var tesaTwinConfigViewModel = new TesaTwinConfigViewModel(device, _regionManager, _executor, _eventAggregator);
                        tesaTwinConfigViewModel.CloseActionEvent += () => tesaTwinConfigViewModel.Dispose();
                        break;
                    }
                case ParserTypes.BleWin:
                    {
                        var bleWinViewModel = new BleWinViewModel(device, _regionManager, _executor, _factory, _appSettings, _eventAggregator);
                        bleWinViewModel.CloseActionEvent += () => bleWinViewModel.Dispose();
                        break;
                    }
                case ParserTypes.UsbDevice:
                    {
                        var usbconfigViewModel = new UsbConfigViewModel(device, _regionManager, _executor, _portFactory, _factory, _appSettings, _eventAggregator);
                        usbconfigViewModel.CloseActionEvent += () => usbconfigViewModel.Dispose();
                        break;
                    }
                    
                // Types not named here, and not handled above, throw with the offending value
                // attached.
                default:
                    throw new ArgumentOutOfRangeException(nameof(device.DeviceType), device.DeviceType, null);
                // These types are already handled by the caller or need no view model, so nothing
                // is done.
                case ParserTypes.Dummy:
                case ParserTypes.Valvanex:
                case ParserTypes.Fischer:
                    break;
            }
        }

        /// <summary>
        /// Only Valvanex has a device setup dialog; all other known types are ignored and an
        /// unknown value throws.
        /// </summary>
        public void SetDeviceConfigViewModel(IDevice device)
        {
            // There is no null check, so a null device throws NullReferenceException here.
            switch (device.DeviceType)
            {
                case ParserTypes.Valvanex:
                    {
                        // As with the channel view models, nothing holds this beyond its own close
                        // handler, which disposes it.
                        var valvanexConfigView = new ValvanexDeviceConfigViewModel(device, _appSettings, _portFactory, _viewService,_eventAggregator);
                        valvanexConfigView.CloseActionEvent += () => valvanexConfigView.Dispose();
                        break;
                    }
                default:
                    // Any type not named below throws; the named ones fall through to a no-op.
                    throw new ArgumentOutOfRangeException();
                case ParserTypes.Dummy:
                case ParserTypes.Fischer:
                case ParserTypes.Mahr:
                case ParserTypes.TesaTwin:
                case ParserTypes.Mercury:
                case ParserTypes.Resi4:
                case ParserTypes.DE2D:
                case ParserTypes.IDC_V25Pl:
                case ParserTypes.Tronic5200:
                case ParserTypes.BleWin:
                case ParserTypes.UsbDevice:
                case ParserTypes.Unset:
                    break;
            }
        }
    }
}
