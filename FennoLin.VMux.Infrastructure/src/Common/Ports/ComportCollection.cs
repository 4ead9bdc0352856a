/*
 * Keeps an observable list of serial port objects in step with the serial ports the system
 * reports. The constructor fills ComPorts from the current port names, snapshots those names in
 * _oldPorts, and only then starts two WMI watchers for device arrival and removal. Each device
 * event re-reads the port names and compares them with the snapshot. It then adds or disposes the
 * ports that differ, raises Update with the changed names and stores the new snapshot. Dispose
 * stops and releases the watchers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management;
using System.IO.Ports;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;



namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    public class ComportCollection:IComportRepository,IDisposable
    {
        #region Properties
        /// <summary>
        /// Supplies the baud rate, data bits and timeouts given to every port this collection
        /// creates.
        /// </summary>
        private readonly IAppSettings _appSettings;

        public ObservableCollection<ICommunication> ComPorts
        {
            get => _comPorts;
            private set => _comPorts = value;
        }
        #endregion Properties


        #region Fields
        private ManagementEventWatcher _insertionEventWatcher;

        private ManagementEventWatcher _removalEventWatcher;

        /// <summary>
        /// Port names as of the last processed change; RaisePortChanged diffs against it and also
        /// locks on it.
        /// </summary>
        private List<string> _oldPorts;

        private ObservableCollection<ICommunication> _comPorts;

        /// <summary>
        /// Backing delegate for Update; the explicit accessors let Add and Remove invoke it
        /// directly.
        /// </summary>
        private EventHandler<ComportCollectionChangedArgs> _update;


        public event EventHandler<ComportCollectionChangedArgs> Update
        {
            add => _update += value;
            remove => _update -= value;
        }
        #endregion Fields

        public ComportCollection(IAppSettings appSettings)
        {
            // Seeds a no-op handler so _update is never null and Add and Remove can call it with
            // no subscribers.
            _update += (b, c) => { };
            _appSettings = appSettings;
            ComPorts = new ObservableCollection<ICommunication>();
            // Initialize must run before the snapshot, because the snapshot is read from the ports
            // it just created.
            Initialize();
            _oldPorts = new List<string>(GetComportNames());
            // Watchers start last, so no device event can arrive before ComPorts and _oldPorts
            // exist.
            EventWatcher();
        }

        #region private methods
        private void EventWatcher()
        {
            // Insert query and Insert EventWatcher
            try
            {
                // In Win32_DeviceChangeEvent, EventType 2 is device arrival and 3 is removal;
                // neither query filters on serial ports, so any device change triggers a rescan.
                var insertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                var removeQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");

                _insertionEventWatcher = new ManagementEventWatcher(insertQuery);
                _removalEventWatcher = new ManagementEventWatcher(removeQuery);

                _insertionEventWatcher.EventArrived += _insertionEventWatcher_EventArrived;
                _removalEventWatcher.EventArrived += _removalEventWatcher_EventArrived;

                // Events are delivered on a worker thread, so RaisePortChanged, the ComPorts
                // changes and Update subscribers run off the constructing thread.
                _insertionEventWatcher.Start();
                _removalEventWatcher.Start();

                MessageLogger<ComportCollection>.Log("DeviceMonitor watcher started ...");
            }
            catch ( Exception ex )
            {
                // Setup failure is only logged; the collection keeps its initial ports but no
                // longer follows later changes.
                MessageLogger<ComportCollection>.LogError( ex, "Initialize Comport Monitor Exception Handling" );
            }
        }



        private void _removalEventWatcher_EventArrived( object sender, EventArrivedEventArgs e )
        {
            RaisePortChanged(ComportMonitorEventType.Removal);
        }

        private void _insertionEventWatcher_EventArrived( object sender, EventArrivedEventArgs e )
        {
            RaisePortChanged( ComportMonitorEventType.Insertion );
        }



        /// <summary>
        /// Handles every arrival or removal event, of any device, by diffing the system's port
        /// names against the snapshot in the direction the event type gives.
        /// </summary>
        private void RaisePortChanged(ComportMonitorEventType monitortype)
        {
            lock (_oldPorts)
            {
                var names = SerialPort.GetPortNames().ToList();
                // SequenceEqual compares in order, so an unchanged list, as when a non-serial
                // device changes, ends here without touching ComPorts or raising Update.
                if (names.SequenceEqual(_oldPorts)) return;

                try
                {
                    switch(monitortype)
                    {
                        case ComportMonitorEventType.Insertion:
                            // Example: snapshot [COM1], current [COM1, COM4] gives [COM4] to add.
                            var insertDiff = names.Except(_oldPorts);
                            Add(insertDiff, monitortype);
                            break;
                        case ComportMonitorEventType.Removal:
                            // Example: snapshot [COM1, COM4], current [COM1] gives [COM4] to
                            // remove.
                            var removeDiff = _oldPorts.Except(names);
                            Remove(removeDiff, monitortype);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException( nameof( monitortype ), monitortype, null );
                    }

                    // The snapshot moves only after Add or Remove succeed; if they throw, the next
                    // event diffs against the old snapshot again.
                    _oldPorts = names.ToList();
                }
                catch ( Exception ex )
                {
                    MessageLogger<ComportCollection>.LogError( ex , nameof(RaisePortChanged) , "RaisePortChanged Exception Handling" );
                }
            }
        }

        private void Add(IEnumerable<string> diff , ComportMonitorEventType monitorType)
        {
            // Materialises the deferred Except once, so the loop and the Update arguments see the
            // same names.
            var differences = diff as string[] ?? diff.ToArray();
            foreach(var diffName in differences)
            {
                var containsAny = false;
                // A name already in ComPorts is skipped, keeping at most one port per name, but it
                // is still listed in Update.
                foreach ( var _ in ComPorts.Where( comport => comport.PortName == diffName ) )
                {
                    containsAny = true;
                }

                if(containsAny) continue;

                var config = CreatePortConfig(diffName);
                ComPorts.Add(new ComPort(config));
            }

            _update( this , new ComportCollectionChangedArgs( monitorType , differences ) );
        }

        /// <summary>
        /// Every port gets the app-wide baud, data bits and timeouts, with parity fixed at None.
        /// </summary>
        private IPortConfig CreatePortConfig(string portName) => new VirtualPortConfig()
        {
            DataBaud = _appSettings.DataBaud,
            DataBits = _appSettings.DataBits,
            PortName = portName,
            ReadTimeOut = _appSettings.ReadTimeOut,
            WriteTimeOut = _appSettings.WriteTimeOut,
            Parity = Parity.None
        };

        private void Remove( IEnumerable< string > diff , ComportMonitorEventType monitorType)
        {
            MessageLogger< ComportCollection >.LogVerbose( nameof( Remove ) , "Remove event raised" );

            var arrayDiff = diff as string[] ?? diff.ToArray();

            foreach (var portName in arrayDiff)
            {
                // Names with no matching port are skipped; a found port is disposed before it
                // leaves the collection.
                var comport = GetComPort(portName);
                if (comport == null) continue;

                comport.Dispose();
                ComPorts.Remove( comport );
            }

            _update( this , new ComportCollectionChangedArgs( monitorType , arrayDiff ) );
        }

        /// <summary>
        /// Builds one port per current system name without raising Update; only the constructor
        /// calls it.
        /// </summary>
        private void Initialize()
        {
            var ports = SerialPort.GetPortNames().Select(CreatePortConfig);
            foreach (var port in ports) ComPorts.Add(new ComPort(port));
        }



        public ICommunication GetComPort(string name)
        {
            // Exact name match; returns null when no port has that name.
            return ComPorts.FirstOrDefault(comPort => comPort.PortName == name);
        }

        public IEnumerable<string> GetComportNames()
        {
            // ToList returns a copy, so the constructor's snapshot does not follow later changes
            // to ComPorts.
            return ComPorts.Select( comPort => comPort.PortName ).ToList();
        }

        /// <summary>
        /// Only the watchers are released; ports in ComPorts are not disposed here. Handlers are
        /// detached before Stop so no further event reaches RaisePortChanged.
        /// </summary>
        public void Dispose()
        {
            MessageLogger< ComportCollection >.LogVerbose( nameof( Dispose ) , $"{nameof(ComportCollection)}" , "start disposing ..." );

            if (_insertionEventWatcher != null)
            {
                _insertionEventWatcher.EventArrived -= _insertionEventWatcher_EventArrived;
                _insertionEventWatcher.Stop();
                _insertionEventWatcher.Dispose();
                MessageLogger<ComportCollection>.LogVerbose( nameof( Dispose ) , $"{nameof( ComportCollection )}" , "Insertion event watcher disposed" );
            }


            if (_removalEventWatcher != null)
            {
                _removalEventWatcher.EventArrived -= _removalEventWatcher_EventArrived;
                _removalEventWatcher.Stop();
                _removalEventWatcher.Dispose();
                MessageLogger<ComportCollection>.LogVerbose( nameof( Dispose ) , $"{nameof( ComportCollection )}" , "Removal event watcher disposed" );
            }
        }

        #endregion private methods
    }
}
