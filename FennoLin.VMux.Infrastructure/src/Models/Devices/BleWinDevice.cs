/*
 * Manages the computer's built-in Bluetooth adapter as one device whose channels are BLE sensors.
 * Initialize checks for an adapter, registers a communication port, sets up the channels and
 * subscribes to port-state events. Connect wires the channel events and starts an active
 * advertisement watcher. When an advertisement comes from the address of an active channel that is
 * not alive, that channel is connected. The watcher is restarted or stopped as channels change
 * their alive state. Disconnect and Dispose undo this wiring, and channelWatchingList, guarded by
 * sync, is the state the watcher callbacks share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Properties;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using FennoLin.VMux.Core;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public sealed partial class BleWinDevice : DeviceBase
    {
        /// <summary>
        /// Both millisecond values come from app settings and are turned into TimeSpans only when
        /// the watcher is first built in StartWatching.
        /// </summary>
        private readonly int _samplingInterval;
        private readonly int _outOfRangeTimeoutMs;

        /// <summary>
        /// Signal-strength thresholds in dBm, handed to the watcher's SignalStrengthFilter.
        /// </summary>
        private readonly short _outThreshold;

        private readonly short _inRangeThreshold;

        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Guards channelWatchingList, which watcher callbacks and channel alive-state events can
        /// reach from different threads.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Created lazily on the first StartWatching and reused afterwards, so its handlers are
        /// attached only once.
        /// </summary>
        private BluetoothLEAdvertisementWatcher m_watcher;

        /// <summary>
        /// A copy of the BleWinChannel entries in Channels, rebuilt on each StartWatching; a
        /// channel added later is not matched until the next rebuild.
        /// </summary>
        private readonly List<BleWinChannel> channelWatchingList = new List<BleWinChannel>();
        public BleWinDevice(IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory,
            IAppSettings appSettings,
            IEventAggregator eventAggregator)
        {
            _portFactory = portFactory;
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;
            DeviceType = ParserTypes.BleWin;
            MainDeviceType = MainDeviceTypes.BlueWin;
            DeviceName = "Bluetooth";
            Description = "Bluetooth";
            _samplingInterval = _appSettings.SamplingInterval;
            _outOfRangeTimeoutMs = _appSettings.OutOfRangeTimeout;
            _outThreshold = _appSettings.OutRangeThresholdInDBm;
            _inRangeThreshold = _appSettings.InRangeThresholdInDBm;

            Channels = new ObservableCollection<object>();
            Parser = deviceStringParseFactory.GetParserByParserType(DeviceType);
            // Initialize is async void, so the constructor returns before the adapter lookup and
            // port registration have finished.
            Initialize();
        }

        /// <summary>
        /// Gets IsConnected from whether the adapter supports the central role; with no adapter it
        /// only renames the device and stops before any port or channel work.
        /// </summary>
        public override async void Initialize()
        {
            IsConnected = false;
            var adapter = await BluetoothAdapter.GetDefaultAsync().AsTask();
            if (adapter == null)
            {
                MessageLogger<BleWinDevice>.LogWarning(
                    "Can not get access to integrated bluetooth adapter. Is Bluetooth enabled?");
                DeviceName = "Integrated Bluetooth can not get access!";
                Description = DeviceName;
                return;
            }

            // init connection
            if (CommunicationPort == null)
                try
                {
                    // If a port for this device can't be registered, both catches log and return,
                    // leaving IsConnected false and the channels uninitialized.
                    CommunicationPort = _portFactory.RegisterCommunicationPortByDevice(this);
                }
                catch (OneDeviceInstanceOnlyException ex)
                {
                    MessageLogger<BleWinDevice>.LogError(ex, "Initialize", DeviceName,
                        "OneDeviceInstanceOnlyException ");
                    return;
                }
                catch (Exception ex)
                {
                    MessageLogger<BleWinDevice>.LogError(ex, "Initialize", DeviceName, "Main Exception Handler");
                    return;
                }

            CommunicationPort?.InitializePort();
            IsConnected = adapter.IsCentralRoleSupported;

            DeviceName = "Bluetooth";
            Description = DeviceName;
            // ToList takes a copy first, because removing items from the ObservableCollection
            // while enumerating it directly would throw.
            foreach (var channel in Channels.Cast<BleWinChannel>()
                         .Where(channel => channel.DeviceName.Contains(Resources.AngleOfRotation)).ToList())
            {
                Channels.Remove(channel);
            }

            // Runs after the angle-of-rotation channels are removed, so
            // AddTighteningChannelToDevice is called for each wrench channel on a list without
            // them.
            InitializeChannels();

            // Unsubscribing before subscribing keeps one handler when Initialize runs more than
            // once.
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);
            MessageLogger<BleWinDevice>.Log("BleWinDevice initialized");
        }

        /// <summary>
        /// Cast&lt;BleWinChannel&gt; throws InvalidCastException if Channels holds any other type.
        /// </summary>
        protected override void InitializeChannels()
        {
            if (Channels == null)
            {
                Channels = new ObservableCollection<object>();
            }


            // Wrench and probe channels are collected here and handled after the loop, so anything
            // they add to this device doesn't change Channels while it is being enumerated.
            List<BleHctWrenchBaseChannel> hctWrenchChannels = new List<BleHctWrenchBaseChannel>();
            List<BleTestoSmartProbeChannel> testoChannels = new List<BleTestoSmartProbeChannel>();

            foreach (var c in Channels.Cast<BleWinChannel>())
            {
                c.InitializeChannel();

                if (c is BleHctWrenchBaseChannel hct)
                {
                    hctWrenchChannels.Add(hct);
                }

                if (!(c is BleTestoSmartProbeChannel testoSmartProbeChannel))
                {
                    continue;
                }

                // Only probes that report an additional channel get it added; other probes are
                // skipped.
                if (testoSmartProbeChannel.HasAdditionalChannel)
                {
                    testoChannels.Add(testoSmartProbeChannel);
                }
            }

            foreach (var channel in hctWrenchChannels)
            {
                channel.AddTighteningChannelToDevice(this);
            }

            foreach (var channel in testoChannels)
            {
                channel.AddAdditionalChannelToDevice(this);
            }
            
            OnDeviceChannelsChanged();
        }

        public override void Connect()
        {
            if (CommunicationPort == null)
            {
                // Called before Initialize has registered a port, Connect throws here.
                throw new NullReferenceException("Communication port can not be null!");
            }

            if (!IsConnected)
            {
                DeviceName = "Integrated Bluetooth can not get access!";
                Description = DeviceName;
            }

            DeviceName = "Bluetooth";
            Description = DeviceName;
            // The same remove-then-add pattern below keeps repeated Connect calls from attaching a
            // handler twice.
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.Connect();

            foreach (var c in Channels.Cast<BleWinChannel>())
            {
                c.DataReceivedEvent -= OnChannelDataReceived;
                c.DataReceivedEvent += OnChannelDataReceived;
                c.IsAliveChangedEvent -= OnChannelIsAliveChanged;
                c.IsAliveChangedEvent += OnChannelIsAliveChanged;
            }

            // Watching starts after the channel handlers are attached, so alive-state changes
            // caused by connections it triggers are handled.
            StartWatching();
        }

        /// <summary>
        /// The flag is set when any watched channel is not alive. For example, with three watched
        /// channels of which one is not alive, watching restarts (rebuilding the list). When all
        /// three are alive, the watcher is stopped. StartWatching takes sync again inside this
        /// lock, which Monitor allows on the same thread.
        /// </summary>
        private void OnChannelIsAliveChanged(object sender, bool isAlive)
        {
            lock (sync)
            {
                if (!(sender is BleWinChannel channel))
                {
                    return;
                }

                var allChannelsAreOutOfReach = false;
                foreach (var element in channelWatchingList.Where(winChannel => !winChannel.IsAlive))
                {
                    allChannelsAreOutOfReach = true;
                }

                if (allChannelsAreOutOfReach)
                {
                    StartWatching();
                }
                else
                {
                    Stop();
                }
            }
        }

        private void StartWatching()
        {
            lock (sync)
            {
                channelWatchingList.Clear();
                // OfType skips entries that are not BleWinChannel instead of throwing.
                channelWatchingList.AddRange(Channels.OfType<BleWinChannel>());
            }

            if (m_watcher == null)
            {
                // Active scanning asks devices for scan responses as well as advertisements.
                m_watcher = new BluetoothLEAdvertisementWatcher { ScanningMode = BluetoothLEScanningMode.Active };
                m_watcher.SignalStrengthFilter.InRangeThresholdInDBm = _inRangeThreshold;
                m_watcher.SignalStrengthFilter.OutOfRangeThresholdInDBm = _outThreshold;
                m_watcher.SignalStrengthFilter.OutOfRangeTimeout = TimeSpan.FromMilliseconds(_outOfRangeTimeoutMs);
                m_watcher.SignalStrengthFilter.SamplingInterval = TimeSpan.FromMilliseconds(_samplingInterval);
                m_watcher.Received += Watcher_Received;
                m_watcher.Stopped += m_Watcher_Stopped;
            }

            m_watcher.Start();
        }

        private void Stop()
        {
            m_watcher?.Stop();
        }

        private void m_Watcher_Stopped(BluetoothLEAdvertisementWatcher sender,
            BluetoothLEAdvertisementWatcherStoppedEventArgs args)
        {
            // Events from any watcher other than the current m_watcher are ignored.
            if (sender != m_watcher)
            {
                return;
            }

            // An Aborted status is logged as ErrorMessage; any other stop is logged as
            // StatusMessage.
            var notifyType = sender.Status == BluetoothLEAdvertisementWatcherStatus.Aborted
                ? NotifyType.ErrorMessage
                : NotifyType.StatusMessage;
            MessageLogger<BleWinDevice>.LogVerbose(
                $"Device watcher {m_watcher?.GetHashCode()} stopped watching. Watcher state : {notifyType}");
        }

        /// <summary>
        /// Finds a channel whose Address equals the advertisement's BluetoothAddress and that is
        /// active but not alive. If several match, the foreach leaves the last one in the list as
        /// candidate. An advertisement with no match returns inside the lock and nothing is
        /// connected.
        /// </summary>
        private async void Watcher_Received(BluetoothLEAdvertisementWatcher sender,
            BluetoothLEAdvertisementReceivedEventArgs args)
        {
            if (sender != m_watcher)
            {
                return;
            }

            BleWinChannel candidate = null;
            lock (sync)
            {

                    foreach (var ch in channelWatchingList.Where(ch => ch.Address == args.BluetoothAddress && ch.IsActive && !ch.IsAlive))
                    {
                        candidate = ch;
                    }

                    if (candidate == null)
                    {
                        return;
                    }
            }

            MessageLogger<BleWinDevice>.LogVerbose(
                $"Device watcher {m_watcher?.GetHashCode()} try connect known channel {candidate.DeviceName} RSSI: {args.RawSignalStrengthInDBm}");
            // Awaited outside sync so that a slow connection does not block OnChannelIsAliveChanged or
            // other advertisements.
            await candidate.ConnectAsync();
        }

        /// <summary>
        /// With extended messages on, a channel's serial number is appended after a space. For
        /// example, "12.5" from a channel with serial "A7" becomes "12.5 A7".
        /// </summary>
        private void OnChannelDataReceived(object sender, string e)
        {
            var extendedMessage = _appSettings.IsMessageExtended;
            if (extendedMessage)
            {
                if (sender is IChannel channel)
                {
                    e = e + " " + channel.SerialNumber;
                }
            }

            OnDataReceived(e);
        }

        public override void Disconnect()
        {
            // The watcher is stopped first so no advertisement starts a channel connection while
            // the port and channels are torn down.
            Stop();
            CommunicationPort.Disconnect();
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;

            foreach (var c in Channels.Cast<BleWinChannel>())
            {
                c.DataReceivedEvent -= OnChannelDataReceived;
                c.IsAliveChangedEvent -= OnChannelIsAliveChanged;
                c.Disconnect();
            }
        }

        public override void AddNewChannel(IChannel channel)
        {
            Channels.Add(channel);
            OnDeviceChannelsChanged();
        }

        public override void RemoveChannel(IChannel channel)
        {
            // The channel is disposed before removal; for a wrench its AngleChannel, and for a
            // probe its AdditionalChannel, is removed along with it.
            channel.Dispose();

            if (channel is BleHctWrenchBaseChannel hctWrenchBaseChannel)
            {
                Channels.Remove(hctWrenchBaseChannel.AngleChannel);
            }

            if (channel is BleTestoSmartProbeChannel testoSmartProbeChannel)
            {
                try
                {
                    Channels.Remove(testoSmartProbeChannel.AdditionalChannel);
                }
                catch (Exception ex)
                {
                    MessageLogger<BleWinDevice>.LogError(ex, nameof(RemoveChannel), Description,
                        "Main exception handling: ");
                }
            }

            Channels.Remove(channel);
            OnDeviceChannelsChanged();
        }

        public override void Dispose()
        {

            // Channels are disposed before the port is unregistered and disposed.
            foreach (var c in Channels.Cast<BleWinChannel>())
            {
                c.Dispose();
            }

            _portFactory.UnregisterCommunicationPortByDevice(this);
            CommunicationPort?.Dispose();
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
        }

        /// <summary>
        /// Gives the device name on the first line, then one line per channel with its name, serial
        /// number and virtual channel number.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(DeviceName);
            foreach (var c in Channels.Cast<BleWinChannel>())
            {
                sb.AppendLine(
                    $"Channel name : {c.DeviceName} channel number : {c.SerialNumber} virtual number : {c.VirtualChannelNumber}");
            }

            return sb.ToString();
        }
    }
}
