/*
 * Application entry class for the WPF desktop app: on startup it picks the UI culture from
 * settings, sets up file logging, prunes old trace and log files, hooks process-wide unhandled
 * exceptions and power events, then runs VMuxBootstrapper. The multiplexer executor is looked up
 * in the ServiceLocator each time it is needed. Power suspend and resume disconnect and reconnect
 * it, and session ending flags it and then disposes it. A culture error is held until logging is
 * configured so it can be written to the log, and a failure while bootstrapping shows its message
 * and ends the process with exit code 1.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Desktop.Properties;
using FennoLin.VMux.Infrastructure.Interfaces;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Threading;

namespace FennoLin.VMux.Desktop
{
	/// <summary>
	/// Description for App.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Set only after file logging has been enabled and the version line written;
		/// ExceptionOccurred writes the exception to the log only when this is true.
		/// </summary>
		private bool _isTracerConfigured;
		private VMuxBootstrapper _bootstrapper;

		protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
		{
			MessageLogger<App>.Log(nameof(OnSessionEnding), $"Reason: {e.ReasonSessionEnding}", "Session ending starts...");
			var vmuxExecutor = ServiceLocator.Current.GetInstance<IVirtualMuxExecutor>();

			if (vmuxExecutor != null)
			{
				// The flag is set before CleanUp disposes the executor below.
				vmuxExecutor.IsSessionEnding = true;
			}

			CleanUp();
			base.OnSessionEnding(e);
			MessageLogger<App>.LogVerbose(nameof(OnSessionEnding), $"Is canceled: {e.Cancel}", "Session ending ends");
		}

		private void CleanUp()
		{
			MessageLogger<App>.Log(nameof(CleanUp), "Clean up starts ...");
			// The null-conditional call means nothing is disposed when the locator returns null.
			ServiceLocator.Current.GetInstance<IVirtualMuxExecutor>()?.Dispose();
			MessageLogger<App>.Log(nameof(CleanUp), "Clean up successful");
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			var settingsLanguageType = Settings.Default.LanguageType;
			// Captured before it is replaced, only so the original culture can be logged later.
			var currentCulture = Thread.CurrentThread.CurrentUICulture;
			Exception cultureException = null;
            CultureInfo setCulture;

			// An invalid culture name in the settings makes the CultureInfo constructor throw; the
			// current UI culture is then used and the exception is kept so it can be logged once
			// the tracer is ready.
			try
			{
				if(!string.IsNullOrEmpty(settingsLanguageType))
				{
                    setCulture = new CultureInfo(settingsLanguageType);
                }
				else
				{
					setCulture = CultureInfo.CurrentUICulture;
				}
            }
			catch (Exception exception)
			{
                setCulture = CultureInfo.CurrentUICulture;
				cultureException = exception;
			}

			Thread.CurrentThread.CurrentUICulture = setCulture;
            base.OnStartup(e);

			// ConfigureTracer runs before the log calls below and before CleanTracerDirectory, so
			// their messages can reach the file log it enables.
			ConfigureTracer();
		    CleanTracerDirectory();

			MessageLogger<App>.Log(nameof(OnStartup), "Current culture UI info : " + currentCulture?.Name);
			MessageLogger<App>.Log(nameof(OnStartup), "Language type stored in settings : " + settingsLanguageType);
			MessageLogger<App>.Log(nameof(OnStartup), "Language type set: " + setCulture?.Name);

			if (cultureException != null)
			{
				MessageLogger<App>.LogError(cultureException, nameof(OnStartup), "Exception occurred while setting Cultureinfo");
			}

			Startup();
		}

		private void Startup()
		{
			// Handlers are attached before the bootstrapper runs, so an unhandled exception on
			// another thread during or after Run also reaches HandleCurrentException.
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
			SystemEvents.PowerModeChanged += SystemEventsOnPowerModeChanged;

			try
			{
				_bootstrapper = new VMuxBootstrapper();
				_bootstrapper.Run();
			}
			catch (Exception exception)
			{
				HandleCurrentException(exception);
			}
		}

		private void SystemEventsOnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			try
			{
				var vmuxExecutor = ServiceLocator.Current.GetInstance<IVirtualMuxExecutor>();

				// Suspend disconnects the executor and Resume connects it again; StatusChange is
				// only logged. Any value outside these three throws, and the catch below turns
				// that and any executor failure into a log entry.
				switch (e.Mode)
				{
					case PowerModes.Resume:

						MessageLogger<App>.Log(nameof(SystemEventsOnPowerModeChanged), "PowerMode resume is occurred!");

						if (vmuxExecutor != null)
						{
							vmuxExecutor.Connect();
						}

						break;

					case PowerModes.StatusChange:

						MessageLogger<App>.Log(nameof(SystemEventsOnPowerModeChanged), "PowerMode status changed");

						break;

					case PowerModes.Suspend:

						MessageLogger<App>.Log(nameof(SystemEventsOnPowerModeChanged), "PowerMode suspend occurred!");

						if (vmuxExecutor != null)
						{
							vmuxExecutor.Disconnect();
						}

						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			catch (Exception ex)
			{
				MessageLogger<App>.LogError(ex, nameof(SystemEventsOnPowerModeChanged), $"Exception occurred while executing procedure power mode event. Power Mode: {e.Mode} ");
			}
		}

		private void HandleCurrentException(Exception exception)
		{
			// ExceptionObject is not always an Exception; the as cast then gives null and nothing
			// is shown.
			if (exception == null)
			{
				return;
			}

			MessageLogger<App>.LogError(exception, nameof(HandleCurrentException), nameof(HandleCurrentException));
			MessageBox.Show(exception.Message);
			// MessageBox.Show blocks, so the process ends with exit code 1 only after the user
			// closes the box.
			Environment.Exit(1);
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{            
            HandleCurrentException(e.ExceptionObject as Exception);
		}

		private void Restart()
		{
			_bootstrapper = new VMuxBootstrapper();
			_bootstrapper.Run();
		}

		/// <summary>
		/// This method delete the outdated tracer files in the trace directory
		/// </summary>
		private void CleanTracerDirectory()
		{
			// A missing trace folder returns here, so the log folder is not cleaned either.
			if (!Directory.Exists(AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.Trace)))
			{
				return;
			}

			try
			{
				// Deletes each file directly in the trace folder created more than three months
				// before now; a file created four months ago is deleted, one created two months
				// ago is kept. The catch wraps the whole chain, so one failing delete leaves the
				// remaining files of this folder in place.
				Directory.GetFiles(AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.Trace)).Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddMonths(-3)).ToList().ForEach(f => f.Delete());
			}
			catch (Exception exception)
			{
				MessageLogger<App>.LogError(exception, nameof(CleanTracerDirectory), "Trace folder exception handling. ");
			}

			if (!Directory.Exists(AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.Log)))
			{
				return;
			}

			MessageLogger<App>.Log(nameof(CleanTracerDirectory), "Try to clean up Log folder. Files whose creation date is older than 3 months will be deleted");

			try
			{
				// Same three-month rule, applied to the log folder.
				Directory.GetFiles(AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.Log)).Select(f => new FileInfo(f)).Where(f => f.CreationTime < DateTime.Now.AddMonths(-3)).ToList().ForEach(f => f.Delete());
			}
			catch (Exception exception)
			{
				MessageLogger<App>.LogError(exception, nameof(CleanTracerDirectory), "Log folder exception handling. ");
			}
		}

		/// <summary>
		/// This method configures (enable / disable) file logging support.
		/// </summary>
		private void ConfigureTracer()
		{
			try
			{
				// With tracing disabled no file log is enabled and _isTracerConfigured stays
				// false.
				if (!Settings.Default.TraceEnabled)
				{
					return;
				}

				LogLevel logLevel;

				try
				{
					// A TraceLevel setting that cannot be read or converted falls back to
					// ErrorInfo.
					logLevel = (LogLevel)Settings.Default.TraceLevel;
				}
				catch (Exception)
				{
					logLevel = LogLevel.ErrorInfo;
				}

				MessageManager.Instance.EnableMessageLogs(AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.Log), AppDirectorySystemInfo.AppNamePrefix, logLevel);

				MessageLogger<App>.Log(nameof(ConfigureTracer), $@"App version: {AppInfo.Version} (running on: {Environment.OSVersion.Version.Build})");

				_isTracerConfigured = true;
			}
			catch (Exception ex)
			{
				// The flag is assigned as the last step of the try, so it is still false here
				// unless this method has already succeeded before, and the failure is then only
				// shown in a message box.
				ExceptionOccurred(ex);
			}
		}

		/// <summary>
		/// Informs the user and saves exception to log file.
		/// </summary>
		/// <param name="exception">The exception to save</param>
		private void ExceptionOccurred(Exception exception)
		{
			if (_isTracerConfigured)
			{
				MessageLogger<App>.LogError(exception, nameof(ExceptionOccurred), "Unhandled exception occurred. ");
			}

			ExceptionOccurred(exception.Message);
		}

		/// <summary>
		/// Informs the user about an unhandled exception.
		/// </summary>
		/// <remarks>The VALVANEX VMux app must be restarted </remarks>
		/// <param name="exception">The exception to display </param>
		private void ExceptionOccurred(string exception)
		{
			// Builds a fixed multi-line text ending with the exception message and shows it; the
			// process keeps running afterwards.
			var sb = new StringBuilder();
            sb.AppendLine("An unexpected behaviour has occurred during operation.");
            sb.AppendLine("PLEASE MAKE A SCREENSHOT OF THE MESSAGE BOX");
            sb.AppendLine("VALVANEX VMUX must be restarted");
            sb.AppendLine("ERROR : ");
            sb.AppendLine(exception);

            MessageBox.Show(sb.ToString());
        }
	}
}
