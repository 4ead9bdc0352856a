namespace FennoLin.VMux.Core.Helper
{
    /// <summary>
    /// The result of a folder check: the path, whether it is valid, and the error.
    /// </summary>
    public class NewDirectoryPath
    {
        public bool IsValid { get; set; }

        public string DirectoryPath { get; set; }

        public string ErrorMessage { get; set; }
    }
}
