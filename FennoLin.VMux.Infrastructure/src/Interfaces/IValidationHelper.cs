/*
 * Exposes validation, trial and license-file state as read-only properties alongside typed change
 * events, plus a CheckPortAvailable operation.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Interfaces
{
    public interface IValidationHelper
    {
        event EventHandler<bool> ValidationChangedEvent;
        event EventHandler<bool> TrialDaysVisibleChangedEvent;
        event EventHandler<int> TrialsDaysChangedEvent;
        event EventHandler<bool> LicenseFileAvailableChangedEvent;
        /// <summary>
        /// Carries a string, unlike the other events, which carry bool or int values.
        /// </summary>
        event EventHandler<string> ExceptionHandlingChanged;
        bool SaveIsActive { get; }

        bool TrialDaysVisible { get; }
        int TrialDays { get; }

        bool LicenseFileAvailable { get; }

        void CheckPortAvailable();
    }
}
