using System;
using System.Windows.Input;

namespace FennoLin.VMux.Infrastructure.Common
{
    /// <summary>
    /// Base class for view models
    /// </summary>
    public abstract class CommonViewModelBase : CommonNotification
    {
        private Action closeWindowAction;
        private Action measurementReceiveAction;
        private ICommand backToMainMenuCommand;
        private bool isDataStored;

        /// <summary>
        /// Assigned by the hosting window so the view model can close it without a reference to the
        /// view.
        /// </summary>
        public Action CloseWindowAction
        {
            get { return closeWindowAction; }
            set { closeWindowAction = value; }
        }

        /// <summary>
        /// Invoked by derived view models when a measurement arrives. It stays null until the host
        /// assigns it.
        /// </summary>
        public Action MeasurementReceivedAction
        {
            get { return measurementReceiveAction; }
            set { measurementReceiveAction = value; }
        }

        /// <summary>
        /// Command to navigate back to the main menu
        /// </summary>
        public ICommand BackToMainMenuCommand 
        {
            get { return backToMainMenuCommand; }
            // Only derived view models create the command, usually wiring it to
            // OnCanBackToMainMenu and OnBackToMainMenu.
            protected set
            {
                backToMainMenuCommand = value;
            }
        }

        /// <summary>
        /// Indicates, if data are stored for a session. Available in base class to prevent frieken reflection of view model names
        /// </summary>
        public bool IsDataStored
        {
            get { return isDataStored; }
            // Only the view model decides whether session data exist. None of these setters raise
            // PropertyChanged, so bindings do not refresh on their own.
            protected set
            {
                isDataStored = value;
            }
        }

        /// <summary>
        /// Indicates if the navigation to the main menu is possible
        /// </summary>
        /// <param name="obj">obj</param>
        /// <returns>obj</returns>
        protected virtual bool OnCanBackToMainMenu(object obj) { return true; }

        /// <summary>
        /// Actions to navigate to the main menu
        /// </summary>
        /// <param name="obj">obj</param>
        protected abstract void OnBackToMainMenu(object obj);
    }
}
