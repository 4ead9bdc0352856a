/*
 * Holds the settings and open/closed state shared by the port classes, and exposes five events
 * whose subscriber lists are updated without locks. Each setting lives in a private field behind a
 * property whose setter raises a property-change notification through the inherited
 * OnPropertyChanged. The events are raised only through the protected On... helpers and
 * SendMessage(string), so a subclass reports received data, pin changes, errors and open-state
 * changes by calling those helpers. The base Connect, Disconnect and Dispose only set IsPortOpen.
 * SendMessageToPort, the three-argument SendMessage, InitializePort and GetAntDevice throw
 * NotImplementedException unless a subclass overrides them.
 */
namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    using System;
    using System.Threading;

    using FennoLin.VMux.Core.Interfaces;

    using Core.Enums;

    /// <summary> This is the base class for all port implementations.</summary>
    public abstract class PortBase : CommonNotification, ICommunication, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Only this class and subclasses can assign it, and unlike the other properties it raises
        /// no change notification.
        /// </summary>
        public OutputPortType OutputPortType { get; protected set; }

        /// <summary> Name of the port.</summary>
        public virtual string PortName
        {
            get => _portName;
            set
            {
                // Unlike the other setters, this one has no equality check, so assigning the same
                // name again still raises a notification.
                _portName = value;
                OnPropertyChanged(nameof(PortName));
            }
        }

        /// <summary> Databits of the port.</summary>
        public virtual int DataBits
        {
            get => _dataBits;
            set
            {
                // Skips the notification when the value is unchanged, so setting DataBits to 8
                // twice raises PropertyChanged only once; the later setters follow the same
                // pattern.
                if (_dataBits == value)
                {
                    return;
                }

                _dataBits = value;
                OnPropertyChanged(nameof(DataBits));
            }
        }

        /// <summary> Databaud of the port.</summary>
        public virtual int DataBaud
        {
            get => _dataBaud;
            set
            {
                if (_dataBaud == value)
                {
                    return;
                }

                _dataBaud = value;
                OnPropertyChanged(nameof(DataBaud));
            }
        }

        /// <summary> TCP/IP Port.</summary>
        public int TcpPort
        {
            // Not virtual, unlike the other settings, so subclasses cannot override how the TCP
            // port is stored.
            get => _tcpPort;
            set
            {
                if (_tcpPort == value)
                {
                    return;
                }

                _tcpPort = value;
                OnPropertyChanged(nameof(TcpPort));
            }
        }

        /// <summary> Flag that indicates whether the port is open or not.</summary>
        public virtual bool IsPortOpen
        {
            get => _isPortOpen;
            set
            {
                if (_isPortOpen == value)
                {
                    return;
                }

                // Raises only PropertyChanged; PortOpenChangedHandler subscribers are not notified
                // here and are reached only through OnPortOpenChangedHandler.
                _isPortOpen = value;
                OnPropertyChanged(nameof(IsPortOpen));
            }
        }

        /// <summary> Write Timeout of the port.</summary>
        public virtual int WriteTimeout
        {
            get => _writeTimeout;
            set
            {
                if (_writeTimeout == value)
                {
                    return;
                }

                _writeTimeout = value;
                OnPropertyChanged(nameof(WriteTimeout));
            }
        }

        /// <summary> Read Timeout of the port.</summary>
        public virtual int ReadTimeOut
        {
            get => _readTimeOut;
            set
            {
                if (_readTimeOut == value)
                {
                    return;
                }

                _readTimeOut = value;
                OnPropertyChanged(nameof(ReadTimeOut));
            }
        }

        /// <summary> Newline Character of the port.</summary>
        public virtual string NewLineChar
        {
            get => _newLineChar;
            set
            {
                // String == compares by value, so assigning an equal string, or null when already
                // null, raises no notification.
                if (_newLineChar == value)
                {
                    return;
                }

                _newLineChar = value;
                OnPropertyChanged(nameof(NewLineChar));
            }
        }


        public virtual string NewLineCharOut
        {
            get => _newLineCharOut;
            set
            {
                if (_newLineCharOut == value)
                {
                    return;
                }

                _newLineCharOut = value;
                OnPropertyChanged(nameof(NewLineCharOut));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary> Event handler for a changed port open state.</summary>
        [NonSerialized]
        private EventHandler<bool> _portOpenEventHandler;

        /// <summary> Event handler for data received from the port.</summary>
        [NonSerialized]
        private EventHandler<object> _comportDataReceivedEventHandler;

        /// <summary> Event handler for the receiving of a virtual mux executor.</summary>
        [NonSerialized]
        private EventHandler<string> _virtualMuxExecutorReceivedEventHandler;

        /// <summary> Event handler for the ring indicator pin - com port.</summary>
        [NonSerialized]
        private EventHandler<string> _ringIndicatorPinChangedEventHandler;

        /// <summary>
        /// Backing list for ErrorStateChangedHandler; like the other handler fields it is excluded
        /// from serialization, so subscribers are not stored with the port.
        /// </summary>
        [NonSerialized]
        private EventHandler<string> _errorStateChangedEventHandler;

        /// <summary> Event for a changed port open state.</summary>
        public event EventHandler<bool> PortOpenChangedHandler
        {
            add
            {
                // Lock-free update: take a snapshot, build the new list and swap it in only if the
                // field still holds the snapshot. If another thread changed the field meanwhile,
                // CompareExchange returns that newer list, which differs from the snapshot, so the
                // loop retries on top of it. For example, two threads adding A and B at once end
                // with a list containing both, not just one.
                EventHandler<bool> eventHandler = _portOpenEventHandler;
                EventHandler<bool> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // Combine with a null snapshot returns just the new handler, so the first
                    // subscription needs no special case.
                    var value2 = (EventHandler<bool>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _portOpenEventHandler, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }

            remove
            {
                EventHandler<bool> eventHandler = _portOpenEventHandler;
                EventHandler<bool> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    // If the handler is not in the list, Remove returns the list unchanged.
                    // Removing the only handler yields null, which the invoke helpers skip through
                    // their ?. checks.
                    var value2 = (EventHandler<bool>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _portOpenEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary> Event for receiving data from the device.</summary>
        public event EventHandler<object> ComportDataReceived
        {
            add
            {
                // Same compare-and-swap loop as PortOpenChangedHandler, applied to the
                // data-received list.
                EventHandler<object> eventHandler = _comportDataReceivedEventHandler;
                EventHandler<object> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    var value2 = (EventHandler<object>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _comportDataReceivedEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<object> eventHandler = _comportDataReceivedEventHandler;
                EventHandler<object> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    var value2 = (EventHandler<object>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _comportDataReceivedEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary> Event for receiving a virtual mux executor.</summary>
        public event EventHandler<string> VirtualMuxExecutorReceivedEventHandler
        {
            add
            {
                // Same compare-and-swap loop, applied to the virtual mux executor list.
                EventHandler<string> eventHandler = _virtualMuxExecutorReceivedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _virtualMuxExecutorReceivedEventHandler, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<string> eventHandler = _virtualMuxExecutorReceivedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _virtualMuxExecutorReceivedEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary> Event for a changed ring indicator pin.</summary>
        public event EventHandler<string> RingIndicatorPinChangedHandler
        {
            add
            {
                // Same compare-and-swap loop, applied to the ring indicator list.
                EventHandler<string> eventHandler = _ringIndicatorPinChangedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _ringIndicatorPinChangedEventHandler, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<string> eventHandler = _ringIndicatorPinChangedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _ringIndicatorPinChangedEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event EventHandler<string> ErrorStateChangedHandler
        {
            add
            {
                // Same compare-and-swap loop, applied to the error-state list.
                EventHandler<string> eventHandler = _errorStateChangedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _errorStateChangedEventHandler, value2, eventHandler2);
                } while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<string> eventHandler = _errorStateChangedEventHandler;
                EventHandler<string> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<string> value2 = (EventHandler<string>)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref _errorStateChangedEventHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        #endregion

        #region Public Methods

        /// <summary> Connects to the specified port.</summary>
        public virtual void Connect()
        {
            // The base does no device work; it only marks the port open, which raises a change
            // notification if it was closed.
            IsPortOpen = true;
        }

        /// <summary> Disconnects from the specified port.</summary>
        public virtual void Disconnect()
        {
            IsPortOpen = false;
        }

        /// <summary> Disposes of the port instance.</summary>
        public override void Dispose()
        {
            // Only clears the open flag; event subscribers stay attached.
            IsPortOpen = false;
        }

        /// <summary> Sends a message.</summary>
        /// <param name="message">Message to send.</param>
        public virtual void SendMessage(string message)
        {
            // Raises VirtualMuxExecutorReceived with this port as sender, passing the message
            // unchanged, including null.
            _virtualMuxExecutorReceivedEventHandler?.Invoke(this, message);
        }

        public virtual void SendMessageToPort(string message)
        {
            throw new NotImplementedException();
        }

        /// <summary> Sends a command to a port.</summary>
        /// <param name="messageOwner">Object which is sending the message.</param>
        /// <param name="baseID">String that identifies the device on this port</param>
        /// <param name="message">Data to be sent.</param>
        public virtual void SendMessage(object messageOwner, string baseID, string message = null)
        {
            // Subclasses that accept commands must override this, because the base throws.
            throw new NotImplementedException();
        }

        /// <summary> Initializes the port instance.</summary>
        public virtual void InitializePort()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnVirtualMuxExecutorReceivedEventHandler(object sender, string s)
        {
            // Passes the caller's sender through rather than this, so a subclass can relay an
            // event that came from another object.
            _virtualMuxExecutorReceivedEventHandler?.Invoke(sender, s);
        }

        /// <summary> Sends the event of a port change.</summary>
        protected virtual void OnPortOpenChangedHandler(bool e)
        {
            // The ?. reads the field once, so an unsubscription on another thread between the
            // check and the call cannot cause a null reference.
            _portOpenEventHandler?.Invoke(this, e);
        }

        /// <summary> Sends the received event of a port.</summary>
        protected virtual void OnComportDataReceivedHandler(object e)
        {
            _comportDataReceivedEventHandler?.Invoke(this, e);
        }

        /// <summary> Sends the ring indicator pin change event.</summary>
        protected virtual void OnRingIndicatorPinChangedHandler(object sender, string s)
        {
            // Sender is passed through unchanged, as in OnVirtualMuxExecutorReceivedEventHandler.
            _ringIndicatorPinChangedEventHandler?.Invoke(sender, s);
        }


        /// <summary> Returns the current ANT device.</summary>
        /// <returns>ANT device</returns>
        public virtual ANT_Managed_Library.ANT_Device GetAntDevice()
        {
            throw new NotImplementedException();
        }

        protected virtual void OnErrorStateChangedHandler(string e)
        {
            // Always reports this port as the sender; WinUSBComPort uses it to report open
            // failures.
            _errorStateChangedEventHandler?.Invoke(this, e);
        }

        #endregion

        #region Fields

        /// <summary>
        /// All settings start at their defaults (null, 0, false) and the setters check no ranges,
        /// so a constructor that skips a setting leaves it at that default.
        /// </summary>
        private string _portName;
        private int _dataBits;
        private int _dataBaud;
        private bool _isPortOpen;
        private int _writeTimeout;
        private int _readTimeOut;
        private int _tcpPort;
        private string _newLineChar;
        private string _newLineCharOut;
        #endregion
    }
}
