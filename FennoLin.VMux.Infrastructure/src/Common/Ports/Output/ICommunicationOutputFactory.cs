/*
 * Declares a factory that returns a communication port for a given output port type.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
    public interface ICommunicationOutputFactory
    {
        ICommunication GetOutputPortByOutputPortType(OutputPortType outputPortType);
    }
}
