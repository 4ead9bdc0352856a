/*
 * Adds to the shared file dialog settings the save dialog's two prompts: one before creating a new
 * file and one before overwriting an existing file.
 */
namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.SaveFileDialog
{
    public class SaveFileDialogSettings : FileDialogSettings, ISaveFileDialogSettings
    {
        #region Properties

        public bool CreatePrompt
        {
            get;
            set;
        }

        public bool OverwritePropmpt
        {
            get;
            set;
        }

        #endregion
    }
}
