/*
 * Empty base event-args type that the measurement event data derives from.
 */
using System;

namespace FennoLin.VMux.Protocols.Mitutoyo
{
    public class MitutoyoMainEventArgs : EventArgs
    {
        public MitutoyoMainEventArgs() { }
    }
}
