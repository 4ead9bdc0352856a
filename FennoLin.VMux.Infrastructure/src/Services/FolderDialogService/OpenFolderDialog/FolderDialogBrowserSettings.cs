namespace FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog
{
    using System;

    /// <summary>
    /// Settings for folder dialog browser.
    /// </summary>
    public class FolderDialogBrowserSettings : IFolderDialogBrowserSettings
    {
        #region Fields
        /// <summary>
        /// Plain backing fields; no property validates, so either string may hold null.
        /// </summary>
        private string description;
        private bool showNewFolderButton;
        private string selectedPath;
        private Environment.SpecialFolder rootFolder;
        #endregion Fields

        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="FolderDialogBrowserSettings"/> class.
        /// </summary>
        public FolderDialogBrowserSettings()
        {
            // Defaults are an empty description and starting path, with the new-folder button
            // shown.
            this.Description = string.Empty;
            this.ShowNewFolderButton = true;
            this.SelectedPath = string.Empty;
            // The root folder defaults to the all-users documents folder.
            this.RootFolder = Environment.SpecialFolder.CommonDocuments;
        }
        #endregion Initialization

        #region Properties
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description of the folder dialog.
        /// </value>
        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show new folder button].
        /// </summary>
        /// <value>
        ///   <c>true</c> if show new folder button; otherwise, <c>false</c>.
        /// </value>
        public bool ShowNewFolderButton
        {
            get { return this.showNewFolderButton; }
            set { this.showNewFolderButton = value; }
        }

        /// <summary>
        /// Gets or sets the selected path.
        /// </summary>
        /// <value>
        /// The selected path.
        /// </value>
        public string SelectedPath
        {
            get { return this.selectedPath; }
            // FolderDialogBrowserService.ShowDialog writes this after every dialog run, including
            // a cancelled one.
            set { this.selectedPath = value; }
        }

        /// <summary>
        /// Gets or sets the root folder.
        /// </summary>
        /// <value>
        /// The root folder.
        /// </value>
        public Environment.SpecialFolder RootFolder
        {
            get { return this.rootFolder; }
            set { this.rootFolder = value; }
        }
        #endregion Properties
    }
}
