/*
 * Tracks which communication port is bound to which device and creates the port object when a
 * device is registered. RegisterCommunicationPortByDevice picks a creator by device type:
 * Valvanex, Fischer and PeterHirtUsb ports come from the comport repository and are configured
 * from the device's PortConfig, while TesaTwin, BleWin and UsbDevice ports use a fixed name so
 * only one of each can be registered. These ports are kept in a port-to-device registry that
 * UnregisterCommunicationPortByDevice and repository removal events prune. AntUsbPort instances
 * never enter that registry; they are tracked in a separate list filled only through
 * AddAntUsbPortToList. The repository subscription made in the constructor is released in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ANT_Managed_Library;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Exceptions.Ant;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using MessageBox = System.Windows.MessageBox;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    /// <inheritdoc cref="IPortFactory"/>
    public class PortFactory : IPortFactory, IDisposable
    {
        #region Fields

        /// <summary>
        /// Source of the available port names and of the port objects handed out by
        /// RegisterCommonUsbPorts; its Update event drives registry pruning.
        /// </summary>
        private readonly IComportRepository _comportRepository;

        /// <summary>
        /// Provides access to all registered communication ports.
        /// </summary>
        private readonly IDictionary<ICommunication, IConnect> _usbPortRegistry;

        /// <summary>
        /// AntUsbPort instances keyed by "Mahr" plus serial number; re-adding a port with the same
        /// serial replaces the earlier entry. RegisterAntUsbPort compares this count with the
        /// number of detected dongles.
        /// </summary>
        private readonly IDictionary<string, AntUsbPort> _antUsbList;

        /// <summary>
        /// Taken only by ValidateFreeAntPortPosition, so it serializes the position calculation but
        /// not the dictionary updates made elsewhere.
        /// </summary>
        private readonly object _lock = new object();

        #endregion

        #region Events

        /// <summary>
        /// Raised after each Insertion or Removal event from the repository, passing the
        /// repository's own arguments on unchanged.
        /// </summary>
        public event Action<ComportCollectionChangedArgs> ComportPortNamesChanged;

        #endregion

        #region Constructors

        /// <inheritdoc />
        /// <summary>
        /// Provides access to all available com ports by parent UsbPortFactory.
        /// </summary>
        public PortFactory(IComportRepository comportRepository)
        {
            // Both maps are ConcurrentDictionary instances used through IDictionary, so Add throws
            // on a duplicate key and Remove returns false when the key is absent.
            _usbPortRegistry = new ConcurrentDictionary<ICommunication, IConnect>();
            _antUsbList = new ConcurrentDictionary<string, AntUsbPort>();

            _comportRepository = comportRepository;
            // The handler stays attached until Dispose detaches it.
            _comportRepository.Update += ComportRepositoryOnUpdate;
        }

        #endregion

        #region Behavior

        private void ComportRepositoryOnUpdate(object sender, ComportCollectionChangedArgs e)
        {
            const string message = nameof(ComportRepositoryOnUpdate);

            MessageLogger<PortFactory>.LogVerbose(message, $"Comport monitor event type {e.ComportMonitorEventType.ToString()}  {this}");

            switch (e.ComportMonitorEventType)
            {
                // Insertion leaves the registry untouched; ports enter it only through
                // RegisterCommunicationPortByDevice.
                case ComportMonitorEventType.Insertion:
                    break;

                case ComportMonitorEventType.Removal:
                    foreach (var compotName in e.DifferentComPortList)
                    {
                        // Matching is by the whole registered port name, so COM1 does not match
                        // COM10. Only the first match is removed on each pass.
                        var removeItem = _usbPortRegistry.FirstOrDefault(p => string.Equals(p.Key.PortName, compotName, StringComparison.OrdinalIgnoreCase));
                        // With no match FirstOrDefault yields a default pair whose Key is null, so
                        // nothing is removed for that name.
                        if (removeItem.Key != null)
                        {
                            _usbPortRegistry.Remove(removeItem.Key);
                        }
                    }

                    MessageLogger<PortFactory>.LogVerbose(nameof(ComportRepositoryOnUpdate), $" {this} after removing ports");
                
                    break;

                default:
                    // Any event type other than Insertion and Removal throws here, before
                    // subscribers are notified.
                    throw new ArgumentOutOfRangeException();
            }

            // Subscribers are notified for Insertion too, and only after the registry has been
            // pruned, so handlers see the registry without the removed ports.
            OnComportPortNamesChanged(e);
        }

        /// <inheritdoc cref="IPortFactory.UnregisterCommunicationPortByDevice"/>
        public UnregisterState UnregisterCommunicationPortByDevice(IConnect? device)
        {
            // An empty registry returns EmptyList before the device is examined, even for a Mahr
            // device whose port is tracked in the ANT list instead.
            if (_usbPortRegistry.Count == 0)
            {
                return UnregisterState.EmptyList;
            }

            if (device == null)
            {
                return UnregisterState.DeviceNull;
            }

            if (device.CommunicationPort == null)
            {
                return UnregisterState.ComportNull;
            }

            // Ports of the first six types are removed from the registry by reference; if the key
            // is absent Remove returns false, which is logged and still ends as Successful.
            switch (device.DeviceType)
            {
                case ParserTypes.Fischer:
                case ParserTypes.Valvanex:
                case ParserTypes.TesaTwin:
                case ParserTypes.BleWin :
                case ParserTypes.UsbDevice:
                case ParserTypes.PeterHirtUsb:
                    try
                    {
                        bool removeSuccessful = _usbPortRegistry.Remove(device.CommunicationPort);
                        MessageLogger<PortFactory>.LogVerbose(nameof(UnregisterCommunicationPortByDevice), $"{device.CommunicationPort?.PortName}", $"Canceling registration successful: {removeSuccessful}. {this}");
                    }
                    catch (ArgumentNullException argNullEx)
                    {
                        MessageLogger<PortFactory>.LogError(argNullEx, nameof(UnregisterCommunicationPortByDevice), "Argument null exception handling ");
                        return UnregisterState.Fail;
                    }
                    catch (NotSupportedException exOne)
                    {
                        MessageLogger<PortFactory>.LogError(exOne, nameof(UnregisterCommunicationPortByDevice), $"Not supported exception handling ");
                        return UnregisterState.Fail;
                    }
                    catch (Exception ex)
                    {
                        MessageLogger<PortFactory>.LogError(ex, nameof(UnregisterCommunicationPortByDevice), "Main Exception Handling: ");
                        return UnregisterState.Unknown;
                    }

                    break;
                case ParserTypes.Mahr:
                    // A Mahr device whose port is not an AntUsbPort has nothing to untrack and
                    // counts as Successful.
                    var antPort = device.CommunicationPort as AntUsbPort;
                    if (antPort == null) return UnregisterState.Successful;

                    // The key is built from SerialNumber, as AddAntUsbPortToList and
                    // RemoveAntUsbPortFromList build theirs.
                    var antPortListKey = $"{ParserTypes.Mahr}{antPort.SerialNumber}";

                    // An untracked serial reports NotInList and leaves the ANT list unchanged.
                    if (!_antUsbList.ContainsKey(antPortListKey))
                    {
                        MessageLogger<PortFactory>.LogWarning($"{antPort.PortName} doesn't contain in List. List count : {_antUsbList.Count}");
                        return UnregisterState.NotInList;
                    }

                    _antUsbList.Remove(antPortListKey);
                    MessageLogger<PortFactory>.Log($"{antPort.PortName} removed from List. List count : {_antUsbList.Count}");

                    break;
                default:
                    // Unknown device types throw instead of returning a status.
                    throw new ArgumentOutOfRangeException($"Device Type {device.DeviceType} is not defined");
            }

            return UnregisterState.Successful;
        }

        /// <inheritdoc cref="IPortFactory.RegisterCommunicationPortByDevice"/>
        public ICommunication RegisterCommunicationPortByDevice(IConnect? device)
        {
            // Unlike unregistering, a null device throws rather than returning a status.
            if (device == null)
            {
                throw new NullReferenceException("device cannot be null");
            }

            ICommunication? port;

            // UsbDevice, BleWin and TesaTwin get fixed port names, while Valvanex, Fischer and
            // PeterHirtUsb use the name already in the device's PortConfig.
            switch (device.DeviceType)
            {
                case ParserTypes.Valvanex:
                case ParserTypes.Fischer:
                case ParserTypes.PeterHirtUsb:
                    port = RegisterCommonUsbPorts(device);
                    break;
                case ParserTypes.Mahr:
                    // The Mahr path ignores the device and adds the port neither to the registry
                    // nor to the ANT list.
                    port = RegisterAntUsbPort();
                    break;
                case ParserTypes.TesaTwin:
                    port = RegisterTesaTwinPort(device);
                    break;
                case ParserTypes.BleWin:
                    port = RegisterBleWinPort(device);
                    break;
                case ParserTypes.UsbDevice:
                    port = RegisterUsbDevicePort(device);
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Device Type {device.DeviceType} is not defined");
            }

            return port;
        }

        private ICommunication RegisterUsbDevicePort(IConnect device)
        {
            // Any PortConfig the device brought is replaced by one holding only the fixed common
            // name.
            device.PortConfig= new VirtualPortConfig{PortName = Resources.CommonPort};

            // The lookup is a substring test on registered port names, so any registered name
            // containing the fixed name blocks a second instance.
            var existingPort = _usbPortRegistry.FirstOrDefault(pair => pair.Key.PortName.Contains(device.PortConfig.PortName));

            if (existingPort.Key != null)
            {
                throw new OneDeviceInstanceOnlyException(Resources.Port + " " + Resources.OneDeviceInstanceOnly);
            }

            // The new port object becomes the registry key, with the device as its value.
            var port = new UsbCommonPort();
            _usbPortRegistry.Add(port, device);
            return port;
        }

        private ICommunication RegisterBleWinPort(IConnect device)
        {
            // The fixed Bluetooth name applies the same one-instance rule as in
            // RegisterUsbDevicePort.
            device.PortConfig = new VirtualPortConfig { PortName = Resources.IntegratedBle };

            var existingPort = _usbPortRegistry.FirstOrDefault(pair => pair.Key.PortName.Contains(device.PortConfig.PortName));

            if (existingPort.Key != null)
            {
                throw new OneDeviceInstanceOnlyException(Resources.Port + " " + Resources.OneDeviceInstanceOnly);
            }

            var port = new BleMsWinPort { PortName = Resources.IntegratedBle};
            _usbPortRegistry.Add(port, device);
            return port;
        }

        /// <summary>
        /// Futur device VDC ANT+
        /// </summary>
        private ICommunication? RegisterAntUsbPort()
        {
            ICommunication? port;

            try
            {
                uint antUsbDeviceCount = 0;

                ANT_Common.checkUnmanagedLibrary();

                antUsbDeviceCount = ANT_Common.getNumDetectedUSBDevices();

                // The count is unsigned, so this fires only when no dongle is detected.
                if (antUsbDeviceCount <= 0)
                {
                    throw new AntUsbDongleDoesNotExistException(Resources.AntUsbDongleNotAvailable);
                }

                // Tracked ports are counted against detected dongles; with 2 dongles and 2 tracked
                // ports the call throws AntUsbDeviceException, which is not caught here and
                // reaches the caller.
                if (_antUsbList.Count >= antUsbDeviceCount)
                {
                    throw new AntUsbDeviceException($"{Resources.AntExistingUsbDongles}: {antUsbDeviceCount} {Resources.AntUsbAlreadyAssignedToDevices}");
                }

                // The candidate position starts at the current list size and is lowered past
                // occupied positions by ValidateFreeAntPortPosition.
                var positionOrDefault = ValidateFreeAntPortPosition(_antUsbList.Count);

                port = new AntUsbPort(this)
                {
                    StickPosition = positionOrDefault
                };

                // InitializePort is called only on this path; the fallback port built in the catch
                // block is returned without it.
                port.InitializePort();
            }
            catch (AntUsbDongleDoesNotExistException antUsbDongleDoesNotExist)
            {
                MessageLogger<PortFactory>.LogError(antUsbDongleDoesNotExist, "ANT USB Dongle Does Not Exist Exception Handling");
                // With no dongle the caller still gets a port at position 0 instead of an
                // exception; exceptions of other types are not caught.
                port = new AntUsbPort(this)
                {
                    StickPosition = 0
                };
            }

            return port;
        }

        private ICommunication RegisterTesaTwinPort(IConnect device)
        {
            // The fixed name from TesaTwinGlobals limits this device type to one instance, as in
            // RegisterUsbDevicePort.
            device.PortConfig = new VirtualPortConfig { PortName = TesaTwinGlobals.TesaTwinPortName };

            var existingPort = _usbPortRegistry.FirstOrDefault(pair => pair.Key.PortName.Contains(device.PortConfig.PortName));

            if (existingPort.Key != null)
            {
                throw new OneDeviceInstanceOnlyException(Resources.Port + " " + Resources.OneDeviceInstanceOnly);
            }

            var port = new TesaTwinPort();
            _usbPortRegistry.Add(port, device);
            return port;
        }

        private ICommunication RegisterCommonUsbPorts(IConnect device)
        {
            // Unlike the fixed-name creators, this path needs the caller's PortConfig with a
            // non-empty port name.
            if (device.PortConfig == null)
            {
                throw new NullReferenceException("PortConfig is null");
            }

            if (string.IsNullOrEmpty(device.PortConfig.PortName))
            {
                throw new ArgumentNullException("PortName is null or empty");
            }

            // Same substring test as the other creators; a hit names the device that already holds
            // the port in the message.
            var existingPort = _usbPortRegistry.FirstOrDefault(pair => pair.Key.PortName.Contains(device.PortConfig.PortName));

            if (existingPort.Key != null)
            {
                throw new PortIsAlreadyInUseException(Resources.Port + " " + device.PortConfig.PortName.ToUpper() + " " + Resources.IsAlreadyBound + "! " + existingPort.Value.DeviceName + "\n" + Resources.SelectFreePort + ".");
            }

            // A null result from the repository throws below, so nothing is registered for a name
            // it cannot supply.
            var port = _comportRepository.GetComPort(device.PortConfig.PortName);

            if (port == null)
            {
                throw new NullReferenceException(Resources.Port + ": " + device.PortConfig.PortName.ToUpper() + " " + Resources.IsNull + "! ");
            }

            // Settings from the device's PortConfig are copied onto the repository's port object
            // before it is registered.
            port.DataBaud = device.PortConfig.DataBaud;
            port.DataBits = device.PortConfig.DataBits;
            port.NewLineChar = device.PortConfig.NewLineCharString;
            port.NewLineCharOut = device.PortConfig.NewLineCharStringOut;
            port.ReadTimeOut = device.PortConfig.ReadTimeOut;
            port.WriteTimeout = device.PortConfig.WriteTimeOut;

            // The entry is added only after every check and setting has passed, so a failed call
            // leaves no registry entry behind.
            _usbPortRegistry.Add(port, device);

            MessageLogger<PortFactory>.LogVerbose(nameof(RegisterCommonUsbPorts), $"{this}");

            return port;
        }

        /// <summary>
        /// A valid number that defines uniquely the ANT+ USB device. 
        /// </summary>
        public int ValidateFreeAntPortPosition(int count)
        {
            var freePosition = 0;

            lock (_lock)
            {
                // Starts from count and steps down once for each tracked stick at or above the
                // current candidate, never below 0. With count 2 and sticks at 0 and 2, stick 2
                // lowers the candidate to 1 and stick 0 does not, giving 1; with sticks at 0 and 1
                // the result stays 2.
                var positionOrDefault = count;
                foreach (var item in _antUsbList.Values)
                {
                    if (item.StickPosition >= positionOrDefault)
                    {
                        positionOrDefault--;
                        if (positionOrDefault < 0)
                        {
                            positionOrDefault = 0;
                        }
                    }
                }

                freePosition = positionOrDefault;
            }

            return freePosition;
        }

        public int GetAntUsbListCount()
        {
            return _antUsbList.Count();
        }

        public void AddAntUsbPortToList(ICommunication port)
        {
            // Ports of any other type are ignored without logging.
            if (!(port is AntUsbPort antPort))
            {
                return;
            }

            var key = $"{ParserTypes.Mahr}{antPort.SerialNumber}";
            // An entry with the same serial is replaced, so re-adding a port is not an error and
            // the count does not grow.
            if (_antUsbList.ContainsKey(key))
            {
                _antUsbList.Remove(key);
            }

            _antUsbList.Add(key, antPort);

            MessageLogger<PortFactory>.Log($"Port : {antPort.PortName} with serial number : {antPort.SerialNumber} at Position : {antPort.StickPosition} added to port dictionary.");
        }

        public void RemoveAntUsbPortFromList(ICommunication port)
        {
            if (!(port is AntUsbPort antPort))
            {
                return;
            }

            var key = $"{ParserTypes.Mahr}{antPort.SerialNumber}";
            // An untracked serial returns without logging or changing the list.
            if (!_antUsbList.ContainsKey(key))
            {
                return;
            }

            MessageLogger<PortFactory>.Log($"Port : {antPort.PortName} with serial number : {antPort.SerialNumber} at Position : {antPort.StickPosition} removed from list");
            _antUsbList.Remove(key);
        }

        public IEnumerable<string> GetPortNames()
        {
            return _comportRepository.GetComportNames();
        }

        /// <summary>
        /// Being virtual, it can be overridden to change how the event is raised; the
        /// null-conditional call skips it when no handler is attached.
        /// </summary>
        protected virtual void OnComportPortNamesChanged(ComportCollectionChangedArgs e)
        {
            ComportPortNamesChanged?.Invoke(e);
        }

        /// <summary>
        /// Only the repository subscription is released; both port maps keep their entries and no
        /// port is closed by this method.
        /// </summary>
        public void Dispose()
        {
            if (_comportRepository != null)
            {
                _comportRepository.Update -= ComportRepositoryOnUpdate;
            }

            MessageLogger<PortFactory>.LogVerbose(nameof(Dispose), "... object disposed!");
        }

        /// <summary>
        /// Feeds the verbose log messages above with every registry entry; an exception during
        /// enumeration is logged and the text built so far is returned.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();

            try
            {
                builder.Append($@"{nameof(PortFactory)} registered ports : {_usbPortRegistry.Count} ;");

                foreach (var item in _usbPortRegistry)
                {
                    builder.Append("port name : " + item.Key.PortName + " = device name: " + item.Value.DeviceName + "; ");
                }
            }
            catch (Exception exception)
            {
                MessageLogger<PortFactory>.LogError(exception, nameof(ToString), "Main Exception Handling: ");
            }
            

            return builder.ToString();
        }

        #endregion
    }
}
