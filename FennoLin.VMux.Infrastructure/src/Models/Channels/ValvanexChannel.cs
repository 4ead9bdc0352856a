/*
 * Drives one Valvanex channel over its parent device's communication port. Activating sends "E"
 * plus the telegram string and subscribes to port data; deactivating sends "D" and unsubscribes.
 * GetMeasurement sends the telegram string and starts a timeout timer. A parsed reply sets a flag,
 * raises the data event and updates Measurement on the UI dispatcher. A timer tick without that
 * flag reports a timeout string built from the virtual channel number in the same way. Until
 * InitializeChannel runs, the timer is null and a measurement request starts no timeout.
 */
using System;
using Microsoft.Practices.Prism.PubSubEvents;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using System.Timers;
using FennoLin.VMux.Core;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Timer = System.Timers.Timer;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class ValvanexChannel : ChannelBase
    {
        #region Member

        /// <summary>
        /// Null until InitializeChannel; every access holds _timerLockObject.
        /// </summary>
        private Timer _channelTimeoutTimer;

        /// <summary>
        /// Milliseconds, so a requested measurement with no reply is reported as timed out after
        /// 2.5 seconds.
        /// </summary>
        private double _channelTimeoutInterval = 2500;

        private readonly object _timerLockObject;

        private readonly object _timeoutFlagLock;

        /// <summary>
        /// Set by a parsed reply and cleared by the next timer tick, which then skips the timeout
        /// message; it stays set until some tick consumes it.
        /// </summary>
        private bool _channelTimeoutMessageSendToVMux;

        private bool _canEnableDisable;

        private bool _isMeasurementRequested;

        #endregion

        #region Constructor 

        public ValvanexChannel()
        {
            _timerLockObject = new object();
            _timeoutFlagLock = new object();
            // Setting IsActive runs ConnectOrDisconnect, but ParentDevice is not set yet, so the resulting
            // Connect sends nothing and attaches no handler.
            IsActive = true;
            DeviceName = string.Empty;
            // Toggles IsActive through Enable or Disable, so the change and its enable or disable
            // telegram run on the UI dispatcher.
            EnableDisableCommand = new ActionCommand(o =>
            {
                if (IsActive.Equals(true))
                {
                    Disable();
                }
                else
                {
                    Enable();
                }
            }, o => true);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Setting true enables the timer if it exists; setting false does not stop it, only the
        /// Elapsed handler disables it.
        /// </summary>
        public bool IsMeasurementRequested
        {
            get => _isMeasurementRequested;
            set
            {
                _isMeasurementRequested = value;
                if (_isMeasurementRequested)
                {
                    lock (_timerLockObject)
                    {
                        if (_channelTimeoutTimer != null)
                            _channelTimeoutTimer.Enabled = true;
                    }
                }
            }
        }

        public bool CanEnableDisable
        {
            get => _canEnableDisable; 
            set
            {
                _canEnableDisable = value;
                OnPropertyChanged(nameof(CanEnableDisable));
            }
        }

        #endregion

        #region Override Properties

        /// <summary>
        /// Every assignment, even of the current value, raises change notification and sends the
        /// enable or disable telegram.
        /// </summary>
        public override bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
                ConnectOrDisconnect(_isActive);
            }
        }

        #endregion

        #region Override Methods

        protected override void SetVirtualChannelAsTelegramString()
        {
           
        }

        /// <summary>
        /// Make timeout timer disposable
        /// </summary>
        public override void Dispose()
        {
            // The timer is unhooked and disposed but left assigned.
            lock (_timerLockObject)
            {
                if (_channelTimeoutTimer != null)
                {
                    _channelTimeoutTimer.Elapsed -= TimeoutTimerOnElapsed;
                    _channelTimeoutTimer?.Dispose();
                }
            }

            if (ParentDevice?.CommunicationPort != null)
                ParentDevice.CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
            MessageLogger<ValvanexChannel>.LogVerbose("Dispose", DeviceName, "Channel disposed");
        }

        /// <summary>
        /// Initialize timeout timer
        /// </summary>
        public override void  InitializeChannel()
        {
            lock (_timerLockObject)
            {
                // Each call replaces the timer; it stays disabled until a measurement is
                // requested.
                _channelTimeoutTimer = new Timer
                {
                    Interval = _channelTimeoutInterval,
                    Enabled = false
                };

                _channelTimeoutTimer.Elapsed -= TimeoutTimerOnElapsed;
                _channelTimeoutTimer.Elapsed += TimeoutTimerOnElapsed;
            }
            MessageLogger<ValvanexChannel>.LogVerbose("InitializeChannel", DeviceName, "Timeout message timer initialized");
        }

        /// <summary>
        /// Handle timeout when IO-Box cannot read a valvanex sensor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeoutTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            MessageLogger<ValvanexChannel>.LogVerbose("TimeoutTimerOnElapsed", DeviceName, "Timeout timer elapsed");
            lock (_timerLockObject)
            {
                // Disabling first limits each request to a single tick, since the timer would
                // otherwise fire again every interval.
                _channelTimeoutTimer.Enabled = false;
            }

            lock (_timeoutFlagLock)
            {
                // A reply arrived during this interval, so the flag is consumed and no timeout is
                // reported.
                if (_channelTimeoutMessageSendToVMux.Equals(true))
                {
                    _channelTimeoutMessageSendToVMux = false;
                    return;
                }
            }

            IsMeasurementRequested = false;
            // With VirtualChannelNumber 8 the parser gets "08" followed by the timeout marker; a
            // null or empty result, including when there is no parent or parser, reports nothing.
            var timeoutString = ParentDevice?.Parser?.ParseChannel(this, string.Format("{0:D2}", VirtualChannelNumber) + GlobalStrings.ChannelTimeOutString);
            if (string.IsNullOrEmpty(timeoutString))
                return;
            MessageLogger<ValvanexChannel>.LogVerbose("TimeoutTimerOnElapsed", DeviceName,"Fire timeout message: " + timeoutString);
            OnDataReceived(this, timeoutString);
            // The data event is raised on the timer thread first; Invoke then blocks it until the
            // UI thread has set Measurement.
            System.Windows.Application.Current.Dispatcher.Invoke(()  =>Measurement = timeoutString);
        }

        /// <summary>
        /// Enable or Disable...
        /// </summary>
        /// <param name="isEnabled"></param>
        private void ConnectOrDisconnect(bool isEnabled)
        {
            if (isEnabled.Equals(true))
            {
                Connect();
            }
            else
            {

             Disconnect();

            }

        }
        
        /// <summary>
        /// Updates The Measurement
        /// </summary>
        /// <param name="baseID"></param>
        public override void GetMeasurement(string baseID = null)
        {
            // An inactive channel sends nothing and leaves the timer off.
            if (IsActive.Equals(false))
            {
                return;
            }
            IsMeasurementRequested = true;
            ParentDevice?.CommunicationPort?.SendMessageToPort(TelegramString);
        }

        /// <summary>
        /// Only Close Sensor if the sensor can be opend and closed
        /// </summary>
        public override void Connect()
        {
            if (CanEnableDisable.Equals(true))
            {
                // With TelegramString "04" this sends "E04".
                ParentDevice?.CommunicationPort?.SendMessageToPort("E" + TelegramString);
            }
            else
            {
                MessageLogger<ValvanexChannel>.LogWarning("Connect", DeviceName, "Can not close channel! The flag CanEnableDisable is not activated");
            }
           
            if (ParentDevice?.CommunicationPort == null)
                return;
            // Removing before adding keeps exactly one subscription when Connect runs repeatedly.
            ParentDevice.CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
            ParentDevice.CommunicationPort.ComportDataReceived += CommunicationPortOnComportDataReceived;
        }

        private void CommunicationPortOnComportDataReceived(object sender, object e)
        {
            // Every message on the parent's port reaches this handler; an empty parse result is
            // ignored and leaves any running timeout in place.
            var channelMessage = ParentDevice.Parser.ParseChannel(this, e.ToString());
            MessageLogger<ValvanexChannel>.LogVerbose("CommunicationPortOnComportDataReceived", DeviceName ,$"ParentDevice: { ParentDevice.DeviceName } received original: {e} <=> {channelMessage}");
            if (string.IsNullOrEmpty(channelMessage))
                return;
            // The flag is set before the request is cleared so the pending tick skips the timeout.
            lock (_timeoutFlagLock)
                  _channelTimeoutMessageSendToVMux = true;
            IsMeasurementRequested = false;
            MessageLogger<ValvanexChannel>.LogVerbose("CommunicationPortOnComportDataReceived", DeviceName, "Fire measure result: " + channelMessage);
            OnDataReceived(this, channelMessage);
            System.Windows.Application.Current.Dispatcher.Invoke(() => Measurement = channelMessage);
        }

        /// <summary>
        /// Only Close Sensor if the sensor can be opend and closed
        /// </summary>
        public override void Disconnect()
        {
            if (CanEnableDisable.Equals(true))
            {
                ParentDevice?.CommunicationPort?.SendMessageToPort("D" + TelegramString);
            }
            else
            {
                MessageLogger<ValvanexChannel>.LogWarning("Disconnect", DeviceName, "Can not close channel! The flag CanEnableDisable is not activated");
            }
            if (ParentDevice?.CommunicationPort != null) 
                ParentDevice.CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
        }

        /// <summary>
        /// async void: the IsActive change is queued to the UI dispatcher, and callers cannot await
        /// it or catch its exceptions.
        /// </summary>
        public override async void Enable()
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => IsActive = true);
        }

        public override async void Disable()
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => IsActive = false);
        }

        #endregion
    }
}
