using FennoLin.VMux.Core.Helper;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// Represents the base class for filesaver.
    /// </summary>
    public interface IDirectoryHelper
    {
        /// <summary>
        /// Verifies a new directory path for read and write access.
        /// </summary>
        /// <param name="directoryPath">The directory path to verify.</param>
        /// <returns>A <see cref="NewDirectoryPath"/> object representing the verified directory path.</returns>
        NewDirectoryPath VerifyNewDirectoryPathWithPermission(string directoryPath);
    }
}
