/*
 * Runs the configuration screen of a BLE device. It places the config view in "DeviceDetailRegion"
 * and lists the device's existing channels in KnownChannels. It then starts an advertisement
 * watcher that appends newly seen channels and updates signal strength on listed ones. Toggling a
 * channel's IsAlreadyKnown moves the channel count, which drives the max-channel error text. Apply
 * stops discovery, disconnects, and rebuilds the device's channel list from the channels marked
 * known, giving them virtual channel numbers and adding companion channels. Cancel only stops
 * discovery and disconnects, and both then remove the view and raise the close event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Bluetooth.BluetoothLowEnergy;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
	/// <summary>
	/// Holds KnownChannels, which watcher callbacks read and the UI thread writes, so every access
	/// goes through _listLock.
	/// </summary>
	public sealed class BleWinViewModel : CommonConfigViewModel
	{
		#region fields

		private readonly IRegionManager _regionManager;

		private readonly IVirtualMuxExecutor _virtualMuxExecutor;

		private readonly IAppSettings _appSettings;

		/// <summary>
		/// Upper limit for counted channels, read once from MaxBtChannels when the full constructor
		/// runs.
		/// </summary>
		private readonly int _maxChannels;

		#endregion

		#region Private Variables

		/// <summary>
		/// Counted channels only: wrench angle channels and TestoSmart additional channels are left
		/// out in LoadKnownChannelsFromDevice, and later changes arrive through
		/// OnChannelIsAlreadyKnownChanged.
		/// </summary>
		private int _currentChannelCount;

		private BleWinAdvertisementWatcher? _watcher;
		/// <summary>
		/// Guards every read and write of KnownChannels; adds made on the dispatcher take it too.
		/// </summary>
		private readonly object _listLock = new object();
		private BleWinChannel? _selectedChannel;

		private int _virtualChannelNumber;
		private string? _errorMessage;
		private readonly ICommand _cancelCommand;
		private readonly ICommand _applyCommand;
		private BleWinDevice? _device;

		#endregion

		#region Constructor

		#region Constructors

		/// <summary>
		/// Wires every watcher event before anything can start discovery; discovery itself only
		/// starts from the other constructor, so this one alone leaves _device and _regionManager
		/// unset.
		/// </summary>
		public BleWinViewModel(IDeviceStringParseFactory deviceStringParseFactory, IEventAggregator eventAggregator) : base(eventAggregator)
		{
			//Init Watcher
			_watcher = new BleWinAdvertisementWatcher(deviceStringParseFactory);
			_watcher.DiscoveredDevice += DiscoveredKnownDevice;
			_watcher.DiscoveredNewDevice += DiscoveredNewDevice;
			_watcher.StartedDiscovering += StartedInformation;
			_watcher.StoppedDiscovering += StoppedInformation;
			_watcher.TimeoutDevice += DisconnectTimeout;

			Messages = new ObservableCollection<string>();
			_cancelCommand = new ActionCommand(OnCancelExecute, CancelCanExecute);
			_applyCommand = new ActionCommand(OnApplyExecute, ApplyCanExecute);
			KnownChannels = new ObservableCollection<BleWinChannel>();
		}

		public BleWinViewModel(IDevice device, IRegionManager regionManager, IVirtualMuxExecutor executor, IDeviceStringParseFactory deviceStringParseFactory,
			IAppSettings appSettings, IEventAggregator eventAggregator) : this(deviceStringParseFactory, eventAggregator)
		{
			//Init Ble Device
			_device = (BleWinDevice)device ?? throw new NullReferenceException(Resources.DeviceNullReference);
			//Init View Region
			_regionManager = regionManager ?? throw new NullReferenceException(Resources.RegionManagerNullReference);
			_virtualMuxExecutor = executor;
			_appSettings = appSettings;
			_maxChannels = _appSettings.MaxBtChannels;
			_virtualChannelNumber = _virtualMuxExecutor.VirtualChannels.Count;
			// LoadView needs _regionManager, and the known list is filled before discovery starts,
			// so DiscoveredNewDevice finds the device's own channels by Address and skips them.
			LoadView();
			LoadKnownChannelsFromDevice();
			// Discovery starts on a thread-pool task; the handlers lock the list and marshal adds
			// through the dispatcher, so they do not rely on the thread that raises the watcher
			// events.
			Task.Run(StartupTask);
		}

		#endregion

		#endregion

		#region Properties

		//Parent Device
		public BleWinDevice? Device
		{
			get => _device;
			private set => _device = value;
		}

		public int CurrentChannels
		{
			get => _currentChannelCount;
			set
			{
				_currentChannelCount = value;
				// With _maxChannels 4, raising the count to 4 shows the error and dropping it to 3
				// clears it; the check is >=, while ApplyCanExecute uses <=.
				ErrorMessage = _currentChannelCount >= _maxChannels ? MaxChannelsErrorMessage : string.Empty;
			}
		}

		public int VirtualChannelNumber
		{
			get => _virtualChannelNumber;
			set
			{
				_virtualChannelNumber = value;
				OnPropertyChanged("VirtualChannelNumber");
			}
		}

		public string MaxChannelsErrorMessage => Resources.MaxNumberOfInstrumentsReached;

		public string ErrorMessage
		{
			get => _errorMessage!;
			set
			{
				_errorMessage = value;
				OnPropertyChanged("ErrorMessage");
			}
		}

		public ICommand CancelCommand => _cancelCommand;
		public ICommand ApplyCommand => _applyCommand;

		public ObservableCollection<BleWinChannel>? KnownChannels { get; set; }

		public ObservableCollection<string>? Messages { get; set; }
		public BleWinChannel? SelectedChannel
		{
			get => _selectedChannel;
			set
			{
				// Assigning the same channel again raises no PropertyChanged.
				if (_selectedChannel == value)
				{
					return;
				}

				_selectedChannel = value;

				OnPropertyChanged("SelectedChannel");
			}
		}

		#endregion

		#region Methods

		private void DisconnectTimeout(BleWinChannel device)
		{
			LogMessage(Resources.DeviceTimeout + " " + device.DeviceName);
		}
		private void StoppedInformation()
		{
			LogMessage(Resources.StopSearchNewDevice + "!");
		}

		private void StartedInformation()
		{
			LogMessage(Resources.StartSearchNewDevice + " ...");
		}

		/// <summary>
		/// Receives channels the watcher reports as new and adds them only when no listed channel
		/// has the same Address.
		/// </summary>
		private void DiscoveredNewDevice(BleWinChannel device)
		{
			bool isNewDevice;

			lock (_listLock)
			{
				isNewDevice = KnownChannels!.Any(c => c.Address == device.Address) == false;
			}

			if (!isNewDevice)
			{
				return;
			}

			// Logs the advertisement time in UTC, formatted as HH:mm:ss.fff.
			LogMessage(string.Format("{0} {1:HH:mm:ss.fff} {2}: {3}", Resources.NewDeviceDetected,
				device.AdvertisementTime.UtcDateTime, Resources.Name, device.DeviceName));

			// Invoke blocks the watcher callback until the UI thread has added the channel, so the
			// bound collection only changes on the dispatcher thread.
			Application.Current.Dispatcher.Invoke(() =>
			{
				lock (_listLock)
				{
					KnownChannels!.Add(device);

					// Removing before adding keeps exactly one subscription if the same instance
					// is handled again.
					device.PropertyChanged -= OnChannelIsAlreadyKnownChanged;
					device.PropertyChanged += OnChannelIsAlreadyKnownChanged;
				}
			});
		}

		/// <summary>
		/// Copies the fresh signal strength onto the first listed channel with a matching Address;
		/// break stops after that one.
		/// </summary>
		private void DiscoveredKnownDevice(BleWinChannel device)
		{
			lock (_listLock)
			{
				foreach (var known in KnownChannels!.Where(c => c.Address == device.Address))
				{
					known.SignalStrengthInDb = device.SignalStrengthInDb;
					break;
				}
			}
		}

		/// <summary>
		/// Rebuilds the list from the device. IsAlreadyKnown is set before the handler is attached,
		/// so this load does not bump the counter a second time. Example: a wrench channel plus its
		/// angle channel yields two entries and a count of 1.
		/// </summary>
		private void LoadKnownChannelsFromDevice()
		{
			KnownChannels!.Clear();
			_currentChannelCount = 0;

			foreach (var channel in _device!.Channels)
			{
				//Do not count AngleChannels and TesoSmart Additional Channels
				if (channel is not BleHctWrenchAngleChannel && channel is not BleTestoSmartAdditionalChannel)
				{
					_currentChannelCount++;
				}


				// Throws InvalidCastException if the device holds a channel that is not a
				// BleWinChannel.
				var bleChannel = (BleWinChannel)channel;

				bleChannel.IsAlreadyKnown = true;

				KnownChannels.Add(bleChannel);

				//unsubscribe to avoid multiple instances of events
				bleChannel.PropertyChanged -= OnChannelIsAlreadyKnownChanged;
				bleChannel.PropertyChanged += OnChannelIsAlreadyKnownChanged;
			}

			// The count is written to the field directly above, so the error text is set once here
			// rather than through CurrentChannels.
			ErrorMessage = _currentChannelCount >= _maxChannels ? MaxChannelsErrorMessage : string.Empty;
		}

		/// <summary>
		/// Turns a check or uncheck of IsAlreadyKnown into a +1 or -1 on CurrentChannels. Angle
		/// channels are ignored, and so is any other property change.
		/// </summary>
		private void OnChannelIsAlreadyKnownChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (sender is not BleWinChannel bleChannel || bleChannel is BleHctWrenchAngleChannel)
			{
				return;
			}

			// Matches any property name that contains "IsAlreadyKnown".
			if (!e.PropertyName.Contains("IsAlreadyKnown"))
			{
				return;
			}

			if (bleChannel.IsAlreadyKnown)
			{
				CurrentChannels++;
			}
			else
			{
				CurrentChannels--;
			}
		}



		#endregion

		#region Command Methods

		#region ApplyCommand Methods

		/// <summary>
		/// With max 4, a count of 4 still enables Apply even though the error text shows; only 5 or
		/// more disables it.
		/// </summary>
		private bool ApplyCanExecute(object? o)
		{
			return CurrentChannels <= _maxChannels;
		}

		private void OnApplyExecute(object? obj)
		{
			// Discovery stops first, so no watcher callback changes KnownChannels while it is
			// enumerated below.
			_watcher!.StopDiscovering();

			foreach (var knownChannel in KnownChannels!.Where(c => c.IsAlive))
			{
				knownChannel.Disconnect();
			}

			// Exceptions from the device disconnect are swallowed, so Apply goes on to rebuild the
			// channels.
			try
			{
				_device!.Disconnect();
			}
			catch (Exception)
			{
			}

			// With an empty list the device's channels are left as they are.
			if (KnownChannels.Count > 0)
			{
				// Channels not marked IsAlreadyKnown are dropped. Angle and additional channels in
				// the list are skipped below and re-added through their parent channels.
				_device!.Channels.Clear();

				foreach (var channel in KnownChannels.Where(x => x.IsAlreadyKnown))
				{
					//Do not count AngleChannel and TestoSmart Additional Channels
					if (channel is not BleHctWrenchAngleChannel && channel is not BleTestoSmartAdditionalChannel)
					{
						// Zero counts as unassigned, and the executor is asked for a free number
						// with 1 passed as it stands.
						if (channel.VirtualChannelNumber == 0)
						{
							int virtualChannelNumber =
							   _virtualMuxExecutor.GetAvailableVirtualChannelNumber(channel, 1);

							// A negative number logs a warning and returns. By then the device's
							// channels are already cleared and partly rebuilt, Refresh is skipped
							// and the view stays open.
							if (virtualChannelNumber < 0)
							{
								MessageLogger<BleWinViewModel>.LogWarning(
								   "Available virtual channel number is lower than 0. Please check the highest assigned virtual channel number");
								return;
							}

							channel.VirtualChannelNumber = virtualChannelNumber;
						}

						channel.ParentDevice = _device;
						_device.AddNewChannel(channel);

						if (channel is BleHctWrenchBaseChannel hctWrenchChannel)
						{
							// The companion channel takes the parent's number plus one: a wrench
							// on 5 puts its angle channel on 6.
							hctWrenchChannel.AngleChannel.VirtualChannelNumber = hctWrenchChannel.VirtualChannelNumber + 1;
							hctWrenchChannel.AngleChannel.DeviceName = hctWrenchChannel.DeviceName + " " + Resources.AngleOfRotation;
							hctWrenchChannel.AngleChannel.IsActive = true;
							_device.AddNewChannel(hctWrenchChannel.AngleChannel);
						}

						if (channel is BleTestoSmartProbeChannel testoChannel && testoChannel.HasAdditionalChannel)
						{
							testoChannel.AdditionalChannel.VirtualChannelNumber = testoChannel.VirtualChannelNumber + 1;
							testoChannel.AdditionalChannel.DeviceName = testoChannel.DeviceName + " - ";
							testoChannel.AdditionalChannel.IsActive = true;
							_device.AddNewChannel(testoChannel.AdditionalChannel);
						}
					}
				}
				// Refresh runs once, after every channel has been added.
				_device.Refresh();
			}
			RemoveView();
			OnCloseActionEvent();
		}

		#endregion

		#region CancelCommand Methods

		private bool CancelCanExecute(object? b)
		{
			return true;
		}

		/// <summary>
		/// Leaves the device's channel list untouched, so IsAlreadyKnown toggles made in the view
		/// are not applied.
		/// </summary>
		private void OnCancelExecute(object? obj)
		{
			_watcher!.StopDiscovering();

			try
			{
				_device!.Disconnect();
			}
			catch (Exception)
			{
			}

			RemoveView();

			// Reset only after RemoveView has read it, so an outside-triggered cancel skips
			// reactivating BleWinView, while later cancels do not.
			IsOutSideEvent = false;

			OnCloseActionEvent();
		}

		#endregion

		#endregion

		#region View Methods

		/// <summary>
		///		Loads this view into the selected region of MainView
		/// </summary>
		private void LoadView()
		{
			var deviceDetailRegion = _regionManager.Regions["DeviceDetailRegion"];
			var deviceConfigView = BleViewFactory.GetView(deviceDetailRegion, "BleWinConfigView");
			if (deviceConfigView == null)
			{
				// Without the view, construction fails here.
				throw new NullReferenceException();
			}

			deviceConfigView.DataContext = this;
			deviceDetailRegion.Activate(deviceConfigView);
		}

		/// <summary>
		///		Closes that instance of this view in Main View
		/// </summary>
		private void RemoveView()
		{
			var activeRegion = _regionManager.Regions["DeviceDetailRegion"];
			var view = BleViewFactory.GetView(activeRegion, "BleWinConfigView");
			if (view == null)
			{
				return;
			}

			activeRegion.Remove(view);
			// An outside event leaves the region without activating BleWinView.
			if (IsOutSideEvent)
			{
				return;
			}

			var bleView = BleViewFactory.GetView(activeRegion, "BleWinView");
			activeRegion.Activate(bleView);
		}

		#endregion

		#region Logging

		private void LogMessage(string message)
		{
			// BeginInvoke queues the insert without blocking the caller; index 0 keeps the newest
			// message on top, and the timestamp is taken when the dispatcher runs it.
			Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
			{
				Messages!.Insert(0, $"{DateTime.UtcNow:HH:mm:ss.fff} => {message}");
			}));
		}

		#endregion

		#region Actions and Events

		#region Overrides

		protected override void DeviceSelectionMessageChanged(IDevice device)
		{
			// Reselecting this same device (same Guid) is ignored; any other selection cancels as
			// an outside event.
			if (_device!.Guid == device.Guid)
			{
				return;
			}
			IsOutSideEvent = true;
			OnCancelExecute(null);
		}

		protected override void VirtualMuxPortStateChanged(bool state)
		{
			// Only a true state closes the screen; false is ignored.
			if (state == false)
			{
				return;
			}
			IsOutSideEvent = true;
			OnCancelExecute(null);
		}

		#endregion


		#endregion

		#region Tasks

		/// <summary>
		/// Run through Task.Run from the full constructor.
		/// </summary>
		private void StartupTask()
		{
			_watcher!.StartDiscovering();
		}
		#endregion
	}
}
