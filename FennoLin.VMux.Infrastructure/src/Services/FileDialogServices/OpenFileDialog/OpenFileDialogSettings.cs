/*
 * Adds to the shared file dialog settings a flag that lets several files be picked.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.OpenFileDialog
{
    public class OpenFileDialogSettings : FileDialogSettings, IOpenFileDialogSettings
    {
        #region Properties

        public bool FileMultiSelect
        {
            get;
            set;
        }

        #endregion
    }
}
