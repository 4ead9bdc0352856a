using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.ServiceLocation;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
	/// <summary>
	/// Output serial port. Its Ring pin acts as a foot-switch trigger, and outgoing values have
	/// their decimal separator adapted. It keeps its own thread, lock, flag and line buffer, apart
	/// from the base class ones.
	/// </summary>
	public sealed class VirtualOutputComPort : ComPort
	{
		#region Fields

		private Thread _comportReceiveThread;
        /// <summary>
        /// This _portName hides the base field. The base constructor already calls this override,
        /// before this class's fields are initialised.
        /// </summary>
        private string _portName;
        private readonly object _theLock;
        private bool _shouldRun;
        private DateTime _lastMessageReceived;
        private StringBuilder _portMessageBuilder;
        private Task _messageHandlerTask = Task.FromResult(0);
		#endregion

		public VirtualOutputComPort(IPortConfig portConfig)
            :base(portConfig)
		{
			_theLock = new object();
			OutputPortType = OutputPortType.ComPort;
            _portMessageBuilder = new StringBuilder();
		}

		#region Overridden Methods

		protected override void PortOnErrorReceived(object sender, SerialErrorReceivedEventArgs serialErrorReceivedEventArgs)
		{
		}

		/// <summary>
		/// A Ring change within 100 ms of the last one is treated as bounce and ignored. Any pin
		/// change outside the known set throws on the event thread.
		/// </summary>
		protected override void PortOnPinChanged(object sender, SerialPinChangedEventArgs serialPinChangedEventArgs)
		{
			switch (serialPinChangedEventArgs.EventType)
			{
				case SerialPinChange.Ring:
				    var time = DateTime.Now;
                    var delta = time - _lastMessageReceived;
                    _lastMessageReceived = time;
                    if (delta.TotalMilliseconds > 100)
                    {
                        OnRingIndicatorPinChangedHandler(this, GlobalStrings.FootSwitchGetMeasurement);
                    }
					
                    break;

				case SerialPinChange.CtsChanged:
				case SerialPinChange.DsrChanged:
				case SerialPinChange.CDChanged:
				case SerialPinChange.Break:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public override string PortName
		{
			get { return _portName; }
			set
			{
				// The name cannot change while the port is open. An empty name is stored but not
				// passed on to the SerialPort.
				if (IsPortOpen)
					return;

                _portName = value;

                OnPropertyChanged("PortName");

                if (Port == null || string.IsNullOrEmpty(_portName))
					return;

                Port.PortName = _portName;
			}
		}

		#endregion

        #region Public Functions

        /// <summary>
        /// Öffnet die serielle Schnittstelle des Virtuellen Ausgangsports damit bei betätigung des loadbuttons der Fußschalter tatsächlich die messung startet
        /// </summary>
        public void EnableLoadButtonForVirtualKey()
        {
            // The receive thread is stopped right after Connect, while the port stays open, so
            // only the Ring foot switch is still served.
            Connect();

            lock (_theLock)
            {
                _shouldRun = true;
            }
        }

        /// <summary>
        /// Schliesst die serielle Schnittstelle des Virtuellen Ausgangsports
        /// </summary>
        public void DisableLoadButtonForVirtualKey()
        {
            Disconnect();
        }


        #endregion

        #region OverridenMethods

        /// <summary>
        /// Opens the COM port for communication.
        /// </summary>
        /// <exception cref="CannotOpenPortException">A cannot open port exception is thrown if the port could not be opened.</exception>
        public override void Connect()
		{
			if (IsPortOpen)
				return ;

            IsDisconnect = false;

			if (Port == null && !string.IsNullOrEmpty(PortName))
			{
				try
				{
					InitializePort();
				}
				catch (Exception)
				{
					throw;
				}
			}

            if (Port == null)
            {
                throw new NullReferenceException("Port " + PortName + " " + Resources.IsNull);
            }

			var start = DateTime.Now;


            while (DateTime.Now - start < new TimeSpan(0, 0, 5))
            {
                try
                {
                    Port.Open();
                    IsPortOpen = true;
                }
                catch (System.IO.IOException)
                {
                    Thread.Sleep(100);
                    continue;
                }

                break;
            }

            if (!IsPortOpen)
			{
				throw new CannotOpenPortException("Port " + PortName + " " + Resources.CannotOpenPort);
			}

			Port.DiscardInBuffer();
			Port.DiscardOutBuffer();
			// The handler is removed first so that repeated Connect calls never attach it twice.
			Port.PinChanged -= PortOnPinChanged;
			Port.PinChanged += PortOnPinChanged;

			_portMessageBuilder.Clear();

			lock (_theLock)
			{
				_comportReceiveThread = new Thread(ComDataReceiverThreadRun);
				_shouldRun = false;
				_comportReceiveThread.Start();
			}


		}

		private void ComDataReceiverThreadRun()
		{
            if (Port == null)
				return ;
            
			while (true)
			{

				lock (_theLock)
				{
                    if (_shouldRun || _comportReceiveThread != Thread.CurrentThread)
					{
						break;
					}
				}

				try
				{
                    if (Port.BytesToRead > 0)
					{
                        var size = Port.BytesToRead;
                        var messageBytes = new byte[size];
                        Port.Read(messageBytes, 0, size);

                        _messageHandlerTask = _messageHandlerTask.ContinueWith(_ => PortBytesReceivedMessageHandler(messageBytes));
					}
					else
					{
						Thread.Sleep(200);
					}
				}
				catch (Exception ex)
				{
				    IsDisconnect = true;

                    Application.Current.Dispatcher.InvokeAsync(() => IsPortOpen = false);

                    OnErrorStateChangedHandler(PortName + " " + ex.Message);

					break;
				}
			}
		}

		private void PortBytesReceivedMessageHandler(byte[] b)
		{
			foreach (var t in b)
			{
				// Same line splitting as ComPort, but without the 10 ms pause after each line.
				if (t == 0x0D && _portMessageBuilder.Length > 0)
				{
					OnComportDataReceivedHandler(_portMessageBuilder.ToString());
					_portMessageBuilder.Clear();
				}
				else if (t > 0x1F & t < 0x7F)
				{
                    _portMessageBuilder.Append(Convert.ToChar(t));
				}
			}
		}

        /// <summary>
        /// Closes the COM port.
        /// </summary>
        public override void Disconnect()
		{
			IsDisconnect = true;

			lock (_theLock)
			{
				_shouldRun = true;
			}

			if (Port != null)
			{
                Port.Close();
            }

			IsPortOpen = false;
		}

		public override void Dispose()
		{
			// The thread field is cleared without a join. The thread ends on its own once it sees
			// the stop flag or hits the error from the closed port.
			Disconnect();

			_comportReceiveThread = null;
			MessageLogger<VirtualOutputComPort>.LogVerbose("Dispose" , PortName ?? "" ,  "... object disposed");
		}


		/// <summary>
		/// Does the actual Send-Command of the SerialPort
		/// </summary>
		/// <param name="message"></param>
		public override void SendMessage(string message)
		{
			if (Port == null)
				return ;

            var appSettings = ServiceLocator.Current.GetInstance<IAppSettings>();

            // The separator is adapted only when a "W" appears after the first character. Unlike
            // the keyboard port, the text before "W" and any "+" are kept.
            var pos = message.IndexOf("W", StringComparison.Ordinal);
            if (pos > 0 && appSettings != null)
            {
                if (message.IndexOf(".", StringComparison.Ordinal) > 0 && appSettings.FloatingPoint == ",")
                {
                    message = message.Replace(".", appSettings.FloatingPoint);
                    
                }
                else if (message.IndexOf(",", StringComparison.Ordinal) > 0 && appSettings.FloatingPoint == ".")
                {
                    message = message.Replace(",", appSettings.FloatingPoint);
                }
               
            }
		    try
		    {
		        Port.Write(message + this.NewLineCharOut);
            }
		    catch (Exception ex)
		    {
                MessageLogger<VirtualOutputComPort>.LogError(ex, "SendMessage", PortName ?? "" , "Send Message Exception Handling ");
			}
		}

		#endregion
	}

}
