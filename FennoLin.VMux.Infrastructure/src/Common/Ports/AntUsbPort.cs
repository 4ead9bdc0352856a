/*
 * Wraps one ANT USB dongle selected by StickPosition as a port. InitializePort checks the detected
 * dongle count and opens the device at that position. It then sets the network key, subscribes to
 * serial errors and registers the port with the factory. A three-second retry timer is started
 * whenever initialization gets far enough. Each tick that finds the port closed retries once
 * enough dongles are detected. A serial error releases the device, unregisters the port and marks
 * it closed, so a later tick can reopen it. Listeners learn of device and error changes through
 * AntDeviceStateChanged and AntUsbPortStateChanged.
 */
using System;
using System.Timers;
using ANT_Managed_Library;
using FennoLin.Common.Logger;
using FennoLin.VMux.Infrastructure.Exceptions.Ant;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    /// <summary>
    /// Ant usb common port
    /// </summary>
    public sealed class AntUsbPort : PortBase
    {
        private readonly IPortFactory portFactory;

        private ANT_Device antDevice;
        [NonSerialized]
        private Timer antUsbDeviceCheckTimer;

        public ANT_Device AntDevice
        {
            get { return antDevice; }
            set { antDevice = value; }
        }

        public event Action<ANT_Device> AntDeviceStateChanged;

        public event Action<bool> AntUsbPortStateChanged;

        #region Properties

        public int StickPosition { get; set; }

        public string SerialNumber { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="portFactory">Port factory</param>
        public AntUsbPort(IPortFactory portFactory)
        {
            // -1 means no position assigned. InitializePort then stays closed without starting the
            // retry timer.
            this.StickPosition = -1;
            this.portFactory = portFactory;
            this.PortName = "i-Stick";
        }

        #endregion

        #region All Events and Event handler

        /// <summary>
        /// Inits and starts ant usb device timer
        /// </summary>
        private void InitializeAntUsbDeviceRetryTimer()
        {
            // Only one timer is ever created. Once started, it keeps ticking until Dispose,
            // including while the port is open.
            if (antUsbDeviceCheckTimer != null) return;

            MessageLogger<AntUsbPort>.Log("start initialization ant usb dongle timer");
            antUsbDeviceCheckTimer = new Timer() {Interval = 3000, Enabled = false, AutoReset = true};
            antUsbDeviceCheckTimer.Elapsed += OnAntUsbDeviceCheckTimerEvent;
            antUsbDeviceCheckTimer.Start();
        }

        /// <summary>
        /// Retry handling if ant usb initialization fails
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        private void OnAntUsbDeviceCheckTimerEvent(object sender, ElapsedEventArgs e)
        {
            // Ticks while the port is open do nothing, so the timer only acts after a failure or a
            // serial error.
            if (IsPortOpen) return;

            // Disabling during the check keeps the next tick from starting while InitializePort
            // runs. The timer is re-enabled on both paths.
            antUsbDeviceCheckTimer.Enabled = false;
            // Waits until at least as many dongles are detected as the factory has listed; for
            // example, with 2 listed and 1 detected, the tick is skipped.
            if (ANT_Common.getNumDetectedUSBDevices() < portFactory.GetAntUsbListCount())
            {
                antUsbDeviceCheckTimer.Enabled = true;
                return;
            }

            InitializePort();
            antUsbDeviceCheckTimer.Enabled = true;
        }

        /// <summary>
        /// Method triggers the ant usb device changed event
        /// </summary>
        /// <param name="device">ANT_Device</param>
        private void OnAntDeviceStateChanged(ANT_Device device)
        {
            AntDeviceStateChanged?.Invoke(device);
        }

        /// <summary>
        /// Method triggers on ant usb port state changed
        /// </summary>
        /// <param name="isCriticalError">is critical error</param>
        private void OnAntUsbPortStateChanged(bool isCriticalError)
        {
            AntUsbPortStateChanged?.Invoke(isCriticalError);
        }

        #endregion

        /// <summary>
        /// <see cref="IPort.InitializePort"/>
        /// </summary>
        public override void InitializePort()
        {
            var availableAntDevices = ANT_Common.getNumDetectedUSBDevices();
            // With no dongles detected, the port is marked closed and the retry timer takes over.
            if (availableAntDevices <= 0)
            {
                MessageLogger<AntUsbPort>.LogWarning("No ANT USB dongles available");
                PortName = Resources.Unknown;
                IsPortOpen = false;

                this.InitializeAntUsbDeviceRetryTimer();
                return;
            }

            // Detached early so the handler isn't left attached if a later step returns. It is
            // attached again after the key is set.
            if (AntDevice != null)
            {
                this.AntDevice.serialError -= OnAntDeviceSerialErrorChanged;
            }

            if (this.StickPosition < 0)
            {
                PortName = Resources.Unknown;
                IsPortOpen = false;

                return;
            }

            // The factory result is treated as a zero-based index. A result of 1 needs at least 2
            // detected dongles, otherwise the retry timer waits.
            if (portFactory.ValidateFreeAntPortPosition(this.StickPosition) + 1 > availableAntDevices)
            {
                IsPortOpen = false;
                PortName = Resources.Unknown;

                this.InitializeAntUsbDeviceRetryTimer();
                return;
            }

            try
            {
                // An existing device is reused, and listeners are notified only when a new one is
                // created.
                if (AntDevice == null)
                {
                    AntDevice = new ANT_Device((byte)this.StickPosition, 57600);
                    this.OnAntDeviceStateChanged(AntDevice);
                }

                // A failed key throws into the catch below. The port is then marked closed, but
                // the created device stays in AntDevice for the next attempt.
                this.SetNetworkKey();
                // Removing before adding leaves exactly one subscription even when the device is
                // reused.
                AntDevice.serialError -= OnAntDeviceSerialErrorChanged;
                AntDevice.serialError += OnAntDeviceSerialErrorChanged;

                IsPortOpen = true;
                // Started even on success, so that after a later serial error the next tick
                // reinitializes the port.
                this.InitializeAntUsbDeviceRetryTimer();

                var antDeviceInfo = AntDevice.getDeviceUSBInfo();
                PortName = antDeviceInfo.printProductDescription();
                this.SerialNumber = antDeviceInfo.printSerialString();
                DataBaud = 57600;
                DataBits = 8;

                // The port is registered only after a full success. It is removed again on a
                // serial error or on Dispose.
                portFactory.AddAntUsbPortToList(this);
            }
            catch (Exception ex)
            {
                MessageLogger<AntUsbPort>.LogError(ex, "InitializePort Exception Handling");
                PortName = Resources.Unknown;
                IsPortOpen = false;
            }
        }

        /// <summary>
        /// Method sets the network key
        /// </summary>
        private void SetNetworkKey()
        {
            if (AntDevice == null) return;
            // Sets the key for network 0 from global settings and waits the global response time
            // for confirmation.
            if (!AntDevice.setNetworkKey(0, MahrGlobals.NetWorkKey, MahrGlobals.ResponseWaitTime))
            {
                throw new AntUsbDeviceException(Resources.CannotSetNetworkKey ?? "");
            }
        }

        /// <summary>
        /// Method return ant usb device
        /// </summary>
        /// <returns>Ant device</returns>
        public override ANT_Device GetAntDevice()
        {
            return AntDevice;
        }

        /// <summary>
        /// Method triggers when a serial error or reset occurred
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="error">error</param>
        /// <param name="isCritical">is critical</param>
        private void OnAntDeviceSerialErrorChanged(ANT_Device device, ANT_Device.serialErrorCode error, bool isCritical)
        {
            // Teardown order: notify listeners, unregister the port from the factory, detach the
            // handler, clear AntDevice, report null, dispose the old device, then mark the port
            // closed.
            MessageLogger<AntUsbPort>.LogWarning($"{PortName} serial error occured. Is critical {isCritical}. Error code : {error.ToString()}");

           this.OnAntUsbPortStateChanged(isCritical);
            this.portFactory.RemoveAntUsbPortFromList(this);
            var oldDevice = AntDevice;
            if (oldDevice != null)
            {
                oldDevice.serialError -= OnAntDeviceSerialErrorChanged;
            }
            // Cleared before disposal, so listeners told of null cannot reach the disposed device
            // through AntDevice.
            AntDevice = null;
            this.OnAntDeviceStateChanged(null);
            oldDevice?.Dispose();
            IsPortOpen = false;
        }

        /// <summary>
        /// <see cref="IPort.SendMessage"/>
        /// </summary>
        public override void SendMessage(string message)
        {
            // Nothing is written to the dongle. The message goes to the base class handler with
            // this port as sender.
            OnVirtualMuxExecutorReceivedEventHandler(this, message);
        }

        /// <summary>
        /// Disposes the port
        /// </summary>
        public override void Dispose()
        {
            // The timer is disposed first, so no tick reinitializes the device during teardown.
            antUsbDeviceCheckTimer?.Dispose();
            this.portFactory?.RemoveAntUsbPortFromList(this);
            this.AntDevice?.Dispose();
        }
    }
}
