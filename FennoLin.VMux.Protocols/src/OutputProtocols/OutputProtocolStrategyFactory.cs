/*
 * Maps an OutputProtocolType to a new instance of its strategy, creating a fresh object on each
 * call. EuroMux, Mux10, Mux50 and Dmx16 are supported; any other value throws.
 */
using System;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Protocols.OutputProtocols
{
    public class OutputProtocolStrategyFactory : IOutputProtocolStrategyFactory
    {
        public IOutputProtocolStrategy GetOutputProtocolByType(OutputProtocolType protocolType)
        {
            switch (protocolType)
            {
                case OutputProtocolType.EuroMux:
                    return new OutputProtocolEuroMux();
                case OutputProtocolType.Mux10:
                    return new OutputProtocolMux10();
                case OutputProtocolType.Mux50:
                    return new OutputProtocolMux50();
                case OutputProtocolType.Dmx16:
                    return new OutputProtocolDmx16();
                default:
                    // The exception carries the parameter name and the rejected value, so the
                    // caller can see which type was unsupported.
                    throw new ArgumentOutOfRangeException(nameof(protocolType), protocolType, null);
            }
        }
    }
}
