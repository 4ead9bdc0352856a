namespace FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog
{
    using System;

    /// <summary>
    /// Service for using folder dialog browser.
    /// </summary>
    public class FolderDialogBrowserService : IFolderDialogBrowserService
    {
        /// <summary>
        /// The folder browser dialog.
        /// </summary>
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public IFolderDialogBrowserSettings Settings { get; private set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The dialog result of the folder dialog browser.</returns>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // Initialize must be called first; folderBrowserDialog is null until then.
            System.Windows.Forms.DialogResult dialogResult = this.folderBrowserDialog.ShowDialog();
            // The path is copied back whatever the result, so after Cancel Settings.SelectedPath
            // holds whatever the dialog still reports.
            this.Settings.SelectedPath = this.folderBrowserDialog.SelectedPath;
            return dialogResult;
        }

        /// <summary>
        /// Initializes the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Initialize(IFolderDialogBrowserSettings settings)
        {
            this.Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            // Each Initialize call builds a new dialog, which every later ShowDialog reuses.
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = this.Settings.Description,
                ShowNewFolderButton = this.Settings.ShowNewFolderButton,
                SelectedPath = this.Settings.SelectedPath
            };
        }
    }
}
