using System;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.ServiceLocation;
using WindowsInput;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
    public class VirtualOutputKeyBoardPort : PortBase
    {
        private IAppSettings _appSettings;

        public VirtualOutputKeyBoardPort()
        {
            this.PortName = "COM Keyboard";
            this.OutputPortType = OutputPortType.Keyboard;
        }

        #region Public Methods

       
        /// <summary>
        /// Sendet die Message
        /// </summary>
        /// <param name="message">String message value</param>
        public override async void SendMessage(string message)
        {
           
            if (_appSettings is null)
            {
                _appSettings = ServiceLocator.Current.GetInstance<IAppSettings>();
            }

            // Only text after the first "W" at index 1 or later is kept. A "W" at index 0 is not
            // cut, so the message is typed as it came.
            var pos = message.IndexOf("W", StringComparison.Ordinal);
            if (pos > 0)
            {
                pos++;
                message = message.Substring(pos, message.Length - pos);
                message = message.Replace("+", "");
                message = message.Trim(' ');
                // A dot becomes the configured separator only when that separator is ",".
                // Otherwise commas are replaced with the configured separator.
                if (message.IndexOf(".", StringComparison.Ordinal) > 0 && _appSettings.FloatingPoint == ",")
                {
                    message = message.Replace(".", _appSettings.FloatingPoint);
                }
                else
                {
                    message = message.Replace(",", _appSettings.FloatingPoint);
                }
            }

            // The text is reformatted even when the port is closed; the keystrokes are simply not
            // sent.
            if (!IsPortOpen)
            {
                return;
            }

            if (_appSettings == null)
            {
                _appSettings = ServiceLocator.Current.GetInstance<IAppSettings>();
            }

            try
            {
                await Simulate.Events().Click(message).Click(_appSettings.VirtualKeyCode).Invoke();
                
            }
            catch (System.Exception ex)
            {
                MessageLogger<VirtualOutputKeyBoardPort>.LogError(ex, "SendMessage", "Main Exception Handling while awaiting events");
            }
        }

        public override void Connect()
        {
            // There is no device behind this port, so open only means that sending keystrokes is
            // enabled.
            IsPortOpen = true;
        }

        public override void Disconnect()
        {
            IsPortOpen = false;
        }

        public override void Dispose()
        {
            IsPortOpen = false;
        }

        public override void InitializePort()
        {
            
        }
        #endregion
    }

}
