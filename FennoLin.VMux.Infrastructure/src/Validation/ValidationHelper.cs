namespace FennoLin.VMux.Infrastructure.Validation
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.Runtime.CompilerServices;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Protocols.Globals;

    /// <summary>
    /// Class for handling the validation of main actions.
    /// </summary>
    public class ValidationHelper : IValidationHelper
    {
        #region Private Fields
        /// <summary>
        /// The flag if save command is active.
        /// </summary>
        private bool saveIsActive;

        /// <summary>
        /// The flag indicating if trial days are visible.
        /// </summary>
        private bool trialDaysVisible;

        /// <summary>
        /// The number of remaining trial days.
        /// </summary>
        private int trialDays;

        private bool _licenseFileAvailable;
        #endregion Private Fields

        #region Public Events
        /// <summary>
        /// An event indication that a change has been done.
        /// </summary>
        public event EventHandler<bool> ValidationChangedEvent = delegate { };

        /// <summary>
        /// Event for indicating if trial days are visible.
        /// </summary>
        public event EventHandler<bool> TrialDaysVisibleChangedEvent = delegate { };

        /// <summary>
        /// Event for indicating number of trial days.
        /// </summary>
        public event EventHandler<int> TrialsDaysChangedEvent = delegate { };

        public event EventHandler<bool> LicenseFileAvailableChangedEvent = delegate { };
        #endregion Public Events

        #region Public Properties
        /// <summary>
        /// Gets the flag if save command is active.
        /// </summary>
        /// <value>
        /// <c>true</c>, if the save is active; otherwise, <c>false</c>.
        /// </value>
        public bool SaveIsActive
        {
            get => this.saveIsActive;

            private set
            {
                this.saveIsActive = value;

                this.ValidationChangedEvent(this, this.SaveIsActive);
            }
        }

        /// <summary>
        /// Gets the flag indicating if trial days are visible.
        /// </summary>
        /// <value>
        /// <c>true</c>, if the remaining trial days are visible; otherwise, <c>false</c>.
        /// </value>
        public bool TrialDaysVisible
        {
            get => this.trialDaysVisible;

            private set
            {
                this.trialDaysVisible = value;

                this.TrialDaysVisibleChangedEvent(this, this.TrialDaysVisible);
            }
        }

        /// <summary>
        /// Gets the number of trial days.
        /// </summary>
        /// <value>
        /// The number of remaining trial days.
        /// </value>
        public int TrialDays
        {
            get => this.trialDays;

            private set
            {
                this.trialDays = value;

                this.TrialsDaysChangedEvent(this, this.TrialDays);
            }
        }

        public bool LicenseFileAvailable
        {
            get => _licenseFileAvailable;
            private set
            {
                _licenseFileAvailable = value;
                LicenseFileAvailableChangedEvent(this, LicenseFileAvailable);
            }
        }

        public event EventHandler<string> ExceptionHandlingChanged = delegate { };

        #endregion Public Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationHelper"/> class.
        /// </summary>
        public ValidationHelper()
        {
            this.SaveIsActive = true;
            this.TrialDays = 0;
            AssessLicenceStatus();
            CheckConditionsForSavingBasedOnLicence();
        }

        public void CheckPortAvailable()
        {
            AssessLicenceStatus();
            CheckConditionsForSavingBasedOnLicence();
        }

        private void AssessLicenceStatus()
        {
            try
            {
                SaveIsActive = true;
                LicenseFileAvailable = VPortValidator.CheckLicenseFile();
            }
            catch (Exception e)
            {
                LicenseFileAvailable = false;
            }

            if (!LicenseFileAvailable)
            {
                TrialDaysVisible = true;
            }
        }

        private void CheckConditionsForSavingBasedOnLicence()
        {
            if (LicenseFileAvailable)
            {
                TrialDaysVisible = false;
                return;
            }
            //No license file is available. Validation for trial mode is started.

            try
            {
                DateTime currentday = DateTime.Now.Date;
                DirectoryInfo dirInfo = new DirectoryInfo(Directory.GetCurrentDirectory());
                DateTime dDate = dirInfo.CreationTime;
                TimeSpan ts = currentday.Subtract(dDate);

                if (ts.Days <= 30)
                {
                    TrialDays = 30 - ts.Days;
                }
                else
                {
                    SaveIsActive = false;
                }
            }
            catch (Exception exc)
            {
                SaveIsActive = false;
                ExceptionHandlingChanged(this, $"Main license validation exception handling. Exception: { exc.Message }");
            }
        }
    }
}
