/*
 * Turns Windows Bluetooth LE advertisements into device channel objects and keeps them in a map
 * keyed by Bluetooth address. Each advertisement goes through OnAdvertisementWatcherReceived,
 * which first evicts stale entries, then asks GetChannelByAdvertisement to pick a channel type
 * from the local name and then the manufacturer company id. The result is stored under lockObject,
 * and DiscoveredDevice and DiscoveredNewDevice are raised. Entries whose AdvertisementTime is
 * older than TimeoutValue seconds are dropped on every advertisement and on every read of
 * DiscoveredDevices, raising TimeoutDevice. Results are kept only while the watcher status is
 * Started, so StartDiscovering must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.VMux.Protocols.Testo.Globals;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;

namespace FennoLin.VMux.Infrastructure.Bluetooth.BluetoothLowEnergy
{
    public partial class BleWinAdvertisementWatcher : IDisposable
    {
        #region Private Fields

        private readonly IDeviceStringParseFactory deviceStringParseFactory;
        private readonly BluetoothLEAdvertisementWatcher bleAdvertisementWatcher;
        private readonly object lockObject;
        /// <summary>
        /// Keyed by channel Address and guarded by lockObject; a later advertisement from the same
        /// address replaces the stored channel and refreshes its AdvertisementTime.
        /// </summary>
        private readonly Dictionary<ulong, BleWinChannel> discoveredDevices;

        private readonly BleHctChannelFactory bleHctChannelFactory;

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets already discovered devices.
        /// </summary>
        public IReadOnlyCollection<BleWinChannel> DiscoveredDevices
        {
            get
            {
                RemoveTimeoutDevices();

                lock (lockObject)
                {
                    // ToList copies the values while the lock is held, so callers get a snapshot
                    // that later handler updates do not change.
                    return discoveredDevices.Values.ToList().AsReadOnly();
                }
            }
        }

        #endregion


        private void RemoveTimeoutDevices()
        {
            lock (lockObject)
            {
                // With TimeoutValue 30 and a current time of 12:00:30, the cutoff is 12:00:00, so
                // an entry last advertised at 11:59:59 is removed.
                var removeDate = DateTime.Now - TimeSpan.FromSeconds(TimeoutValue);
                // ToList collects the expired entries before any removal, because removing from
                // the dictionary while enumerating it would throw; TimeoutDevice handlers run
                // while the lock is still held.
                discoveredDevices.Where(kv => kv.Value.AdvertisementTime < removeDate).ToList().ForEach(b =>
                {
                    discoveredDevices.Remove(b.Key);
                    TimeoutDevice(b.Value);
                });
            }
        }

        #region Public Events & Properties

        /// <summary>
        /// Gets a value indicating whether advertisment watcher is started.
        /// </summary>
        public bool IsDiscovering => bleAdvertisementWatcher.Status == BluetoothLEAdvertisementWatcherStatus.Started;

        /// <summary>
        /// On watcher stopped advertising.
        /// </summary>
        public event Action StoppedDiscovering = () => { };

        /// <summary>
        /// On watcher started advertising.
        /// </summary>
        public event Action StartedDiscovering = () => { };

        /// <summary>
        /// On discovered device event.
        /// </summary>
        public event Action<BleWinChannel> DiscoveredDevice = device => { };

        /// <summary>
        /// On discovered new device event.
        /// </summary>
        public event Action<BleWinChannel> DiscoveredNewDevice = device => { };

        /// <summary>
        /// On device timeout event.
        /// </summary>
        public event Action<BleWinChannel> TimeoutDevice = device => { };

        /// <summary>
        /// Gets or sets watcher advertising timeout in seconds.
        /// </summary>
        public int TimeoutValue { get; set; } = 30;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BleWinAdvertisementWatcher"/> class.
        /// </summary>
        public BleWinAdvertisementWatcher(IDeviceStringParseFactory deviceStringParseFactory)
        {
            lockObject = new object();
            discoveredDevices = new Dictionary<ulong, BleWinChannel>();
            this.deviceStringParseFactory = deviceStringParseFactory;
            // Active scanning requests scan responses, which is where LocalName, used for type
            // matching below, is often carried.
            bleAdvertisementWatcher = new BluetoothLEAdvertisementWatcher
            {
                ScanningMode = BluetoothLEScanningMode.Active
            };
            bleHctChannelFactory = new BleHctChannelFactory(this.deviceStringParseFactory);
            bleAdvertisementWatcher.Received += OnAdvertisementWatcherReceived;
        }

        #endregion

        #region Public Methods

        public void StartDiscovering()
        {
            bleAdvertisementWatcher.Start();
            // Raised right after Start returns, not from a watcher status change.
            StartedDiscovering();
        }

        public void StopDiscovering()
        {
            bleAdvertisementWatcher.Stop();
            StoppedDiscovering();
        }

        public void Dispose()
        {
            // Unsubscribes before stopping so no new advertisements reach the handler.
            bleAdvertisementWatcher.Received -= OnAdvertisementWatcherReceived;
            bleAdvertisementWatcher.Stop();
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// As an async void handler it has no caller to observe exceptions, so failures while
        /// building a channel are logged here and the advertisement is ignored.
        /// </summary>
        private async void OnAdvertisementWatcherReceived(BluetoothLEAdvertisementWatcher sender,
            BluetoothLEAdvertisementReceivedEventArgs args)
        {
            // Eviction runs on each advertisement, so stale devices expire even if
            // DiscoveredDevices is never read.
            RemoveTimeoutDevices();

            BleWinChannel discoveredChannel = null;
            try
            {
                discoveredChannel = await GetChannelByAdvertisement(args);
            }
            catch (Exception ex)
            {
                MessageLogger<BleWinAdvertisementWatcher>.LogError(ex, nameof(OnAdvertisementWatcherReceived), "Main Exception Handling ");
                return;
            }

            if (discoveredChannel == null)
                return;

            bool isKnown;
            lock (lockObject)
            {
                isKnown = discoveredDevices.ContainsKey(discoveredChannel.Address);

                // Checked under the lock after the await, so a channel that finishes resolving
                // after StopDiscovering is dropped and not stored.
                if (!IsDiscovering) return;

                discoveredDevices[discoveredChannel.Address] = discoveredChannel;
            }

            // Events are raised outside the lock. A device that was evicted by timeout and then
            // advertises again has no key in the map, so it raises DiscoveredNewDevice again.
            DiscoveredDevice(discoveredChannel);

            if (!isKnown)
            {
                DiscoveredNewDevice(discoveredChannel);
            }
        }

        private async Task<BleWinChannel> GetChannelByAdvertisement(BluetoothLEAdvertisementReceivedEventArgs args)
        {
            // A manufacturerId of 0 matches no switch case, so only the name rules can then
            // produce a channel.
            ushort manufacturerId = 0;
            var manufacturerData = "";
            var length = 0;

            var localName = args.Advertisement.LocalName;

            // Only the first manufacturer data section is read. If reading fails partway, whatever
            // was already assigned is kept; length and the hex string feed only the HCT log line.
            if (args.Advertisement.ManufacturerData.Count > 0)
            {
                try
                {
                    manufacturerId = args.Advertisement.ManufacturerData[0].CompanyId;
                    var md = args.Advertisement.ManufacturerData[0].Data.ReadBufferToBytes();
                    length = md.Length;
                    manufacturerData = md.ByteArrayToHexString();
                }
                catch (Exception)
                {
                }
            }

            BleWinChannel discoveredChannel = null;

            // Matching is a case-insensitive substring test, and the first rule that matches wins,
            // so any name containing "sy" becomes a BleSylvacWinChannel even if a later rule would
            // also match. The blue-dat/infra-dat rule creates no channel; it only forces the
            // company id so the switch creates one.
            if (localName.ToLower().Contains("sy"))
                discoveredChannel = new BleSylvacWinChannel(deviceStringParseFactory);
            else if (localName.ToLower().Contains("blue-dat") || localName.ToLower().Contains("infra-dat"))
                manufacturerId = EliasBleGlobals.CompanyId; //Elias Workaround
            else if (localName.ToLower().Contains("hct-dc") || localName.ToLower().Contains("hct-dg"))
                discoveredChannel = new BleHctCaliperChannel(deviceStringParseFactory);
            else if (TestoGlobals.SmartProbes.Keys.Any(s => localName.ToLower().Contains(s.ToLower())))
            {
                // The lookup key is the first space-separated word in lower case, e.g. "Abc 12"
                // gives "abc". If that word is not an exact key under the dictionary's comparer,
                // hasAdditionalChannel stays false even though the substring test above matched.
                TestoGlobals.SmartProbes.TryGetValue(localName.ToLower().Split(' ')[0], out var hasAdditionalChannel);
                var smartProbeChannel = new BleTestoSmartProbeChannel(deviceStringParseFactory);
                smartProbeChannel.HasAdditionalChannel = hasAdditionalChannel;
                discoveredChannel = smartProbeChannel;
            }

            // Runs after the name rules and can replace their channel. When no case matches, the
            // name-based channel, if any, is kept.
            switch (manufacturerId)
            {
                case HctBleGlobals.CompanyId: // HCT
                    MessageLogger<BleWinAdvertisementWatcher>.LogVerbose($"HCT Device found MANUFACTURERDATA length: {length} data: {manufacturerData}");
                    // A null result breaks out and falls through to the generic path with the
                    // name-based channel, if any. A non-null result returns early without
                    // resolving the device, so Address, DeviceName, CanPair and IsActive are not
                    // set here.
                    var hctChannel = await bleHctChannelFactory.GetChannelByAdvertisement(args);
                    if (hctChannel == null)
                        break;
                    discoveredChannel = hctChannel;
                    discoveredChannel.AdvertisementTime = args.Timestamp;
                    discoveredChannel.SignalStrengthInDb = args.RawSignalStrengthInDBm;
                    return discoveredChannel;

                case EliasBleGlobals.CompanyId: //Elias Mute
                    discoveredChannel = new BleEliasWinChannel(deviceStringParseFactory);
                    break;

                case TesaBleGlobals.CompanyId: //Tesa 
                    var discoveredChannelBleTesa = new BleTesaWinChannel(deviceStringParseFactory);
                    // Sections of type 0xFF hold manufacturer-specific data. Each payload is read
                    // as a 2-byte company id, then a length byte and an ASCII id, then a length
                    // byte and a serial. For example, [x, x, 3, 'A','B','C', 2, '1','2'] gives
                    // IdNumber "ABC" and SerialNumber "12". If there are several sections, the
                    // last one wins.
                    var serviceData = args.Advertisement.DataSections
                        .Where(c => c.DataType == 0xFF).ToList();
                    foreach (var c in serviceData)
                    {
                        var data = c.Data.ReadBufferToBytes();
                        try
                        {
                            data = data.Skip(2).ToArray();
                            // Take silently truncates when the length byte is larger than the
                            // remaining bytes; only an empty array at this index throws, which
                            // gives the "- - -" placeholder.
                            var length1 = data[0];
                            data = data.Skip(1).ToArray();
                            discoveredChannelBleTesa.IdNumber =
                                Encoding.ASCII.GetString(data.Take(length1).ToArray());
                            data = data.Skip(length1).ToArray();
                        }
                        catch (Exception)
                        {
                            discoveredChannelBleTesa.IdNumber = "- - -";
                        }

                        try
                        {
                            // Continues from wherever data was left by the previous block,
                            // including a partly consumed array if that block threw.
                            var length2 = data[0];
                            data = data.Skip(1).ToArray();
                            discoveredChannelBleTesa.SerialNumber = 
                                Encoding.Default.GetString(data.Take(length2).ToArray());
                        }
                        catch (Exception)
                        {
                            discoveredChannelBleTesa.SerialNumber = "- - -";
                        }
                    }

                    discoveredChannel = discoveredChannelBleTesa;
                    break;
                case MitutoyoBleGlobals.CompanyId: //Mitutoyo
                    discoveredChannel = new BleMitutoyoWinChannel(deviceStringParseFactory);
                    break;
            }

            if (discoveredChannel == null)
                return null;

            // The device object supplies the name and pairing ability; when it resolves to null,
            // the advertisement is dropped.
            var device = await BluetoothLEDevice.FromBluetoothAddressAsync(args.BluetoothAddress).AsTask();

            if (device == null) return null;

            // This address becomes the dictionary key. DeviceName comes from the device object,
            // not from the advertised LocalName.
            discoveredChannel.Address = device.BluetoothAddress;
            discoveredChannel.DeviceName = device.Name;
            discoveredChannel.AdvertisementTime = args.Timestamp;
            discoveredChannel.SignalStrengthInDb = args.RawSignalStrengthInDBm;
            discoveredChannel.CanPair = device.DeviceInformation.Pairing.CanPair;
            discoveredChannel.IsActive = true;
            // The channel keeps only the values read above, not the device object, so the device
            // can be disposed here.
            device.Dispose();

            return discoveredChannel;
        }
        #endregion
    }
}
