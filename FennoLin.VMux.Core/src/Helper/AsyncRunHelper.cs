using System;
using System.Threading.Tasks;
using FennoLin.Common.Logger;

namespace FennoLin.VMux.Core.Helper
{
    /// <summary>
    /// Runs a task without waiting for it.
    /// </summary>
    public static class AsyncRunHelper
    {
        // Runs a task without waiting for it; an exception goes to onError, or to the log when there is none.
        public static async void Run(Task task, Action<Exception> onError = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                if (onError != null)
                    onError(ex);
                else
                    MessageLogger<Task>.LogError(ex, nameof(Run));
            }
        }
    }
}
