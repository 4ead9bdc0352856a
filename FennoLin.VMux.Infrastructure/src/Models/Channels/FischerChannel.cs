/*
 * Models a channel whose active flag decides whether a measurement request goes out.
 * GetMeasurement sends TelegramString through the parent device's communication port only while
 * IsActive is true, and Enable, Disable and the toggle command only change that flag.
 */
namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.Common.HelperClasses;
    using Microsoft.Practices.ServiceLocation;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.PubSubEvents;

    #region Test Channel

    public class FischerChannel : ChannelBase
    {
        public FischerChannel()
        {
            // The toggle reads IsActive when it runs, so one press disables an active channel and
            // the next enables it again; the can-execute delegate returns true, so bound controls
            // stay enabled.
            EnableDisableCommand = new ActionCommand(b => { if (IsActive) Disable(); else Enable(); }, b => { return true; });
        }

        public override string ToString()
        {
            return string.Format("DeviceName : {0} \nChannelnumber : {1} \nVirtualnumber : {2} \n IsActive : {3}", DeviceName, ChannelNumber, VirtualChannelNumber, IsActive);
        }

        public override void InitializeChannel()
        {

        }

        protected override void SetVirtualChannelAsTelegramString()
        {

        }

        public override void Dispose()
        {

        }

        #region ICommunication

        public override void GetMeasurement(string baseID = null)
        {
            // A null parent or a null CommunicationPort skips sending without error, while a
            // parent that does not implement IConnect makes the direct cast throw
            // InvalidCastException; baseID is not used.
            if (IsActive)
            {
                ( (IConnect)ParentDevice )?.CommunicationPort?.SendMessageToPort(TelegramString);
            }
        }

        #endregion ICommunication

        #region IConnect

        public override void Connect()
        {
        }

        public override void Disconnect()
        {

        }

        #endregion IConnect

        #region IEnable

        public override void Enable()
        {
            IsActive = true;
        }

        public override void Disable()
        {
            IsActive = false;
        }

        #endregion IEnable
    }

    #endregion
}
