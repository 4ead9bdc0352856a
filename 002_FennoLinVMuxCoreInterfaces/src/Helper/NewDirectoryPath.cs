namespace FennoLin.VMux.Core.Helper
{
    public class NewDirectoryPath
    {
        public bool IsValid { get; set; }

        public string DirectoryPath { get; set; }

        public string ErrorMessage { get; set; }
    }
}
