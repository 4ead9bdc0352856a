/*
 * Maps an OutputProtocolType value to the IOutputProtocolStrategy used for output.
 */
using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Core.Interfaces
{
    public interface IOutputProtocolStrategyFactory
    {
        IOutputProtocolStrategy GetOutputProtocolByType(OutputProtocolType protocolType);
    }
}
