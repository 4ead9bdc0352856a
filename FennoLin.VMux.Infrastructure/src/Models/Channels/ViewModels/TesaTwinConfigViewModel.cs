/*
 * Runs a configuration screen for a twin base station and collects the probes ("caps") it reports.
 * The four-argument constructor shows the config view in "DeviceDetailRegion" and starts
 * ManageCommunication if it is not yet initialized. The search command subscribes to its
 * Communication event and resumes or pauses the base search. Events are replayed on the UI
 * dispatcher, where cap events add or remove TesaTwinCapChannel entries in NewChannels and every
 * handled event writes log lines to Messages. Apply pauses the search, unsubscribes and copies the
 * collected channels into Device.Channels before closing, while Cancel closes without copying;
 * Cancel also runs when another device is selected or the port state becomes true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using FennoLin.Common;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using ZalroLio;
using ZalroLio.CM;

#pragma warning disable 612

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    public class TesaTwinConfigViewModel : CommonConfigViewModel
    {
        #region Constructor(s)

        /// <summary>
        /// Builds the collections and wires each command to its private execute and can-execute
        /// pair; Device, the region manager, the executor and the communication manager stay null
        /// unless the four-argument constructor runs.
        /// </summary>
        public TesaTwinConfigViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            _virtualMuxDialogs = ServiceLocator.Current.GetInstance<IDialogService>();
            NewChannels = new ObservableCollection<TesaTwinCapChannel>();
            Messages = new ObservableCollection<string>();
            _searchBoxCommand = new ActionCommand(SearchBoxCommandExecute, CanSearchBoxCommandExecute);
            _disconnectCommand = new ActionCommand(DisconnectCommandExecute, CanDisconnectCommandExecute);
            _cancelCommand = new ActionCommand(OnCancelExecute, CanCancelExecute);
            _applyCommand = new ActionCommand(OnApplyExecute, CanApplyExecute);
        }

        public TesaTwinConfigViewModel(IDevice device, IRegionManager regionManager, IVirtualMuxExecutor executor, IEventAggregator eventAggregator)
            : this(eventAggregator)
        {
            // Each null argument raises NullReferenceException with its own resource message, and
            // the checks run before any field is used.
            Device = device ?? throw new NullReferenceException(Resources.DeviceNullReference);
            _regionManager = regionManager ?? throw new NullReferenceException(Resources.RegionManagerNullReference);
            _executor = executor ?? throw new NullReferenceException(Resources.ExecuterNullReference);
            // The next free virtual channel number is one past the executor's current count; with
            // 3 virtual channels this gives 4, and every cap added during this session is stamped
            // with it.
            VirtualChannelNumber = _executor.VirtualChannels.Count + 1;
            // This must follow the assignment of _regionManager, which DrawnViewToWindow reads.
            DrawnViewToWindow();
            _manageCommunication = ServiceLocator.Current.GetInstance<ManageCommunication>();

            // Init and the default twin mode run only once per shared instance; a null lookup
            // result or an already initialized instance skips both.
            if (_manageCommunication == null || _manageCommunication.IsInitialized)
            {
                return;
            }

            _manageCommunication.Init();
            _manageCommunication.InitDefaultTwinMode(TULApi.BaseType.Twin);
        }

        #endregion Constructor(s)

        #region Propertie(s)

        public IDevice Device { get; private set; }

        public ObservableCollection<TesaTwinCapChannel> NewChannels { get; private set; }

        public ObservableCollection<string> Messages { get; set; }

        public string Description
        {
            get => _description;

            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public int VirtualChannelNumber
        {
            get => _virtualChannelNumber;

            set
            {
                // Equal values return early, so no change notification is raised; Description and
                // IsInSearchMode notify on every set.
                if (_virtualChannelNumber == value) { return; }

                _virtualChannelNumber = value;

                OnPropertyChanged("VirtualChannelNumber");
            }
        }

        public bool IsInSearchMode
        {
            get => _isInSearchMode;

            set
            {
                _isInSearchMode = value;
                OnPropertyChanged("IsInSearchMode");
            }
        }

        #endregion Propertie(s)

        #region Command(s)

        public ICommand SearchBoxCommand => _searchBoxCommand;

        public ICommand DisconnectCommand => _disconnectCommand;

        public ICommand CancelCommand => _cancelCommand;

        public ICommand ApplyCommand => _applyCommand;

        #endregion Command(s)

        #region methode(s)

        private void OnApplyExecute(object obj)
        {
            // Pausing and unsubscribing first keeps new communication events from reaching this
            // handler while channels are copied.
            _manageCommunication.SearchBase_Pause();
            _manageCommunication.Communication -= ManageCommunicationOnCommunication;
            lock (_threadLock)
            {
                foreach (var channel in NewChannels)
                {
                    // A collected channel is skipped when any existing device channel's IdNumber
                    // contains its IdNumber, so applying again does not add the same probe twice.
                    if (!Device.Channels.Cast<IChannel>().Any(x => x.IdNumber.Contains(channel.IdNumber)))
                    {
                        Device.Channels.Add(channel);
                    }
                }
            }

            // The view is taken out of the region before the close event is raised.
            DestroyViewToWindow();
            OnCloseActionEvent();
        }

        private bool CanApplyExecute(object b)
        {
            return true;
        }

        private bool CanCancelExecute(object b)
        {
            return true;
        }

        private void OnCancelExecute(object obj)
        {
            _manageCommunication.SearchBase_Pause();
            _manageCommunication.Communication -= ManageCommunicationOnCommunication;
            DestroyViewToWindow();
            // The flag is reset only after DestroyViewToWindow has read it, so a close started by
            // an outside event skips reactivating the device view just this once.
            IsOutSideEvent = false;
            OnCloseActionEvent();
        }

        /// <summary>
        /// Gets or creates the config view, binds it to this instance through DataContext and
        /// activates it; a view that does not implement ITesaTwinConfigView raises
        /// NullReferenceException.
        /// </summary>
        private void DrawnViewToWindow()
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            var newView = GetView(region, "TwinTesaConfigView") as ITesaTwinConfigView;
            if (newView == null)
            {
                throw new NullReferenceException();
            }
            newView.DataContext = this;
            region.Activate(newView);
        }

        /// <summary>
        /// Removes the config view and, unless an outside event caused the close, activates the
        /// device view, creating it in the region if needed; when IsOutSideEvent is true the region
        /// is left for the outside event to fill.
        /// </summary>
        private void DestroyViewToWindow()
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            var oldView = GetView(region, "TwinTesaConfigView");
            if (oldView == null) { return; }
            region.Remove(oldView);
            if (IsOutSideEvent)
            {
                return;
            }
            var deviceView = GetView(region, "TwinTesaView");
            region.Activate(deviceView);
        }

        /// <summary>
        /// Looks a view up by its region name and, when absent, resolves it from the service
        /// locator and adds it under that same name so later calls find it; names other than the
        /// two known ones return null when absent.
        /// </summary>
        private static object GetView(IRegion region, string name)
        {
            var view = region.GetView(name);
            if (view == null)
            {
                switch (name)
                {
                    case "TwinTesaView":
                        view = ServiceLocator.Current.GetInstance<ITesaTwinDeviceView>();
                        region.Add(view, "TwinTesaView");
                        break;

                    case "TwinTesaConfigView":
                        view = ServiceLocator.Current.GetInstance<ITesaTwinConfigView>();
                        region.Add(view, "TwinTesaConfigView");
                        break;
                }
            }

            return view;
        }

        private bool CanDisconnectCommandExecute(object b)
        {
            // Enabled only while the device has a communication port and that port is open.
            return Device?.CommunicationPort != null && Device.CommunicationPort.IsPortOpen;
        }

        private void DisconnectCommandExecute(object b)
        {
            // The data handler is detached before the port is closed.
            Device.CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
            Device.CommunicationPort.Disconnect();
        }

        private bool CanSearchBoxCommandExecute(object b)
        {
            return Device?.CommunicationPort != null && Device.CommunicationPort.IsPortOpen;
        }

        private void SearchBoxCommandExecute(object b)
        {
            if (b == null)
            {
                // A null parameter throws; the parameter is otherwise compared only through
                // ToString.
                throw new ArgumentNullException("obj");
            }
            // Removing before adding leaves a single subscription however often the command runs.
            _manageCommunication.Communication -= ManageCommunicationOnCommunication;
            _manageCommunication.Communication += ManageCommunicationOnCommunication;
            // Only the exact text "SearchBox" resumes the base search; any other value pauses it
            // and logs a search for a new instrument.
            if (b.ToString().Equals("SearchBox"))
            {
                NewMessage($"{Resources.SearchFor} TESA TWIN BOX ");
                _manageCommunication.SearchBase_Resume();
            }
            else
            {
                NewMessage($"{Resources.SearchFor} {Resources.New} {Resources.MeasureInstrument}");
                _manageCommunication.SearchBase_Pause();
            }
        }

        private void ManageCommunicationOnCommunication(EVENT_ID eventId, object param)
        {
            // The work is queued with BeginInvoke onto the application dispatcher, so the
            // collections bound to the view change on the UI thread, and the handler returns
            // before that work runs.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                // Cap payloads go through the first switch and List<string> payloads through the
                // second; any other payload is ignored.
                if (param is Cap info)
                {
                    TesaTwinCapChannel findChannel = null;
                    lock (_threadLock)
                    {
                        // Matches by IdNumber containing the cap's Id; if several channels match,
                        // the last one wins.
                        foreach (var y in NewChannels.Where(x => x.IdNumber.Contains(info.Id)))
                        {
                            findChannel = y;
                        }
                    }
                    switch (eventId)
                    {
                        case EVENT_ID.CAP_ADDED:
                            // A cap that is already collected is not added again and is not
                            // logged.
                            if (findChannel != null)
                                return;
                            NewMessage($"Cap {Resources.Recognized} : {info}");
                            lock (_threadLock)
                            {
                                // The slot is converted to the channel number, the serial number
                                // becomes DeviceName, and the channel is linked to the current
                                // device.
                                NewChannels.Add(new TesaTwinCapChannel
                                {
                                    VirtualChannelNumber = VirtualChannelNumber,
                                    IdNumber = info.Id,
                                    ChannelNumber = Conversions.SlotToByte(info.Slot),
                                    DeviceName = info.SerialNumber,
                                    IsActive = true,
                                    ParentDevice = Device
                                });
                            }
                            return;

                        case EVENT_ID.CAP_REMOVED:
                            // Removal uses the same Id match; an unknown cap is ignored without a
                            // message.
                            if (findChannel == null)
                                return;

                            lock (_threadLock)
                            {
                                NewChannels.Remove(findChannel);
                            }

                            NewMessage($"Cap {Resources.UnSubscribed} ...");
                            NewMessage(param.ToString());

                            break;

                        case EVENT_ID.CAP_DATA:

                            if (findChannel == null)
                                return;

                            var count = 0;

                            // The count is read under the lock, the same lock that guards every
                            // other access to NewChannels in this class.
                            lock (_threadLock)
                            {
                                count = NewChannels.Count;
                            }

                            NewMessage($"{Resources.NumberOfChannels} : {count}");
                            NewMessage($"Cap {Resources.Data} ...");
                            NewMessage(param.ToString());
                            break;

                        default:
                            // Any other event that carries a Cap payload throws inside the
                            // dispatcher callback.
                            throw new ArgumentOutOfRangeException(nameof(eventId), eventId, null);
                    }
                    // Cap events return here, so the separator line is written only for list
                    // events.
                    return;
                }
                if (!(param is List<string> entries))
                {
                    return;
                }
                switch (eventId)
                {
                    case EVENT_ID.BOX_ADDED:
                        NewMessage($"Box {Resources.Recognized} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        // Reads entries[0], so a BOX_ADDED list must hold at least one entry.
                        DescriptionExtendOrChange(entries);
                        break;

                    case EVENT_ID.BOX_REMOVED:
                        NewMessage($"Box {Resources.Removed} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.SYNC_START:
                        NewMessage($"Sync {Resources.Started} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.SYNC_END:
                        NewMessage($"Sync {Resources.Terminated} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.SYNC_FAILED:
                        NewMessage($"Sync {Resources.Failed} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.IND_INPUT:
                        NewMessage($"Ind {Resources.Input} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.MEASURED_VALUE:
                        NewMessage($"{Resources.MeasuredValue} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.BATTERY_LOW:
                        NewMessage($"{Resources.BatteryLow}");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.TIMEOUT:
                        NewMessage($"Timeout ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.ERROR:
                        // Unlike NewMessage, this header is appended at the end of Messages with
                        // no timestamp, while the entries after it go to the top.
                        Messages.Add($"{Resources.Error} {Resources.Recognized} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.SLOT_ATTACHED:
                        Messages.Add($"Slot {Resources.Recognized} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.SLOT_DETACHED:
                        Messages.Add($"Slot {Resources.Removed} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    //LIST Callback
                    case EVENT_ID.CAP_ADDED:
                        Messages.Add($"LIST: CAP {Resources.Added} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    case EVENT_ID.CAP_REMOVED:

                        TesaTwinCapChannel search = null;

                        lock (_threadLock)
                        {
                            // This matches the removed probe by slot, not by ID. The slot is read
                            // from entries[1], so the list must hold at least two entries. The last
                            // match wins if several channels share a slot.
                            foreach (var x in NewChannels.Where(x => Conversions.ByteToSlot(BASE.TWIN_CAP, x.ChannelNumber) == Conversions.StringToSlot(entries[1])))
                            {
                                search = x;
                            }
                        }

                        // Nothing is logged when no channel sits in the reported slot.
                        if (search != null)
                        {
                            lock (_threadLock)
                            {
                                NewChannels.Remove(search);
                            }

                            NewMessage($"LIST: CAP {Resources.Removed} ...");
                            foreach (var t in entries)
                            {
                                NewMessage(t);
                            }
                        }
                        break;

                    //LIST Callback
                    case EVENT_ID.CAP_DATA:
                        Messages.Add($"LIST:  CAP {Resources.Data} ...");
                        foreach (var t in entries)
                        {
                            NewMessage(t);
                        }
                        break;

                    default:
                        // A list payload with any event not listed above throws inside the
                        // dispatcher callback, so the separator below is not written.
                        throw new ArgumentOutOfRangeException(nameof(eventId), eventId, null);
                }

                // Appended at the end after every list event that does not throw, while
                // timestamped lines are inserted at the top.
                Messages.Add("--------------------------------------------");
            }));
        }

        private void NewMessage(string text)
        {
            // The newest line goes to index 0 with a UTC time to the millisecond, such as
            // "14:03:07.125 => Timeout ...".
            Messages.Insert(0, $"{DateTime.UtcNow:HH:mm:ss.fff} => {text}");
        }

        /// <summary>
        /// The first box seen names the device if it has no description yet. A different box name
        /// does not overwrite it; the user is told instead. entries must not be empty.
        /// </summary>
        private void DescriptionExtendOrChange(List<string> entries)
        {
            if (string.IsNullOrEmpty(Device.Description))
            {
                // Setting the view-model property raises its change notification before the same
                // text is copied to the device.
                Description = entries[0];
                Device.Description = Description;
                return;
            }

            // The comparison is ordinal and case-sensitive; a matching box name shows no dialog.
            if (string.CompareOrdinal(Device.Description, entries[0]) != 0)
            {
                _virtualMuxDialogs.ShowMessage($"{Resources.AddNewTesaTwinDevice}", $"{Resources.New} Box {Resources.Recognized}", DialogButton.Ok, DialogImage.Information);
            }
        }

        /// <summary>
        /// Has an empty body; this class only ever detaches it from the port, in the disconnect
        /// command.
        /// </summary>
        private void CommunicationPortOnComportDataReceived(object sender, object s)
        {
        }

        protected override void DeviceSelectionMessageChanged(IDevice device)
        {
            // A selection of the same device, compared by Guid, keeps the screen open.
            if (Device.Guid == device.Guid)
            {
                return;
            }

            // Marking the close as outside makes DestroyViewToWindow skip reactivating this
            // device's view before Cancel runs.
            IsOutSideEvent = true;
            OnCancelExecute(null);
        }

        protected override void VirtualMuxPortStateChanged(bool state)
        {
            // Only a true state closes the screen; false is ignored.
            if (!state)
            {
                return;
            }

            IsOutSideEvent = true;
            OnCancelExecute(null);
        }

        #endregion methode(s)

        #region Field(s)

        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Guards every read and write of NewChannels in this class, both from commands and from
        /// dispatcher callbacks.
        /// </summary>
        private readonly object _threadLock = new object();

        private IVirtualMuxExecutor _executor;

        private string _description;

        private int _virtualChannelNumber;

        private bool _isInSearchMode;

        /// <summary>
        /// Assigned only by the four-argument constructor and shared with other users through the
        /// service locator, so Init runs at most once per instance.
        /// </summary>
        private ManageCommunication _manageCommunication;

        private readonly IDialogService _virtualMuxDialogs;

        private readonly ICommand _searchBoxCommand;

        private readonly ICommand _disconnectCommand;

        private readonly ICommand _cancelCommand;

        private readonly ICommand _applyCommand;

        #endregion Field(s)
    }
}
