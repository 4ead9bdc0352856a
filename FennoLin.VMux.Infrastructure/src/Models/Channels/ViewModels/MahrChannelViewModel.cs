/*
 * Wraps a MahrChannel for a settings-and-connect UI. Each settings property raises change
 * notification and copies its value into the channel. ConnectCommand initializes the channel once
 * with the current settings, then toggles between connect and disconnect and attaches or detaches
 * the data and alive handlers. Incoming data goes through the parent device's parser and is shown
 * to three decimals. Alive changes are marshalled to the dispatcher, and Dispose detaches both
 * handlers and disconnects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
	public class MahrChannelViewModel : CommonNotification
	{
		#region fields

		/// <summary>
		///		MahrViewModel is the IChannel ViewModel for all Mahr Instruments
		/// </summary>
		private readonly MahrChannel _mahrChannel;

		private string _imageSource;
		private Action _selectionChangedEvent;

		#endregion

		#region Properties

		/// <summary>
		///		Mahr Channel object of type IChannel
		/// </summary>
		public MahrChannel MahrChannel => _mahrChannel;
		/// <summary>
		///		Image Pathname string
		/// </summary>
		public string ImageSource
		{
			get => _imageSource;
			set => _imageSource = value;
		}
		/// <summary>
		/// Add and remove swap the delegate with a CompareExchange loop, so concurrent subscribers
		/// do not overwrite each other's changes without a lock.
		/// </summary>
		public event Action SelectionChangedEvent
		{
			add
			{
				var handler = _selectionChangedEvent;
				Action handler2;
				do
				{
					handler2 = handler;
					var handler3 = (Action)Delegate.Combine(handler2, value);
					// CompareExchange returns the value it found; if another thread changed the
					// delegate in between, the loop retries with that value.
					handler = System.Threading.Interlocked.CompareExchange(ref _selectionChangedEvent, handler3, handler2);
				}
				while ((object)handler != handler2);
			}
			remove
			{
				var handler = _selectionChangedEvent;
				Action handler2;
				do
				{
					handler2 = handler;
					var handler3 = (Action)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _selectionChangedEvent, handler3, handler2);
				}
				while ((object)handler != handler2);
			}
		}
		/// <summary>
		/// Each of these returns every value of its enum, enumerated again on every read.
		/// </summary>
		public IEnumerable<MahrDeviceType> MahrDeviceTypes =>
			Enum.GetValues(typeof(MahrDeviceType)).Cast<MahrDeviceType>();
		public IEnumerable<ChannelFreq> ChannelFreqs => Enum.GetValues(typeof(ChannelFreq)).Cast<ChannelFreq>();
		public IEnumerable<EcoMode> EcoModes => Enum.GetValues(typeof(EcoMode)).Cast<EcoMode>();
		public IEnumerable<Unit> MeasureUnits => Enum.GetValues(typeof(Unit)).Cast<Unit>();

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");
				// SelectionChangedEvent fires on every assignment, even when the value is
				// unchanged.
				OnSelectionChangedEvent();
			}
		}

		public string Description => MahrChannel.DeviceName;

		public bool IsAlive
		{
			get => _isAlive;
			private set
			{
				_isAlive = value;
				OnPropertyChanged("IsAlive");
			}
		}

		public bool IsConnected
		{
			get => _isConnected;
			set
			{
				_isConnected = value;
				OnPropertyChanged("IsConnected");
			}
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				_errorMessage = value;
				OnPropertyChanged("ErrorMessage");
			}
		}

		public ChannelFreq ChannelFreq
		{
			get => _channelFreq;
			set
			{
				_channelFreq = value;
				OnPropertyChanged("ChannelFreq");
				// The value reaches the channel only after the UI is notified; the other setting
				// setters below follow the same order.
				MahrChannel.ChannelFreq = _channelFreq; ;
			}
		}

		public EcoMode EcoMode
		{
			get => _ecoMode;
			set
			{
				_ecoMode = value;
				OnPropertyChanged("EcoMode");
				MahrChannel.EcoMode = _ecoMode;
			}
		}

		public string? Measurement
		{
			get => _measurementString;
			set
			{
				_measurementString = value;
				OnPropertyChanged("Measurement");
			}
		}

		public Unit MeasureUnit
		{
			get => _unit;
			set
			{
				_unit = value;
				OnPropertyChanged("MeasureUnit");
				MahrChannel.MeasureUnit = _unit;
			}
		}

		public int DelayInMilliseconds
		{
			get => _delayMs;
			set
			{
				_delayMs = value;
				OnPropertyChanged("DelayInMilliseconds");
				MahrChannel.DelayInMilliseconds = _delayMs;
			}
		}

		public ushort PairingNumber
		{
			get => _pairingNr;
			set
			{
				_pairingNr = value;
				OnPropertyChanged("PairingNumber");
				MahrChannel.PairingNumber = _pairingNr;
			}
		}

		public string SerialNumber
		{
			get => _serialNr;
			set
			{
				_serialNr = value;
				OnPropertyChanged("SerialNumber");
				MahrChannel.SerialNumber = _serialNr;
			}
		}

		public bool IsInitialized
		{
			get => _isInitialized;
			set
			{
				_isInitialized = value;
				OnPropertyChanged("IsInitialized");
			}
		}

		public ICommand? ConnectCommand => _connectCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Only the channel and the command are set; every setting field starts at its default (0,
		/// false or null) until the UI writes it.
		/// </summary>
		public MahrChannelViewModel(MahrChannel mahrChannel)
		{
			_mahrChannel = mahrChannel;
			_connectCommand = new ActionCommand(OnConnectExecute, ConnectCanExecute);
		}

		#endregion

		#region Methods

		private bool ConnectCanExecute(object? b)
		{
			// Enables connecting only for pairing numbers 10000 through 65534: 9999 and 65535 both
			// fail.
			return PairingNumber > 9999 & PairingNumber < 65535;
		}

		private void OnConnectExecute(object? obj)
		{
			ErrorMessage = string.Empty;

			// Initialization runs only once. On an exception IsInitialized stays false, the error
			// is shown, and the next press tries again.
			if (!IsInitialized)
			{
				try
				{
					MahrChannel.ChannelNumber = MahrChannel.GetChannelNumber();
					MahrChannel.ChannelFreq = ChannelFreq;
					MahrChannel.DelayInMilliseconds = DelayInMilliseconds;
					MahrChannel.EcoMode = EcoMode;
					MahrChannel.PairingNumber = PairingNumber;
					MahrChannel.SerialNumber = SerialNumber;
					MahrChannel.InitializeChannel();
					IsInitialized = true;
				}
				catch (Exception ex)
				{
					ErrorMessage = ex.Message;
					MessageLogger<MahrChannelViewModel>.LogError(ex,
					   "On Connect Execute Exception handling Device " + MahrChannel?.DeviceName + " ");
					return;
				}
			}

			// IsConnected decides the direction: connected detaches handlers and disconnects,
			// otherwise handlers are attached before Connect so early events are caught.
			if (IsConnected)
			{
				MahrChannel.DataReceivedEvent -= DataChanged;
				MahrChannel.IsAliveChangedEvent -= AliveChanged;
				MahrChannel.Disconnect();
				IsConnected = false;
				IsAlive = false;
			}
			else
			{
				MahrChannel.IsAliveChangedEvent -= AliveChanged;
				MahrChannel.IsAliveChangedEvent += AliveChanged;
				MahrChannel.DataReceivedEvent += DataChanged;

				MahrChannel.Connect();
				IsConnected = true;
			}
		}

		private void DataChanged(object? sender, string data)
		{
			// The parser output is read with invariant culture, so "12.5" shows as "12.500"; text
			// that does not parse leaves Measurement unchanged.
			if (double.TryParse(((IConnect)MahrChannel.ParentDevice!).Parser!.Parse(null, data), NumberStyles.Any, CultureInfo.InvariantCulture, out var measurement))
			{
				Measurement = measurement.ToString("F3");
			}
		}

		private void AliveChanged(object? o, bool b)
		{
			// InvokeAsync posts the change to the UI thread without blocking the channel that
			// raised it.
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				IsAlive = b;
			});
		}

		public override void Dispose()
		{
			// Runs whether or not the channel was ever connected.
			MahrChannel.DataReceivedEvent -= DataChanged;
			MahrChannel.IsAliveChangedEvent -= AliveChanged;
			MahrChannel.Disconnect();
		}

		protected virtual void OnSelectionChangedEvent()
		{
			// Does nothing when there are no subscribers.
			_selectionChangedEvent?.Invoke();
		}

		#endregion

		#region fields

		private bool _isSelected;
		private bool _isAlive;
		private bool _isConnected;
		private string? _errorMessage;
		private ChannelFreq _channelFreq;
		private EcoMode _ecoMode;
		private string? _measurementString;
		private int _delayMs;
		private ushort _pairingNr;
		private string? _serialNr;
		private bool _isInitialized;
		private Unit _unit;
		private readonly ICommand? _connectCommand;

		#endregion
	}
}
