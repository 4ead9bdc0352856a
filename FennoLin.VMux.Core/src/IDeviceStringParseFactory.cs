using FennoLin.VMux.Core.Enums;
namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Maps each ParserTypes value to the IParser that reads that instrument's replies.
    /// </summary>
    public interface IDeviceStringParseFactory
    {
        /// <summary>
        /// Gets a device string parse type.
        /// </summary>
        /// <param name="parserTypes">The type of the parser.</param>        
        /// <returns><see cref="IParser"/></returns>
        IParser GetParserByParserType(ParserTypes parserTypes);
    }
}
