/*
 * Wraps the WPF open-file dialog behind a settings object. Initialize copies the given settings
 * into a new dialog, and ShowDialog shows it and writes the chosen file name and names back into
 * that same settings object, so the caller reads the results from the settings it passed in.
 * Initialize must run before ShowDialog, because the dialog field is only created there.
 */
using Microsoft.Win32;
using System;

namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices.OpenFileDialog
{
    public class OpenFileDialogService : IOpenFileDialogService
    {
        #region Fields

        Microsoft.Win32.OpenFileDialog _openFileDialog;
        IOpenFileDialogSettings _settings;

        #endregion

        #region Properties

        public IOpenFileDialogSettings Settings => _settings;

        #endregion

        #region Public Methods

        public void Initialize(IOpenFileDialogSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            _settings = settings;

            // Settings are copied once here, so later changes to the settings object reach the
            // dialog only after another Initialize call.
            _openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                AddExtension = Settings.AddExtension,
                CheckFileExists = Settings.CheckFileExists,
                CheckPathExists = Settings.CheckPathExists,
                DefaultExt = Settings.DefaultExtension,
                FileName = Settings.FileName,
                Filter = Settings.Filter,
                InitialDirectory = Settings.InitialDirectory,
                Multiselect = Settings.FileMultiSelect,
                Title = Settings.DialogTitle
            };

        }

        public bool? ShowDialog()
        {
            var dialogResult = _openFileDialog.ShowDialog();

            _settings.FileName = _openFileDialog.FileName;
            _settings.FileNames = _openFileDialog.FileNames;

            return dialogResult;
        }

        #endregion
    }
}
