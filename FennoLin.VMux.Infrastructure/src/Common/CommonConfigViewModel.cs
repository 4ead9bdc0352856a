/*
 * Base for configuration view models that react to two aggregator messages: virtual mux port state
 * changes and device selection. The constructor subscribes both abstract handlers. Dispose or
 * UnsubscribeAggregatorEvents removes them again. Subclasses raise CloseActionEvent through
 * OnCloseActionEvent so that listeners can close the view.
 */
using System;
using Microsoft.Practices.Prism.PubSubEvents;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Common config view model
    /// </summary>
    public abstract class CommonConfigViewModel : CommonNotification
    {
        protected readonly IEventAggregator EventAggregator;
        protected bool IsOutSideEvent;

        public event Action CloseActionEvent;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="eventAggregator">eventAggregator</param>
        protected CommonConfigViewModel(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            // Removing before adding keeps at most one subscription per handler. With a null
            // aggregator nothing is subscribed and construction still succeeds.
            EventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            EventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);

            EventAggregator?.GetEvent<DeviceSelectionMessage>().Unsubscribe(DeviceSelectionMessageChanged);
            EventAggregator?.GetEvent<DeviceSelectionMessage>().Subscribe(DeviceSelectionMessageChanged);
        }

        /// <summary>
        /// Does the same as UnsubscribeAggregatorEvents. The aggregator, which is passed in from
        /// outside, is left untouched.
        /// </summary>
        public override void Dispose()
        {
            EventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            EventAggregator?.GetEvent<DeviceSelectionMessage>().Unsubscribe(DeviceSelectionMessageChanged);
        }

        protected void UnsubscribeAggregatorEvents()
        {
            EventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            EventAggregator?.GetEvent<DeviceSelectionMessage>().Unsubscribe(DeviceSelectionMessageChanged);
        }

        protected virtual void OnCloseActionEvent()
        {
            CloseActionEvent?.Invoke();
        }

        protected abstract void DeviceSelectionMessageChanged(IDevice device);

        protected abstract void VirtualMuxPortStateChanged(bool state);
    }
}
