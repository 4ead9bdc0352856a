/*
 * Connects the desktop window's settings, port choices and channel list to a virtual mux executor,
 * and persists each user choice to the app settings. The constructor reads the saved settings into
 * properties while _isInitializing is true, so most setters skip saving or registry writes during
 * that phase. It then subscribes to events from the executor, the COM port repository and the
 * validation helper; those events can arrive off the UI thread and are marshalled through the
 * application dispatcher. Connecting goes through OnConnectDevice, either from the bound command
 * or once from the auto-start timer that OnLoaded sets up. Dispose removes the event handlers that
 * the constructor and SetVirtualChannels attached to the repository and the executor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Desktop.Properties;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using Microsoft.Practices.Prism.PubSubEvents;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Infrastructure.Common.Ports.Output;
using System.IO;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    ///     The Mux view model class.
    /// </summary>
    public class VMuxViewModel : 
        CommonNotification,
        IVMuxViewModel
    {
        #region private members

        /// <summary>
        /// Created only by OnLoaded when auto-start is on; the tick handler disables it, so it
        /// fires once.
        /// </summary>
        private DispatcherTimer _timerAutoStart;

        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppSettings _appSettings;
        private readonly IComportRepository _comportRepository;
        private readonly IFolderDialogBrowserService _folderDialogBrowserService;
        private readonly IFolderDialogBrowserSettings _folderDialogBrowserSettings;
        private readonly IDirectoryHelper _directoryHelper;
        private readonly IDialogService _dialogService;
        private readonly IValidationHelper _validationHelper;
        /// <summary>
        /// Language read from settings at startup, kept so UpdateLanguageMessage can tell whether
        /// the user picked a different one; it stays at the enum default if parsing fails.
        /// </summary>
        private readonly LanguageType _languageSelectionOnStart;

        private ObservableCollection<VirtualChannel> _virtualChannels;

        private ICommand _saveConfigCommand;
        public ObservableCollection<VirtualChannel> VirtualChannels
        {
            get => _virtualChannels;
            private set => _virtualChannels = value;
        }

        public ICommand SaveConfigCommand
        {
            get => _saveConfigCommand;
            private set => _saveConfigCommand = value;
        }

        private bool _isSystray;

        /// <summary>
        /// Unlike several other setters this one has no _isInitializing check; the constructor
        /// avoids that by writing the _isSystray field directly.
        /// </summary>
        public bool IsSystray
        {
            get => _isSystray;
            set
            {
               if (_isSystray == value)
                    return;

                _isSystray = value;
                OnPropertyChanged(nameof(IsSystray));

                _appSettings.IsSystray = value;
                _appSettings.SaveSettings();
            }
        }

        private bool _isVirtualKeyLoadButtonEnabled;

        /// <summary>
        ///     Gets or sets the virtual key load button is enabled.
        /// </summary>
        public bool IsVirtualKeyLoadButtonEnabled
        {
            get => _isVirtualKeyLoadButtonEnabled;

            // Runs on every assignment, even when the value is unchanged, so each set saves
            // settings and pushes the state to the executor again.
            set
            {
                _isVirtualKeyLoadButtonEnabled = value;

                _appSettings.IsVirtualLoadButtonEnabled = _isVirtualKeyLoadButtonEnabled;
                OnPropertyChanged(nameof(IsVirtualKeyLoadButtonEnabled));

                // The executor call runs on a thread-pool task and reads the field when it runs,
                // so SaveSettings below may finish before the executor sees the new state.
                Task.Run(ApplyVirtualLoadButtonState);

                _appSettings.SaveSettings();
            }
        }

        private bool _isSaveActive;

        public bool IsSaveActive
        {
            get => _isSaveActive;
            // Set only from the validation helper's ValidationChangedEvent; a false value while
            // the port is open closes the connection right away.
            private set
            {
                _isSaveActive = value;

                if (IsPortOpen && !_isSaveActive)
                    Disconnect();
            }
        }

        /// <summary>
        /// Raised after an auto-start connect when IsSystray is on, so the view can hide its
        /// window.
        /// </summary>
        public event Action HideWindowAction;

        private string _infoMessage;

        public string InfoMessage
        {
            get => _infoMessage;
            set
            {
                _infoMessage = value;
                OnPropertyChanged(nameof(InfoMessage));
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private string _languageMessage;

        public string LanguageMessage
        {
            get => _languageMessage;
            set
            {
                _languageMessage = value;
                OnPropertyChanged(nameof(LanguageMessage));
            }
        }

        private bool _isPortOpen;

        public bool IsPortOpen
        {
            get => _isPortOpen;
            set
            {
                _isPortOpen = value;
                OnPropertyChanged(nameof(IsPortOpen));
            }
        }

        private bool _isAutoStart;
        /// <summary>
        /// True only while the constructor runs; the DataBaud, DataBits, SerializationFilePath,
        /// Language and IsAutoStart setters check it and skip saving or registry writes during that
        /// phase.
        /// </summary>
        private readonly bool _isInitializing;

        /// <summary>
        ///     Value detects whether auto start is enabled
        /// </summary>
        public bool IsAutoStart
        {
            get => _isAutoStart;
            set
            {
                if (_isAutoStart == value)
                    return;

                _isAutoStart = value;
                OnPropertyChanged(nameof(IsAutoStart));

                // Returning here during construction means reading the current registry state does
                // not write it back.
                if (_isInitializing)
                    return;

                SetAutostartRegistryKey();

                MessageLogger<VMuxViewModel>.Log(nameof(IsAutoStart),
                                                   $"Autostart set : {_isAutoStart}");
            }
        }

        /// <summary>
        /// Resets IsAutoStart to false first, then sets it to true if the Run key of the current
        /// user holds the auto-start value name; a missing key leaves it false.
        /// </summary>
        private void RetrieveAutoStartIsActive()
        {
            IsAutoStart = false;

            var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (key == null)
                return;

            // The loop stops at the first matching name, so it acts as an existence test.
            foreach(var item in key.GetValueNames().Where(item => item == "ValvanexVMUX_AutoStart"))
            {
                IsAutoStart = true;
                break;
            }
        }

        /// <summary>
        /// Writes or deletes the auto-start value under the current user's Run key to match
        /// IsAutoStart; if the key cannot be opened, the null-conditional calls do nothing.
        /// </summary>
        private void SetAutostartRegistryKey()
        {
            try
            {
                if (IsAutoStart)
                {
                    var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

                    // The stored path is built from the program's own base directory, so it points
                    // at the executable whatever the working directory is.
                    key?.SetValue("ValvanexVMUX_AutoStart", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Valvanex VMUX.exe"),
                                                         RegistryValueKind.String);
                    
                }
                else
                {
                    var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                    // With throwOnMissingValue set to true, deleting a value that does not exist
                    // throws, and the catch below turns that into a warning dialog.
                    key?.DeleteValue("ValvanexVMUX_AutoStart",throwOnMissingValue: true);
                }
            }
            catch (Exception ex)
            {
                // Any registry failure is shown to the user here and is not rethrown, so
                // IsAutoStart keeps the new value even if the registry was not changed.
                _dialogService.ShowMessage(ex.Message, $"{Resources.SetAutostartRegistryFailed}", DialogButton.Ok, DialogImage.Warning);
            }
        }

        #endregion

        #region constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="VMuxViewModel" /> class.
        /// </summary>
        public VMuxViewModel(IVirtualMuxExecutor virtualMuxExecutor,
                             IEventAggregator eventAggregator,
                             IAppSettings appSettings,
                             IComportRepository comportRepository,
                             IFolderDialogBrowserService folderDialogBrowserService,
                             IFolderDialogBrowserSettings folderDialogBrowserSettings,
                             IDirectoryHelper directoryHelper,
                             IDialogService dialogService,
                             IValidationHelper validationHelper)
        {
            _virtualMuxExecutor = virtualMuxExecutor;
            _eventAggregator = eventAggregator;
            _appSettings = appSettings;
            _comportRepository = comportRepository;
            _folderDialogBrowserService = folderDialogBrowserService;
            _folderDialogBrowserSettings = folderDialogBrowserSettings;
            _directoryHelper = directoryHelper;
            _dialogService = dialogService;
            _validationHelper = validationHelper;

            // These handlers are attached before any setter runs, so validation results that
            // arrive during construction already update ErrorMessage and IsSaveActive.
            _validationHelper.ExceptionHandlingChanged += OnValidationExceptionHandlingChanged;
            _validationHelper.ValidationChangedEvent += OnValidationChangedEvent;

            // Assigned before the settings are loaded, so guarded setters store values without
            // saving them back.
            _isInitializing = true;

            // IsPoint, IsVirtualKeyOutput, IsDoubleChannelAllowed and IsMessageExtended do not
            // check _isInitializing, so loading a value that differs from the field default still
            // saves settings, and IsDoubleChannelAllowed also passes it to the executor.
            IsPoint = _appSettings.FloatingPoint == ".";
            IsVirtualKeyOutput = _appSettings.IsVirtualKeyOutput;
            IsDoubleChannelAllowed = _appSettings.IsDoubleChannelAllowed;
            IsMessageExtended = _appSettings.IsMessageExtended;
            SerializationFilePath = _appSettings.SerializationPath;

            // The fields are written directly, which skips the setters' saves and, for the load
            // button, the executor call.
            _isSystray = appSettings.IsSystray;
            _isVirtualKeyLoadButtonEnabled = appSettings.IsVirtualLoadButtonEnabled;

            // Assigning _language directly skips the Language setter, so no language message
            // appears at startup.
            if (Enum.TryParse<LanguageType>(_appSettings.LanguageType, out var type))
            {
                _language = type;
                _languageSelectionOnStart = type;
            }

            DataBitsCollection = new ObservableCollection<int>(appSettings.DataBitList);
            DataBaudCollection = new ObservableCollection<int>(appSettings.DataBaudList);

            // The port name is copied only for a virtual output COM port; other port types leave
            // OutputPortName unset until the executor reports a port change.
            if (_virtualMuxExecutor.Port is VirtualOutputComPort)
                OutputPortName = virtualMuxExecutor.Port.PortName;

            // Assigned while the field holds its default, so a port type that differs from the
            // default starts ChangePort on a background task.
            if (_virtualMuxExecutor.Port != null)
                OutputPortType = _virtualMuxExecutor.Port.OutputPortType;

            // Set after _isInitializing is true, but this setter has no guard, so assigning a
            // different protocol here still saves settings and switches the executor's strategy.
            OutputProtocolType = appSettings.OutputProtocolType;

            // Builds the channel mirror, the port list and the commands before the event
            // subscriptions below, which refer to them.
            SetVirtualChannels();

            _comportRepository.Update += ComportRepositoryOnUpdate;
            _virtualMuxExecutor.PortOpenChanged += VirtualControllerOnPortOpenChanged;
            _virtualMuxExecutor.OutPutPortChanged += OnOutputPortUpdateEvent;

            // Runs while _isInitializing is true, so setting IsAutoStart here only reflects the
            // registry state and does not rewrite the key.
            RetrieveAutoStartIsActive();

            // Cleared before the channel hint is worked out, so the state at startup is shown once
            // construction ends.
            _isInitializing = false;
            UpdateChannelInfoMessage();
            
        }

        /// <summary>
        /// Only caller that sets IsSaveActive, so the flag always reflects the last result reported
        /// by the validation helper.
        /// </summary>
        private void OnValidationChangedEvent(object sender, bool isSaveActive)
        {
            IsSaveActive = isSaveActive;
        }

        private void OnValidationExceptionHandlingChanged(object sender, string msg)
        {
            ErrorMessage = msg;
        }

        /// <summary>
        ///     Uppdate output port event
        /// </summary>
        /// <param name="communication"></param>
        private async void OnOutputPortUpdateEvent(ICommunication communication)
        {
            // The executor may raise this event from another thread, so the updates run through
            // the UI dispatcher.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Writing the backing field and not OutputPortName skips that setter, which would
                // write the name back to the executor's port.
                if (communication.OutputPortType == OutputPortType.ComPort)
                    _outputPortName = communication.PortName;

                // Update baudrate, bits and OutputPortName
                OnPropertyChanged(nameof(DataBaud));
                OnPropertyChanged(nameof(DataBits));
                OnPropertyChanged(nameof(OutputPortName));
            });
        }

        #endregion

        #region private methods

        /// <summary>
        /// Keeps ComportNames in line with the system's serial ports as the repository reports them
        /// being added or removed.
        /// </summary>
        private void ComportRepositoryOnUpdate(object sender, ComportCollectionChangedArgs e)
        {
            try
            {
                // Events from any sender that is not a port repository are ignored.
                if (!(sender is IComportRepository))
                    return;

                switch (e.ComportMonitorEventType)
                {
                    case ComportMonitorEventType.Insertion:
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // An insertion rebuilds the whole list, sorted by name, and replaces
                            // the collection, so bindings see a new instance.
                            ComportNames = new ObservableCollection<string>(_comportRepository
                                                                                .GetComportNames()
                                                                                .OrderBy(i => i));
                            OnPropertyChanged(nameof(OutputPortName));
                        });
                        break;
                    case ComportMonitorEventType.Removal:
                        Application.Current.Dispatcher.Invoke(
                            () =>
                            {
                                // A removal removes only the names listed in the event that are
                                // present, and raises OutputPortName once for each removed name so
                                // a bound selector can refresh.
                                foreach (string t in e.DifferentComPortList)
                                {
                                    if (ComportNames.Contains(t))
                                    {
                                        ComportNames.Remove(t);
                                        OnPropertyChanged(nameof(OutputPortName));
                                    }
                                }
                            });
                        break;
                    default:
                        // Unknown event types throw here, and the catch below only logs them, so
                        // the list stays as it was.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                MessageLogger<VMuxViewModel>.LogError(ex, "ComportRepositoryOnUpdate exception occurred");
            }
        }

        private void VirtualControllerOnPortOpenChanged(object sender, bool e)
        {
            // Only the executor this view model holds may change IsPortOpen; events from any other
            // sender are dropped.
            if (!(sender is IVirtualMuxExecutor controller) || controller != _virtualMuxExecutor)
                return;

            IsPortOpen = e;
        }

        #region Setting VirtualChannels

        /// <summary>
        /// Called once from the constructor to create the channel mirror, the sorted port list and
        /// the four commands, and to clear ErrorMessage.
        /// </summary>
        private void SetVirtualChannels()
        {
            // VirtualChannels is a separate collection seeded from the executor's list, then kept
            // in step by OnVirtualChannelsCollectionChangeEvent.
            VirtualChannels =
                new ObservableCollection<VirtualChannel>(_virtualMuxExecutor.VirtualChannels);

            _virtualMuxExecutor.VirtualChannels.CollectionChanged += OnVirtualChannelsCollectionChangeEvent;

            ComportNames =
                new ObservableCollection<string>(_comportRepository.GetComportNames().OrderBy(i => i));

            ConnectDeviceCommand = new ActionCommand(OnConnectDevice, CanConnectDevice);
            AddFilePathCommand = new ActionCommand(OnBrowseFolder, CanAddDirectoryPath);
            EnableDisableKeyCommand = new ActionCommand(OnClickEnableDisableVirtualKey, CanClickEnableDisableCommand);
            SaveConfigCommand = new ActionCommand(ExecuteSaveConfigCommand,CanExecuteSaveCommand);
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Saving is handed entirely to the executor, which uses its own channel data.
        /// </summary>
        private void ExecuteSaveConfigCommand(object obj)
        {
            _virtualMuxExecutor.SerializeVMux();
        }

        /// <summary>
        /// Saving is allowed only while the port is closed.
        /// </summary>
        private bool CanExecuteSaveCommand(object obj)
        {
            return !IsPortOpen;
        }

        /// <summary>
        /// The command parameter is expected to be a list of selected channels; any other parameter
        /// makes the command do nothing.
        /// </summary>
        private void OnClickEnableDisableVirtualKey(object obj)
        {
            if (!(obj is IList objList))
                return;

            // Each selected channel is toggled on its own, so a mixed selection of two active and
            // one inactive channel ends as two inactive and one active.
            foreach (VirtualChannel channel in objList)
            {
                if (channel.DeviceChannel.IsActive)
                    channel.DeviceChannel.Disable();
                else
                    channel.DeviceChannel.Enable();
            }
        }

        private bool CanClickEnableDisableCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Mirrors changes of the executor's channel list into VirtualChannels on the UI thread,
        /// using the item lists carried by each change.
        /// </summary>
        private async void OnVirtualChannelsCollectionChangeEvent(object sender, NotifyCollectionChangedEventArgs e)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (VirtualChannel channel in e.NewItems)
                            VirtualChannels.Add(channel);

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (VirtualChannel channel in e.OldItems)
                            VirtualChannels.Remove(channel);

                        break;
                    // Replace and Move are not applied, so after those changes the mirror can
                    // differ in content or order from the executor's list.
                    case NotifyCollectionChangedAction.Replace:
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    // A reset only clears the mirror; items the executor holds after the reset
                    // appear only through later Add notifications.
                    case NotifyCollectionChangedAction.Reset:
                        VirtualChannels.Clear();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        #endregion

        #region private methods - Commands

        /// <summary>
        /// gets the enable virtual key command
        /// </summary>
        public ActionCommand EnableDisableKeyCommand { get; private set; }

        /// <summary>
        ///     Gets the mux channel browser
        /// </summary>
        public ActionCommand AddFilePathCommand { get; private set; }

        /// <summary>
        ///     Gets the connect device command
        /// </summary>
        public ActionCommand ConnectDeviceCommand { get; private set; }
        #endregion

        private string _outputPortName;
        
        private LanguageType _language;

        private OutputProtocolType _outputProtocolType;

        private OutputPortType _outputPortType;

        #endregion

        #region public properties

        private ObservableCollection<int> _dataBaudCollection;

        public ObservableCollection<int> DataBaudCollection
        {
            get => _dataBaudCollection;

            set => _dataBaudCollection = value;
        }

        private ObservableCollection<int> _dataBitsCollection;

        public ObservableCollection<int> DataBitsCollection
        {
            get => _dataBitsCollection;

            set => _dataBitsCollection = value;
        }

        private ObservableCollection<string> _comportNames;

        public ObservableCollection<string> ComportNames
        {
            get => _comportNames;
            set
            {
                _comportNames = value;
                OnPropertyChanged(nameof(ComportNames));
            }
        }

        private int _dataBaud;

        /// <summary>
        /// Writes go straight to the executor's port; if there is no port the value is kept
        /// locally, no change is raised and nothing is saved.
        /// </summary>
        public int DataBaud
        {
            set
            {
                _dataBaud = value;
                if (_virtualMuxExecutor?.Port == null)
                    return;

                _virtualMuxExecutor.Port.DataBaud = _dataBaud;
                OnPropertyChanged(nameof(DataBaud));
                // During construction the port is updated but the setting is not saved again.
                if (_isInitializing)
                    return;

                _appSettings.DataBaud = _dataBaud;
                _appSettings.SaveSettings();
            }
            get
            {
                // The getter prefers the port's current value and copies it into the field, so a
                // value set without a port is replaced once a port exists.
                if (_virtualMuxExecutor?.Port != null)
                    _dataBaud = _virtualMuxExecutor.Port.DataBaud;

                return _dataBaud;
            }
        }

        private int _dataBits;

        public int DataBits
        {
            get
            {
                // Same pattern as DataBaud: the port's value wins when a port exists, and the
                // setter writes to the port before saving.
                if (_virtualMuxExecutor?.Port != null)
                    _dataBits = _virtualMuxExecutor.Port.DataBits;

                return _dataBits;
            }
            set
            {
                _dataBits = value;
                if (_virtualMuxExecutor?.Port == null)
                    return;

                _virtualMuxExecutor.Port.DataBits = _dataBits;
                OnPropertyChanged(nameof(DataBits));
                if (_isInitializing)
                    return;

                _appSettings.DataBits = _dataBits;
                _appSettings.SaveSettings();
            }
        }

        private string _serializeFilePath;

        /// <summary>
        /// The configuration folder path; changes raise a change and are saved except during
        /// construction.
        /// </summary>
        public string SerializationFilePath
        {
            get => _serializeFilePath;

            set
            {
                _serializeFilePath = value;
                OnPropertyChanged(nameof(SerializationFilePath));

                if (_isInitializing)
                    return;

                _appSettings.SerializationPath = _serializeFilePath;
                _appSettings.SaveSettings();
            }
        }

        /// <summary>
        /// Shows a warning first, then opens the folder browser, starting at the current path if
        /// that folder exists or with no preset folder otherwise.
        /// </summary>
        private void OnBrowseFolder(object obj)
        {
            _dialogService.ShowMessage(Resources.ConfigFilePathWarningMessage, Resources.Warning,
                DialogButton.Ok, DialogImage.Question);

            _folderDialogBrowserSettings.Description = Resources.ConfigFilePathSelectionMessage;
            _folderDialogBrowserSettings.SelectedPath = Directory.Exists(SerializationFilePath)
                ? SerializationFilePath
                : string.Empty;

            _folderDialogBrowserService.Initialize(_folderDialogBrowserSettings);

            if (_folderDialogBrowserService.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // The chosen folder is stored only if the directory helper reports it valid; otherwise
            // its error message is shown and the path stays as it was.
            NewDirectoryPath dirPath = _directoryHelper.VerifyNewDirectoryPathWithPermission(_folderDialogBrowserSettings.SelectedPath);

            if (dirPath.IsValid)
            {
                SerializationFilePath = dirPath.DirectoryPath;
                return;
            }

            _dialogService.ShowException(dirPath.ErrorMessage, DialogImage.Warning);
        }

        /// <summary>
        /// Saves the choice and updates the restart hint; setting the same value, or setting it
        /// during construction, does nothing beyond that check.
        /// </summary>
        public LanguageType Language
        {
            get => _language;

            set
            {
                if (_language == value)
                    return;

                _language = value;
                OnPropertyChanged(nameof(Language));

                if (_isInitializing)
                    return;

                _appSettings.LanguageType = _language.ToString();
                _appSettings.SaveSettings();
                UpdateLanguageMessage();
            }
        }

        /// <summary>
        /// Shows a message in the chosen language only when it differs from the start-up language;
        /// choosing the start language again clears the message.
        /// </summary>
        private void UpdateLanguageMessage()
        {
            if (_languageSelectionOnStart != _language)
            {
                switch (_language)
                {
                    case LanguageType.De:
                        LanguageMessage = Resources.LanguageDe;
                        return;
                    case LanguageType.En:
                        LanguageMessage = Resources.LanguageEn;
                        return;
                    case LanguageType.Fr:
                        LanguageMessage = Resources.LanguageFr;
                        return;
                    case LanguageType.It:
                        LanguageMessage = Resources.LanguageIt;
                        return;
                    default:
                        // Any language without its own case falls back to the English resource
                        // with a fixed prefix.
                        LanguageMessage = "Default message : " + Resources.LanguageEn;
                        return;
                }
            }
            LanguageMessage = string.Empty;
        }

        /// <summary>
        /// Value describes the interface type.
        /// </summary>        
        public OutputProtocolType OutputProtocolType
        {
            get => _outputProtocolType;
            // Each change clears InfoMessage, saves the protocol, switches the executor's strategy
            // on a background task, then recalculates the channel hint.
            set
            {
                if (_outputProtocolType == value )
                    return;

                _outputProtocolType = value;
                InfoMessage = string.Empty; 

                OnPropertyChanged(nameof(OutputProtocolType));
                _appSettings.OutputProtocolType = _outputProtocolType;
                _appSettings.SaveSettings();

                // The background task reads the field when it runs, so a quick second change can
                // be the one it applies.
                Task.Run(ChangeOutputProtocolStrategy);
                UpdateChannelInfoMessage();
            }
        }

        /// <summary>
        /// Value describes the port type.
        /// </summary>
        public OutputPortType OutputPortType
        {
            get => _outputPortType;
            set
            {
                if (_outputPortType == value)
                    return;

                _outputPortType = value;
                OnPropertyChanged(nameof(OutputPortType));

                // The executor's port is swapped on a background task, so Port may still be the
                // previous one when this setter returns.
                Task.Run(ChangePort);
            }
        }

        /// <summary>
        ///     Gets or sets the port control info.
        /// </summary>
        public string OutputPortName
        {
            get => _outputPortName;
            set
            {
                // An unchanged, blank or portless value is rejected, but the change is still
                // raised so a bound control reverts to the stored name.
                if (_outputPortName == value || string.IsNullOrWhiteSpace(value) || _virtualMuxExecutor?.Port == null)
                {
                    // reset because bad input
                    OnPropertyChanged(nameof(OutputPortName));
                    return;
                }
                    
                _virtualMuxExecutor.Port.PortName = value;
                _outputPortName = value;
                OnPropertyChanged(nameof(OutputPortName));
            }
        }

        private bool _isPoint;

        /// <summary>
        ///     Gets or sets a value indicating whether the floating point before is used.
        /// </summary>
        public bool IsPoint
        {
            get => _isPoint;

            set
            {
                if (_isPoint == value)
                    return;

                _isPoint = value;
                // The flag is saved as the separator text: true gives a point, false a comma.
                _appSettings.FloatingPoint = _isPoint ? "." : ",";
                _appSettings.SaveSettings();

                OnPropertyChanged(nameof(IsPoint));
            }
        }

        private bool _isDoubleChannelAllowed;

        /// <summary>
        /// Gets or sets the is double channel allowed.
        /// </summary>
        public bool IsDoubleChannelAllowed
        {
            get => _isDoubleChannelAllowed;

            set
            {
                if (_isDoubleChannelAllowed == value)
                    return;

                _isDoubleChannelAllowed = value;

                // Allowing double channels also forces extended messages on; the field is set
                // directly and saved with the same SaveSettings call.
                if (_isDoubleChannelAllowed)
                {
                    _isMessageExtended = true;
                    _appSettings.IsMessageExtended = _isMessageExtended;
                }

                _appSettings.IsDoubleChannelAllowed = value;
                _appSettings.SaveSettings();

                // The executor is told the new value after the settings are saved, and both flags
                // raise changes afterwards.
                _virtualMuxExecutor.IsDoubleChannelAllowed = value;

                OnPropertyChanged(nameof(IsDoubleChannelAllowed));
                OnPropertyChanged(nameof(IsMessageExtended));
            }
        }

        private bool _isVirtualKeyOutput;

        /// <summary>
        ///     Gets or sets a value indicating whether is virtual key output
        /// </summary>
        public bool IsVirtualKeyOutput
        {
            get => _isVirtualKeyOutput;
            set
            {
                if (_isVirtualKeyOutput == value)
                    return;

                _isVirtualKeyOutput = value;

                // Turning virtual key output on forces extended messages off; turning it off
                // leaves them as they were.
                if (_isVirtualKeyOutput)
                {
                    _isMessageExtended = false;
                    _appSettings.IsMessageExtended = _isMessageExtended;
                    OnPropertyChanged(nameof(IsMessageExtended));
                }

                _appSettings.IsVirtualKeyOutput = value;
                _appSettings.SaveSettings();

                OnPropertyChanged(nameof(IsVirtualKeyOutput));
            }
        }

        private bool _isMessageExtended;

        /// <summary>
        ///     Gets or sets a value indicating whether IsMessageExtended
        /// </summary>
        public bool IsMessageExtended
        {
            get => _isMessageExtended;
            set
            {
                // Equal values return early, so nothing is saved when the value does not change.
                if (_isMessageExtended == value)
                    return;

                _isMessageExtended = value;
                _appSettings.IsMessageExtended = _isMessageExtended;
                _appSettings.SaveSettings();

                OnPropertyChanged(nameof(IsMessageExtended));
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Closes the connection and reads the state back from the executor; failures are only
        /// logged, so IsPortOpen keeps its earlier value.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                _virtualMuxExecutor.Disconnect();
                IsPortOpen = _virtualMuxExecutor.IsPortOpen;
            }
            catch (Exception ex)
            {
                MessageLogger<VMuxViewModel>.LogError(ex, nameof(Disconnect), $"Disconnect Exception Handling");
            }
        }

        #region Commands

        /// <summary>
        ///     The on connect serial port.
        /// </summary>
        /// <param name="obj">
        ///     The object.
        /// </param>
        private void OnConnectDevice(object obj)
        {
            // The hint is refreshed and the old error cleared before each connect or disconnect
            // attempt.
            UpdateChannelInfoMessage();
            ErrorMessage = string.Empty;
            try
            {
                // The command toggles: an open port is closed, otherwise the ports are checked and
                // a connection is made.
                if (_virtualMuxExecutor.IsPortOpen)
                {
                    
                    // The load button is switched off before disconnecting only for COM port
                    // output.
                    if (OutputPortType == OutputPortType.ComPort)
                    {
                        _virtualMuxExecutor?.EnableDisableVirtualLoadButton(false);
                    }
                    _virtualMuxExecutor.Disconnect();
                }
                else
                {
                    // Shows a dialog listing any unavailable ports; its result is not used here,
                    // so the IsSaveActive test below decides whether to go on.
                    CheckIfOutputComPortIsAvailable();

                    // IsSaveActive has a private setter and changes only through the validation
                    // helper's ValidationChangedEvent handler, so this check can update it before
                    // it is read.
                    _validationHelper.CheckPortAvailable();
                    if (IsSaveActive)
                        ErrorMessage = string.Empty;

                    else
                    {
                        ErrorMessage = Resources.VMuxDongleNotAvailable;
                        return;
                    }

                    // The executor's current protocol is published to other subscribers before
                    // connecting.
                    _eventAggregator.GetEvent<OutputProtocolMessageEvent>().Publish(_virtualMuxExecutor.OutputProtocolType);
                     
                    _virtualMuxExecutor.Connect();
                    // After connecting, the load button state follows the user setting.
                    _virtualMuxExecutor.EnableDisableVirtualLoadButton(IsVirtualKeyLoadButtonEnabled);
                }
                // Reached after either branch, so the flag follows the executor's real state after
                // opening or closing.
                IsPortOpen = _virtualMuxExecutor.IsPortOpen;
            }
            catch (AggregateException agg)
            {
                // Each inner exception message goes on its own line, so the dialog shows them all
                // together.
                var sbMessage = new StringBuilder();

                foreach (Exception ex in agg.InnerExceptions)
                    sbMessage.AppendLine(ex.Message);

                _dialogService.ShowException(sbMessage.ToString(), DialogImage.Warning);

                MessageLogger<VMuxViewModel>.LogWarning(nameof(OnConnectDevice), $"Aggregate Exception {sbMessage.ToString()}");
            }
            catch (Exception ex)
            {
                _dialogService.ShowException(ex.Message, DialogImage.Warning);
                MessageLogger<VMuxViewModel>.LogError(ex, nameof(OnConnectDevice), $"Exception Handler. "); 
            }
        }

        /// <summary>
        /// True only when the executor has a port and at least one device; a null executor also
        /// gives false.
        /// </summary>
        private bool CanConnectDevice(object arg)
        {
            return !(_virtualMuxExecutor?.Port == null || _virtualMuxExecutor.Devices.Count <= 0);
        }

        private bool CheckIfOutputComPortIsAvailable()
        {
            // The helper returns one message per unavailable port; a null or empty list means
            // every port is available.
            List<string> errorMessageList = CommunicationPortHelper.CheckArePortsAvailable(_virtualMuxExecutor, _comportRepository);

            if (!(errorMessageList?.Count > 0))
                return true;

            var sbMessage = new StringBuilder();

            foreach (string t in errorMessageList)
                sbMessage.AppendLine(t);

            _dialogService.ShowException(sbMessage.ToString(), DialogImage.Warning);
            return false;
        }

        /// <summary>
        /// Determines whether the configuration path can be changed.
        /// </summary>
        /// <param name="arg">The command parameter.</param>
        /// <returns><c>true</c> while the port is closed.</returns>
        private bool CanAddDirectoryPath(object arg)
        {
            return !IsPortOpen;
        }
        #endregion

        /// <summary>
        ///     The on loaded get parameter methode.
        /// </summary>
        /// <returns>The <see cref="bool" />.</returns>
        public bool OnLoaded()
        {
            // With auto-start on, a background-priority timer waits five seconds before trying to
            // connect; otherwise nothing is scheduled.
            if (IsAutoStart)
            {
                _timerAutoStart = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromSeconds(5),
                };
                
                _timerAutoStart.Tick += TimerAutoStart_Tick;
                _timerAutoStart.IsEnabled = true;
                
                // Both branches return true.
                return true;
            }
            
            return true;
        }

        /// <summary>
        /// Runs once: it disables its timer, refreshes the first device, and connects only if the
        /// checks below pass.
        /// </summary>
        private void TimerAutoStart_Tick(object sender, EventArgs e)
        {
            _timerAutoStart.IsEnabled = false;

            if (_virtualMuxExecutor == null)
                return;

            // Only the first device is refreshed; any others are left as they are.
            if (_virtualMuxExecutor.Devices != null && _virtualMuxExecutor.Devices.Count > 0)
                _virtualMuxExecutor.Devices[0].Refresh();
            
            // When Devices is null these checks are skipped and OnConnectDevice is still called.
            if (_virtualMuxExecutor.Devices != null)
            {
                if (_virtualMuxExecutor.Devices.Count <= 0)
                    return;

                if (!IsSaveActive)
                    return;

                if (!CanConnectDevice(null))
                    return;

                if (!CheckIfOutputComPortIsAvailable())
                    return;
            }

            // The same handler as the button, so with the port already open this tick would close
            // it.
            OnConnectDevice(null);

            // The window is hidden after the connect attempt whatever its outcome.
            if (IsSystray)
                HideWindowAction?.Invoke();
        }

        /// <summary>
        ///     The dispose.
        /// </summary>
        public override void Dispose()
        {
            MessageLogger<VMuxViewModel>.Log(nameof(Dispose), nameof(VMuxViewModel),
                "start disposing object ...");

            // The repository is also disposed, so this view model ends its use.
            if (_comportRepository != null)
            {
                _comportRepository.Update -= ComportRepositoryOnUpdate;
                _comportRepository.Dispose();
            }

            // Without an executor there are no executor handlers to remove, so the closing log
            // entry is skipped as well.
            if (_virtualMuxExecutor == null)
                return;

            _virtualMuxExecutor.OutPutPortChanged -= OnOutputPortUpdateEvent;
            _virtualMuxExecutor.VirtualChannels.CollectionChanged -= OnVirtualChannelsCollectionChangeEvent;
            _virtualMuxExecutor.PortOpenChanged -= VirtualControllerOnPortOpenChanged;

            MessageLogger<VMuxViewModel>.Log(nameof(Dispose), nameof(VMuxViewModel),
                "... object disposed");
        }

        #endregion

        #region Set data to Executioner

        /// <summary>
        /// Called on a background task from the IsVirtualKeyLoadButtonEnabled setter; it reads the
        /// field when it runs.
        /// </summary>
        private void ApplyVirtualLoadButtonState()
        {
            _virtualMuxExecutor?.EnableDisableVirtualLoadButton(_isVirtualKeyLoadButtonEnabled);
        }

        private void ChangeOutputProtocolStrategy()
        {
            _virtualMuxExecutor?.ChangeOutputProtocolStrategy(_outputProtocolType);
        }

        private void ChangePort()
        {
             _virtualMuxExecutor?.ChangePort(_outputPortType);
        }

        #endregion

        private void UpdateChannelInfoMessage()
        {
            // Cleared first, so the hint disappears whenever the condition below no longer holds.
            InfoMessage = string.Empty;
            // Channel numbers above 9 together with a Mux10 or Mux50 protocol produce a forwarding
            // hint, for example a channel numbered 10 under Mux10; any other combination leaves the
            // hint empty.
            if (_virtualMuxExecutor?.VirtualChannels?.Any(ch => ch.DeviceChannel.VirtualChannelNumber > 9) == true
                && (OutputProtocolType == OutputProtocolType.Mux10 || OutputProtocolType == OutputProtocolType.Mux50))
            {
                InfoMessage = Resources.ProtocolMux10Mux50ForwardingMessage;
            }
        }
    }
}
