/*
 * Mirrors the executor's device list into a bindable collection, publishes the user's device
 * selection to other view models, and keeps the "DeviceDetailRegion" showing the view that matches
 * the selected device's type. Devices are only removed by asking the executor. The removal then
 * comes back through the executor's CollectionChanged event, which updates the mirrored collection
 * on the WPF dispatcher. The port-open flag from the executor is cached and blocks both removal
 * commands while a port is open. Dispose detaches the collection handler only.
 */
namespace FennoLin.VMux.Desktop.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using FennoLin.Common.HelperClasses;
    using FennoLin.VMux.Core;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop.Helper;
    using FennoLin.VMux.Infrastructure.Common;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
    using GongSolutions.Wpf.DragDrop;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using System.Windows.Input;

    public class DeviceCollectionViewModel : CommonNotification, IDeviceCollectionViewModel
    {
        private readonly IDeviceViewHelper _deviceViewHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        /// <summary>
        /// Set only by the executor's PortOpenChanged event and false until the first one arrives,
        /// so both removal commands start enabled.
        /// </summary>
        private bool _isPortOpen;

        public DeviceCollectionViewModel(IVirtualMuxExecutor virtualMuxExecutor, IEventAggregator eventAggregator, IRegionManager regionManager, IDeviceViewHelper deviceViewHelper, IDropTarget deviceDropTarget)
        {
            _virtualMuxExecutor = virtualMuxExecutor;
            _eventAggregator = eventAggregator;
            _regionManager = regionManager;
            _deviceViewHelper = deviceViewHelper;
            _deviceDropHandler = deviceDropTarget;
            Initialize();
        }

        private IDropTarget _deviceDropHandler;
        public IDropTarget DeviceDropHandler
        {
            // If the constructor received null, a DeviceDropHandler is created on the first read
            // and kept for later reads.
            get => _deviceDropHandler ?? (_deviceDropHandler = new DeviceDropHandler());
            set
            {
                _deviceDropHandler = value;
                OnPropertyChanged(nameof(DeviceDropHandler));
            }
        }

        private IDevice _selectedDevice;
        public IDevice SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                _selectedDevice = value;
                // A null selection raises no change notification and publishes nothing, but
                // SelectDeviceUiChange still runs and empties the detail region.
                if (_selectedDevice != null)
                {
                    OnPropertyChanged(nameof(SelectedDevice));
                    _eventAggregator.GetEvent<DeviceSelectionMessage>().Publish(_selectedDevice);
                }
                SelectDeviceUiChange(value);
            }
        }

        public ICommand RemoveDeviceCommand { get; private set; }
        public ActionCommand DeleteKeyCommand { get; private set; }
        public ObservableCollection<IDevice> DeviceCollection { get; private set; }

        #region Initial

        private void Initialize()
        {
            // Copies the executor's current devices once; every later change reaches this copy
            // only through DevicesCollectionChanged.
            DeviceCollection = new ObservableCollection<IDevice>(_virtualMuxExecutor.Devices);

            _virtualMuxExecutor.Devices.CollectionChanged += DevicesCollectionChanged;
            _virtualMuxExecutor.PortOpenChanged += OnVirtualMuxExecutor_PortOpenChanged;

            RemoveDeviceCommand = new ActionCommand(OnExecuteRemoveDeviceCommand, OnCanExecuteRemoveDeviceCommand);
            DeleteKeyCommand = new ActionCommand(OnExecuteDeleteKeyCommand, OnCanExecuteDeleteKeyCommand);
        }
        #endregion

        #region Command Actions
        private void OnExecuteDeleteKeyCommand(object obj)
        {
            // The view is removed first because ShowBlankDeviceDetailView reads
            // SelectedDevice.DeviceType, and the CanExecute check guarantees SelectedDevice is not
            // null here.
            ShowBlankDeviceDetailView();
            _virtualMuxExecutor.RemoveDevice(SelectedDevice);
        }

        private bool OnCanExecuteDeleteKeyCommand(object obj)
        {
            // Deletion needs a selection and is refused while a port is open.
            return DeviceCollection != null && SelectedDevice != null && !_isPortOpen;
        }


        private void OnVirtualMuxExecutor_PortOpenChanged(object sender, bool e) => _isPortOpen = e;

        private async void DevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // WPF lets a bound ObservableCollection be changed only on its dispatcher thread, so
            // each change is applied inside the dispatcher delegate.
            await Application.Current.Dispatcher.InvokeAsync((() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var newItem in e.NewItems)
                        {
                            DeviceCollection.Add((IDevice)newItem);
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var oldItem in e.OldItems)
                        {
                            DeviceCollection.Remove((IDevice)oldItem);
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset empties the mirror without re-reading the executor's list.
                        DeviceCollection.Clear();
                        break;
                    case NotifyCollectionChangedAction.Replace:
                    // Replace and Move are ignored, so the mirror keeps its old items and order
                    // for these actions.
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        // An exception thrown here surfaces from the await inside an async void
                        // handler rather than to whoever raised the event.
                        throw new ArgumentOutOfRangeException();
                }
            }));
        }
        #endregion

        #region Command Actions

        private bool OnCanExecuteRemoveDeviceCommand(object obj)
        {
            return DeviceCollection != null && SelectedDevice != null && !_isPortOpen;
        }

        private void OnExecuteRemoveDeviceCommand(object obj)
        {
            ShowBlankDeviceDetailView();

            _virtualMuxExecutor.RemoveDevice(SelectedDevice);
        }
        #endregion

        #region DevicePatternViewRegion

        private void ShowBlankDeviceDetailView()
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            // Gets the view for the selected device's type from the helper and removes it from the
            // region, leaving the detail area blank.
            var activeView = _deviceViewHelper.GetView(SelectedDevice.DeviceType);
            region.Remove(activeView);
        }

        private void SelectDeviceUiChange(IDevice device)
        { 
            var region = _regionManager.Regions["DeviceDetailRegion"];

            // Only the first active view is deactivated and removed before the new one is
            // activated; a null device stops after the clearing step.
            var activeView = region.ActiveViews.FirstOrDefault();
            if (activeView != null)
            {
                region.Deactivate(activeView);
                region.Remove(activeView);
            }

            if(device == null)
                return;

            var detailView = _deviceViewHelper.GetView(device.DeviceType);
            region.Activate(detailView);
        }
        #endregion

        public override void Dispose()
        {
            // The null checks let Dispose run even if the executor or its Devices list is missing.
            if (_virtualMuxExecutor?.Devices != null)
            {
                _virtualMuxExecutor.Devices.CollectionChanged -= DevicesCollectionChanged;
            }
        }
    }
}
