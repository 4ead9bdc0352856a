namespace FennoLin.VMux.Infrastructure.Services.FileDialogServices
{
    /// <summary>
    /// Abstract file dialog settings.
    /// </summary>
    public abstract class FileDialogSettings
    {
        #region Fields
        /// <summary>
        /// The add extension
        /// </summary>
        private bool addExtension;

        /// <summary>
        /// The check file exists
        /// </summary>
        private bool checkFileExists;

        /// <summary>
        /// The check path exists
        /// </summary>
        private bool checkPathExists;

        /// <summary>
        /// The default extension
        /// </summary>
        private string defaultExtension;

        /// <summary>
        /// The file name
        /// </summary>
        private string fileName;

        /// <summary>
        /// The file names
        /// </summary>
        private string[] fileNames;

        /// <summary>
        /// The filter
        /// </summary>
        private string filter;

        /// <summary>
        /// The initial directory
        /// </summary>
        private string initialDirectory;

        /// <summary>
        /// The dialog title
        /// </summary>
        private string dialogTitle;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FileDialogSettings" /> class.
        /// </summary>
        protected FileDialogSettings()
        {
            // New settings ask for the default extension to be appended and for both the file and
            // its folder to exist; derived types or callers change these after construction.
            this.AddExtension = true;
            this.CheckFileExists = true;
            this.CheckPathExists = true;
            this.DefaultExtension = string.Empty;
            this.FileName = string.Empty;
            // FileNames starts as a one-element array holding an empty string, not an empty array,
            // so element 0 can be read without a length check.
            this.FileNames = new[] { string.Empty };
            // Filter is not assigned here and stays null until set; every other string property
            // starts empty.
            this.InitialDirectory = string.Empty;
            this.DialogTitle = string.Empty;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Gets or sets the first value if add file extension.
        /// </summary>
        public bool AddExtension
        {
            get => this.addExtension;
            set => this.addExtension = value;
        }

        /// <summary>
        /// Gets or sets the first value if check file exists.
        /// </summary>
        public bool CheckFileExists
        {
            get => this.checkFileExists;
            set => this.checkFileExists = value;
        }

        /// <summary>
        /// Gets or sets the first value if check path exists.
        /// </summary>
        public bool CheckPathExists
        {
            get => this.checkPathExists;
            set => this.checkPathExists = value;
        }

        /// <summary>
        /// Gets or sets the first value of default file extension.
        /// </summary>
        public string DefaultExtension
        {
            // No setter validates its value, so null can be stored in any string property.
            get => this.defaultExtension;
            set => this.defaultExtension = value;
        }

        /// <summary>
        /// Gets or sets the first value of file name.
        /// </summary>
        public string FileName
        {
            get => this.fileName;
            set => this.fileName = value;
        }

        /// <summary>
        /// Gets or sets the first value of file names.
        /// </summary>
        public string[] FileNames
        {
            // The array is stored and returned by reference, so changes made through it are seen
            // by every holder of this settings object.
            get => this.fileNames;
            set => this.fileNames = value;
        }

        /// <summary>
        /// Gets or sets the first value of file dialog filter.
        /// </summary>
        public string Filter
        {
            get => this.filter;
            set => this.filter = value;
        }

        /// <summary>
        /// Gets or sets the first value of initial directory.
        /// </summary>
        public string InitialDirectory
        {
            get => this.initialDirectory;
            set => this.initialDirectory = value;
        }

        /// <summary>
        /// Gets or sets the first value of dialog title.
        /// </summary>
        public string DialogTitle
        {
            get => this.dialogTitle;
            set => this.dialogTitle = value;
        }
        #endregion Properties
    }
}
