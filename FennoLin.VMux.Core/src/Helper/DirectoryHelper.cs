using System;
using System.IO;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Core.Helper
{
    /// <summary>
    /// Checks that a folder exists and can be written to.
    /// </summary>
    public class DirectoryHelper : IDirectoryHelper
    {
        // Valid when the folder exists and a file can be written there; the path is returned ending with a separator.
        public NewDirectoryPath VerifyNewDirectoryPathWithPermission(string directoryPath)
        {
            var result = new NewDirectoryPath { DirectoryPath = directoryPath };
            try
            {
                if (!Directory.Exists(directoryPath))
                    throw new DirectoryNotFoundException($"Directory {directoryPath} does not exist.");

                var testFile = Path.Combine(directoryPath, Path.GetRandomFileName());
                File.WriteAllText(testFile, string.Empty);
                File.Delete(testFile);

                result.DirectoryPath = Path.EndsInDirectorySeparator(directoryPath) ? directoryPath : directoryPath + Path.DirectorySeparatorChar;
                result.IsValid = true;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }

            return result;
        }
    }
}
