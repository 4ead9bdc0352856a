using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Properties;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
	/// <summary>
	/// Serial input port: a background thread polls the port, cuts the incoming bytes into lines at
	/// carriage return and raises them as received data. The constructor copies the configuration
	/// and builds the SerialPort at once.
	/// </summary>
	public class ComPort : PortBase
	{
		#region Fields

        private Thread _comportReceiveThread;
        private bool _comportReceiveThreadShouldRun;
        private readonly StringBuilder _portMessageBuilder;
        private readonly object _comportThreadLock;
        private Task _messageHandlerTask = Task.FromResult(0);

		private int _dataBaud;
		private int _dataBits;
		protected bool IsDisconnect;
		private bool _isPortOpen;
		private string _newLineChar;
        private string _portName;
        private int _readTimeOut;
		private int _writeTimeout;
        private SerialPort _serialPort;
        private Parity _parity;
		#endregion

		#region Ctor 

        public ComPort(IPortConfig config)
		{
            // The builder and the lock are created before the property setters run, because the
            // setters and InitializePort can already touch the port.
            _portMessageBuilder = new StringBuilder();
            _comportThreadLock = new object();

            PortName = config.PortName;
            DataBaud = config.DataBaud;
            DataBits = config.DataBits;
            ReadTimeOut = config.ReadTimeOut;
            WriteTimeout = config.WriteTimeOut;
            NewLineChar = config.NewLineCharString;
            NewLineCharOut = config.NewLineCharStringOut;
            Parity = config.Parity;

            OutputPortType = Core.Enums.OutputPortType.Unknown;

			// Port stays null when the configuration has no PortName; Connect then only logs a
			// warning and returns.
			InitializePort();
		}

		#endregion //Ctor

		#region Properties

        public SerialPort Port
        {
            get { return _serialPort; }
            internal set { _serialPort = value; }
        }

		public override string PortName
		{
			get { return _portName; }
			set 
            { 
                _portName = value;
				if (Port != null)
				{
                    Port.PortName = _portName;
				}

				OnPropertyChanged("PortName");
			}
		}

		public override int DataBits
		{
			get { return _dataBits; }
			set
			{
				_dataBits = value;
				if (Port != null)
				{
                    Port.DataBits = _dataBits;
				}

				OnPropertyChanged("DataBits");
			}
		}

		public override int DataBaud
		{
			get { return _dataBaud; }
			set
			{
				_dataBaud = value;
				if (Port != null)
				{
                    Port.BaudRate = _dataBaud;
				}

				OnPropertyChanged("DataBaud");
			}
		}

		public Parity Parity
		{
            get { return _parity; }
			set
			{
                _parity = value;
                if (Port != null)
				{
                    Port.Parity = _parity;
				}

				OnPropertyChanged("Parity");
			}

		}

		public override bool IsPortOpen
		{
			get { return _isPortOpen; }
			set
			{
				_isPortOpen = value;
				OnPropertyChanged("IsPortOpen");
			}
		}

		public override int WriteTimeout
		{
			get { return _writeTimeout; }
			set
			{
				_writeTimeout = value;
				if (Port != null)
				{
					Port.WriteTimeout = _writeTimeout;
				}

				OnPropertyChanged("WriteTimeout");
			}
		}

		public override int ReadTimeOut
		{
			get { return _readTimeOut; }
			set
			{
				_readTimeOut = value;
				if (Port != null)
				{
                    Port.ReadTimeout = _readTimeOut;
				}

				OnPropertyChanged("ReadTimeOut");
			}
		}

		public override string NewLineChar
		{
			get { return _newLineChar; }
			set
			{
				_newLineChar = value;
				if (Port != null)
				{
                    Port.NewLine = _newLineChar;
				}

				OnPropertyChanged("NewLineChar");
			}
		}

        #endregion //Properties

		#region OverridenMethods

		public override void InitializePort()
		{
			IsPortOpen = false;
            if (string.IsNullOrEmpty(PortName))
            {
                MessageLogger<ComPort>.LogWarning("InitializePort", "PortName can not be null or empty");
                return;
            }

            // DTR and RTS are raised at creation, before Open is called.
            this.Port = new SerialPort( PortName )
            {
				DataBits = DataBits,
				BaudRate = DataBaud,
				ReadTimeout = ReadTimeOut,
				WriteTimeout = WriteTimeout,
				DtrEnable = true,
				RtsEnable = true,
                Parity = Parity
			};

			IsPortOpen = Port.IsOpen;

			// An empty outgoing line ending falls back to the SerialPort default NewLine, so every
			// sent message still ends with a line terminator.
			if (string.IsNullOrEmpty(NewLineCharOut))
			{
                NewLineCharOut = Port.NewLine;
			}
			if (string.IsNullOrEmpty(NewLineChar))
			{
                NewLineChar = Port.NewLine;
			}
			else
			{
                Port.NewLine = NewLineChar;
			}
		}

		/// <summary>
		/// Opens the COM port for communication.
		/// </summary>
		/// <exception cref="CannotOpenPortException">A cannot open port exception is thrown if the port could not be opened.</exception>
		public override void Connect()
        {
            // Because of this early return, the InitializePort branch and the null check further
            // down never run in this class.
            if (Port == null)
            {
                MessageLogger<ComPort>.LogWarning("Connect", PortName,  "Port is null and cannot be changed to state connected" );
                return;
            }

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


			// Open is retried every 100 ms for up to 5 seconds on IOException. Any other
			// exception, such as access denied, leaves the loop and reaches the caller at once.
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

            // Bytes that arrived before Connect are dropped, so the first line raised is always
            // one that started after the port was opened.
            Port.DiscardInBuffer();
            Port.DiscardOutBuffer();

			_portMessageBuilder.Clear();

            lock (_comportThreadLock)
			{
                _comportReceiveThread = new Thread(ComDataReceiverThreadRun);
				// The flag is named "should run", but true means stop. It is reset here so that a
				// new thread started after a Disconnect keeps looping.
				_comportReceiveThreadShouldRun = false;
                _comportReceiveThread.Start();
			}
		}

		/// <summary>
		/// Runs until the stop flag is set or a read throws. A throw marks the port as disconnected
		/// and reports the error text. IsPortOpen is set through the WPF dispatcher, so
		/// Application.Current must exist.
		/// </summary>
		private void ComDataReceiverThreadRun()
		{
            if (Port == null)
				return ;
            
			while (true)
			{
				lock (_comportThreadLock)
				{
					if (_comportReceiveThreadShouldRun || _comportReceiveThread != Thread.CurrentThread)
					{
						break;
					}
				}

				try
				{
                    if (Port.BytesToRead > 0)
					{
                        // BytesToRead is read again here, so size may be larger than the count
                        // tested just above, but it is never zero at this point.
                        var size = Port.BytesToRead;

                        var messageBytes = new byte[size];
                        Port.Read(messageBytes, 0, size);

                        // in richtigem Task bearbeiten
                        _messageHandlerTask = _messageHandlerTask.ContinueWith(_ => PortBytesReceivedMessageHandler(messageBytes));
					}
					else
					{
						Thread.Sleep(200);
					}
				}
				catch (Exception ex)
				{
					lock (_comportThreadLock)
					{
						IsDisconnect = true;
					}

                    Application.Current.Dispatcher.InvokeAsync(() => IsPortOpen = false);

                    OnErrorStateChangedHandler(PortName + " : " + ex.Message);

                    lock (_comportThreadLock)
					{
						break;
					}
				}
			}
		}

		// die empfangenen Messages werden in einem separaten Task an das GUI weitergeleitet. 
		private void PortBytesReceivedMessageHandler(byte[] b)
		{
			// A line ends at CR (0x0D). Only printable ASCII from 0x20 to 0x7E is kept, so LF,
			// other control bytes and non-ASCII bytes are dropped. A CR with nothing buffered is
			// ignored, so no empty line is ever raised. Example: "12.5\r\n" raises "12.5".
			foreach (var t in b)
			{
				if (t == 0x0D && _portMessageBuilder.Length > 0)
				{
					OnComportDataReceivedHandler(_portMessageBuilder.ToString());
					_portMessageBuilder.Clear();
                    Thread.Sleep(10);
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
			// Sets the stop flag, which the receive thread sees on its next pass, at most about
			// 200 ms later. The thread is not joined before the port is closed.
			IsDisconnect = true;

            lock (_comportThreadLock)
			{
                _comportReceiveThreadShouldRun = true;
			}

            if (Port != null)
			{
                Port.ErrorReceived -= PortOnErrorReceived;
                Port.Close();
			}

			IsPortOpen = false;

            MessageLogger<ComPort>.Log("Disconnect",  PortName, "Port is disconnected");
		}


		/// <summary>
		/// Does the actual Send-Command of the SerialPort
		/// </summary>
		/// <param name="message"></param>
		public override void SendMessageToPort(string message)
		{
            if (Port == null)
				return;

            // The open state is read back from the SerialPort itself, so a port that closed
            // underneath is found before the write.
            IsPortOpen = Port.IsOpen;

			try
			{
				if (IsPortOpen)
				{
                    // NewLineCharOut is appended here rather than through WriteLine, so the
                    // outgoing terminator can differ from the incoming NewLine.
                    Port.Write(message + NewLineCharOut);
				}
				else
				{
                    MessageLogger<ComPort>.LogWarning("Cannot write message to port because the port " + PortName + " is closed. Message " + message);
				}
			}
			catch (Exception ex)
			{
                MessageLogger<ComPort>.LogError(ex, "SendMessageToPort",  PortName ?? "", "Exception occurred while sending message: " + message);
			}
		}


		/// <summary>
		/// Disposes this object.
		/// </summary>
		public override void Dispose()
		{
			if (this.Port == null)
				return;

            lock (_comportThreadLock)
			{
                if (Port != null)
				{
                    Port.ErrorReceived -= PortOnErrorReceived;
                    Port.DataReceived -= PortOnDataReceived;
                    Port.DataReceived -= PortOnDataReceived;
                    Port.Close();
				}

			}

			IsDisconnect = true;
			IsPortOpen = false;

            MessageLogger<ComPort>.Log("Dispose",  PortName ?? "" ,  "... object disposed");
		}

		protected virtual void PortOnErrorReceived(object sender, SerialErrorReceivedEventArgs serialErrorReceivedEventArgs)
		{
            MessageLogger<ComPort>.LogWarning("PortOnErrorReceived : " + string.Format("Type : {0} ", serialErrorReceivedEventArgs.EventType) + string.Format("Error : {0}", serialErrorReceivedEventArgs));
			
            lock (_comportThreadLock)
            {
                _comportReceiveThreadShouldRun = true;
            }

			// The receive loop is told to stop, and IsPortOpen mirrors the port's real state
			// afterwards.
			IsPortOpen = Port != null && Port.IsOpen;
		}

		protected virtual void PortOnDataReceived(object sender, SerialDataReceivedEventArgs serialDataReceivedEventArgs)
		{
			try
			{
				var sp = sender as SerialPort;

                if (sp == null)
                {
                    return;
                }

			    // ReadLine blocks until NewLine arrives or ReadTimeout expires. A timeout
			    // exception is only logged.
			    while (sp.BytesToRead > 0)
			    {
                    var message = sp.ReadLine();
                    // im richtigem Task bearbeiten
                    Task.Factory.StartNew(() => PortOnDataReceivedHandler(message));
			    }
			}
			catch (Exception e)
			{
                MessageLogger<ComPort>.LogError(e, "Port data received error occurred ");
			}
		}

		private void PortOnDataReceivedHandler(string comMsg)
		{
            // CR and LF are stripped from both ends of the line, not from the middle.
            OnComportDataReceivedHandler(comMsg.TrimStart(new char[] { '\n', '\r' }).TrimEnd(new char[] { '\n', '\r' }));
		}

		public override string ToString()
		{
			return string.Format("Portname : {0}, Baud : {1}, Databits : {2}", PortName, DataBaud, DataBits);
		}

		protected virtual void PortOnPinChanged(object sender, SerialPinChangedEventArgs serialPinChangedEventArgs)
		{
		}

        #endregion
	}
}
