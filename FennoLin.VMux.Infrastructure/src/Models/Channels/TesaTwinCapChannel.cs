/*
 * A channel with no port of its own. Connect and Disconnect only set IsAlive, and they do it
 * asynchronously on the WPF UI dispatcher. Measurement requests go through the parent device's
 * communication port. The measurement command is sent only when the channel is both alive and
 * active; otherwise a null message is sent for the same base ID. The enable/disable command
 * toggles IsActive.
 */
using System;
using System.IO.Ports;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Protocols.Globals;
using System.Windows;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class TesaTwinCapChannel : ChannelBase
    {
        #region ctor

        public TesaTwinCapChannel()
        {
            // The command can always execute; each execution flips the current IsActive state.
            EnableDisableCommand = new ActionCommand(EnableDisableExecute,
                b => true);
        }

        #endregion ctor

        #region Commands

        private void EnableDisableExecute(object obj)
        {
            if (IsActive)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }

        #endregion Commands

        #region Methods

        public override void Connect()
        {

            SetIsAlive();
        }

        public override void Disconnect()
        {
            SetIsAlive(false);
        }

        public override void Enable()
        {
            IsActive = true;
        }

        public override void Disable()
        {
            IsActive = false;
        }

        protected override void SetVirtualChannelAsTelegramString()
        {

        }

        public override void Dispose()
        {
            // Unlike Connect and Disconnect, this sets IsAlive directly on the calling thread
            // instead of through the dispatcher.
            IsAlive = false;
        }

        public override void InitializeChannel()
        {
        }

        public override void GetMeasurement(string baseId = null)
        {
            // Both flags must be true. A channel that is alive but disabled, or enabled but not
            // alive, takes the else branch.
            if (IsAlive && IsActive)
            {
                MessageLogger<TesaTwinCapChannel>.Log(nameof(GetMeasurement), DeviceName,
                    $"Get measurement of virtual channel : {VirtualChannelNumber} base ID : {baseId} ");
                ParentDevice?.CommunicationPort?.SendMessage(this,
                    baseId, TesaTwinGlobals.TwinCapMeasurement);
            }
            else
            {
                // The port is still called with this channel and base ID, but with a null message
                // instead of the measurement command.
                ParentDevice?.CommunicationPort?.SendMessage(this, baseId,null);
            }
        }


        private void SetIsAlive(bool b = true)
        {
            // BeginInvoke only queues the change, so IsAlive may still hold its old value when
            // Connect or Disconnect returns. It also needs a running WPF Application.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { IsAlive = b; }));
        }


        #endregion Methods
    }
}
