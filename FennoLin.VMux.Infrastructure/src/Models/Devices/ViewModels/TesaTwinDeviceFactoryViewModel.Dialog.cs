/*
 * View-model logic for a dialog that lists Tesa twin factory device entries and exposes cancel,
 * apply and info commands for binding. The constructor stores the injected services, creates an
 * empty device list, wraps each handler and its enable check in an ActionCommand, and only then
 * calls Initialize. Initialize resolves a ManageCommunication from the Unity container and adds
 * one entry built around a new TesaTwinDevice. Apply is enabled only while at least one entry in
 * the list has SelectedDevice set.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Unity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ZalroLio.CM;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    public partial class TesaTwinDeviceFactoryViewModel : CommonNotification
    {
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        private readonly IDeviceStringParseFactory _parseFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUnityContainer _container;

        private readonly ICommand _cancelCommand;
        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers does not fail on
        /// a null delegate.
        /// </summary>
        public event Action CancelAction = () => { };
        private readonly ICommand _applyCommand;
        private readonly ICommand _infoCommand;

        private ObservableCollection<TesaTwinFactoryDevice> _tesaDevices;

        public ICommand CancelCommand => _cancelCommand;
        public ICommand ApplyCommand => _applyCommand;
        public ICommand InfoCommand => _infoCommand;

        public ObservableCollection<TesaTwinFactoryDevice> TesaDevices { get => _tesaDevices; set => _tesaDevices = value; }

        public TesaTwinDeviceFactoryViewModel(IVirtualMuxExecutor virtualMuxExecutor,
                                                IDeviceStringParseFactory parseFactory,
                                                IPortFactory portFactory,
                                                IAppSettings appSettings,
                                                IEventAggregator eventAggregator,
                                                IUnityContainer container)
        {
            _virtualMuxExecutor = virtualMuxExecutor;
            _parseFactory = parseFactory;
            _portFactory = portFactory;
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;
            _container = container;

            // The list must exist before Initialize adds to it and before CanApply queries it.
            TesaDevices = new ObservableCollection<TesaTwinFactoryDevice>();
            // Each ActionCommand pairs an execute handler with its enable check, which a bound
            // control consults.
            _cancelCommand = new ActionCommand(Cancel, CanCancel);
            _applyCommand = new ActionCommand(Apply, CanApply);
            _infoCommand = new ActionCommand(ShowInfo, CanShowInfo);

            // Runs last so that the container, parse factory and settings fields it reads are
            // already assigned.
            Initialize();
        }

        private void Initialize()
        {
            // Resolved from the container at this point rather than injected, then handed to the
            // new device.
            var manageCommunication = _container.Resolve<ManageCommunication>();
            // Exactly one entry is added, so the dialog opens with a single device in the list.
            TesaDevices.Add(new TesaTwinFactoryDevice(new TesaTwinDevice(_parseFactory,
                                                                        _appSettings,
                                                                        manageCommunication,
                                                                        _eventAggregator),
                                                                        _portFactory,
                                                                        _appSettings));
        }

        /// <summary>
        /// Always true, so Cancel is never disabled.
        /// </summary>
        private bool CanCancel(object obj)
        {
            return true;
        }

        private void Cancel(object obj)
        {
            OnCancelAction();
        }

        private void Apply(object obj)
        {
            throw new NotImplementedException();
        }

        private bool CanApply(object obj)
        {
            // An empty list gives false. With two entries whose SelectedDevice values are false
            // and true, Any returns true and Apply is enabled.
            return TesaDevices.Any(td => td.SelectedDevice);
        }

        private void ShowInfo(object obj)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Always true, so Info is never disabled.
        /// </summary>
        private bool CanShowInfo(object obj)
        {
            return true;
        }

        /// <summary>
        /// Cancel goes through this protected virtual hook, so a derived class can override what
        /// cancelling does.
        /// </summary>
        protected virtual void OnCancelAction()
        {
            throw new NotImplementedException("Method OnCancelAction in class TesaTwinDeviceFactoryViewModel  not implemented yet");
        }
    }
}
