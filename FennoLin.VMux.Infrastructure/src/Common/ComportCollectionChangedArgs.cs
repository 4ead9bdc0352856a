/*
 * Carries a comport monitor change to subscribers: the event type and the port names involved,
 * both fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace FennoLin.VMux.Infrastructure.Common
{

    /// <summary>
    /// CommonHelper class for comport collection changes
    /// </summary>
    public class ComportCollectionChangedArgs : EventArgs
    {
        private readonly ComportMonitorEventType monitorEventType;
        private readonly IEnumerable<string> differentComPorts;

        public ComportCollectionChangedArgs(ComportMonitorEventType monitorEventType, IEnumerable<string> diferentComPorts)
        {
            this.monitorEventType = monitorEventType;
            // The sequence reference is stored as passed, so a lazy query or a list that changes
            // later is enumerated only when a reader uses it.
            this.differentComPorts = diferentComPorts;
        }

        public ComportMonitorEventType ComportMonitorEventType => monitorEventType;

        public IEnumerable<string> DifferentComPortList => differentComPorts;
    }
}
