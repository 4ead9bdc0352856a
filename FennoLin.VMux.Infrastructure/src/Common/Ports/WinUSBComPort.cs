/*
 * Drives an FTDI USB serial device through the D2XX driver wrapper, opening it by serial number
 * and setting baud rate, data bits, no flow control, one stop bit and no parity. Connect first
 * clears the open flag through Disconnect, then opens and configures the device, and reports
 * failures through the inherited error event. Outgoing messages from SendMessage go to the base
 * class, which raises the virtual mux executor event instead of writing to the device.
 */
using FTD2XX_NET;

namespace FennoLin.VMux.Infrastructure.Common.Ports
{
    using System;
    using System.Diagnostics;

    using Core.Interfaces;

    /// <summary> WinUSB - COMPORT with D2XX Driver -> FTDI support only! </summary>
    public class WinUSBComPort : PortBase, IDisposable
    {
        /// <summary>
        /// Stays null when one of the constructors without a serial number is used. OpenAndConfigureDevice
        /// opens the device by this value, not by PortName.
        /// </summary>
        private string _serialNumber;

        /// <summary>
        /// This and the serial-number overload leave DataBaud and DataBits at 0, which
        /// OpenAndConfigureDevice passes to the driver as they are.
        /// </summary>
        public WinUSBComPort(string port)
        {
            PortName = port;
        }

        public WinUSBComPort(string port, string serialNumber)
        {
            PortName = port;
            _serialNumber = serialNumber;
        }

        public WinUSBComPort(string port, int baud, int dataBits, int readtimeout, string newline, string newlineOut)
        {
            PortName = port;
            DataBits = dataBits;
            DataBaud = baud;
            ReadTimeOut = readtimeout;
            NewLineChar = newline;
            NewLineCharOut = newlineOut;
        }

        public WinUSBComPort(string port, int baud, int dataBits, int readtimeout, string newline, string newlineOut, string serialNumber)
        {
            PortName = port;
            DataBits = dataBits;
            DataBaud = baud;
            ReadTimeOut = readtimeout;
            NewLineChar = newline;
            NewLineCharOut = newlineOut;
            _serialNumber = serialNumber;
        }

        public override void Connect()
        {
            try
            {
                // Clearing the flag first means IsPortOpen stays false if the open then fails.
                Disconnect();

                OpenAndConfigureDevice();
            }
            catch (Exception ex)
            {
                // Catches exceptions that escape Disconnect; those thrown while opening are caught
                // inside OpenAndConfigureDevice and only written to debug output.
                Debug.WriteLine("Win C# Comport Open Error: " + ex.Message);

                IsPortOpen = false;
                OnErrorStateChangedHandler("Win C# Comport Open Error: " + ex.Message);
            }
        }

        public override void Disconnect()
        {
            try
            {
                IsPortOpen = false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Win C# Comport Close failure! : " + ex.Message);
            }
        }

        public override void SendMessage(object messageOwner, string baseID, string message = null)
        {
            // The assert runs only in debug builds. messageOwner and baseID are not used.
            Debug.Assert(message != null, nameof(message) + " != null");
            base.SendMessage(message);
        }

        public override void SendMessageToPort(string message)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false this returns at once. Otherwise any exception from Disconnect is
        /// swallowed, so disposal itself does not throw.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                Disconnect();
            }
            catch
            {
                // do nothing
            }

            GC.SuppressFinalize(this);
        }

        private void OpenAndConfigureDevice()
        {
            try
            {
                FTDI myFtdiDevice = new FTDI();

                FTDI.FT_STATUS ftStatus;

                ftStatus = myFtdiDevice.OpenBySerialNumber(_serialNumber);

                // Any status other than FT_OK raises the error event and returns with IsPortOpen
                // unchanged, which is false when called from Connect.
                if (ftStatus != FTDI.FT_STATUS.FT_OK)
                {
                    OnErrorStateChangedHandler("Win C# Comport : open device error!");
                    Debug.WriteLine("Win C# Comport : open device error!");
                    return;
                }

                // DataBaud is cast to uint and DataBits to byte, for example 115200 and 8. The
                // statuses returned by these configuration calls are not examined, so IsPortOpen
                // becomes true once the open succeeds.
                myFtdiDevice.SetBaudRate((uint)DataBaud);
                // Event and error characters are both passed as 0 with their enable flags false,
                // so neither is enabled.
                myFtdiDevice.SetCharacters(0, false, 0, false);
                myFtdiDevice.SetFlowControl(FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE, 0, 0);
                myFtdiDevice.SetDataCharacteristics((byte)DataBits, FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTDI.FT_PARITY.FT_PARITY_NONE);

                IsPortOpen = true;
                Debug.WriteLine($"open via USC protocol! Port : {_serialNumber}");
            }
            catch (Exception ex)
            {
                // Only debug output is written here; no error event is raised, and IsPortOpen
                // keeps whatever value it had.
                Debug.WriteLine("Port SerialNumber Error : " + ex.Message);
            }
        }
    }
}
