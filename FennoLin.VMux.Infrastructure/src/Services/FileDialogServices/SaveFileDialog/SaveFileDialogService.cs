/*
 * Wraps the WPF save-file dialog the same way. Initialize builds a new dialog from the settings
 * object, with file and path existence checks turned off, and ShowDialod shows it and copies the
 * result back into that settings object. ShowDialod needs Initialize to have run first, since the
 * dialog is created only there.
 */
using System;
using Microsoft.Win32;

namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.SaveFileDialog
{
    public class SaveFileDialogService : ISaveFileDialogService
    {
        #region Fields

        Microsoft.Win32.SaveFileDialog _saveFileDialog;
        ISaveFileDialogSettings _settings;

        #endregion

        #region Properties

        public ISaveFileDialogSettings Settings => _settings;

        #endregion

        #region Public Methods

        public void Initialize(ISaveFileDialogSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            _settings = settings;

            _saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = Settings.AddExtension,
                CheckFileExists = false,
                CheckPathExists = false,
                CreatePrompt = Settings.CreatePrompt,
                DefaultExt = Settings.DefaultExtension,
                FileName = Settings.FileName,
                Filter = Settings.Filter,
                InitialDirectory = Settings.InitialDirectory,
                OverwritePrompt = Settings.OverwritePropmpt,
                Title = Settings.DialogTitle
            };
        }

        public bool? ShowDialod()
        {
            var dialogResult =_saveFileDialog.ShowDialog();

            _settings.FileName = _saveFileDialog.FileName;
            // SafeFileNames holds the selected names without their directory paths, unlike
            // FileName on the line above, which keeps the full path.
            _settings.FileNames = _saveFileDialog.SafeFileNames;

            return dialogResult;
        }

        #endregion
    }
}
