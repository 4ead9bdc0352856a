/*
 * Behaves as the Sylvac channel, but assigns the parser that the factory returns for
 * ParserTypes.Hct once the base constructor has run.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleHctCaliperChannel : BleSylvacWinChannel
    {
        public BleHctCaliperChannel(IDeviceStringParseFactory deviceStringParseFactory) : base(deviceStringParseFactory)
        {
            Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.Hct);
        }
    }
}
