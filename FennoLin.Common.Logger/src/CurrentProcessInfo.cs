/*
 * Lazily captures the current process id and name once and hands the same snapshot to every caller
 * through Instance.
 */
namespace FennoLin.Common.Logger
{
    using System.Diagnostics;
    using System.Threading;

    public sealed class CurrentProcessInfo
    {
        public int Id;

        public string Name;

        private static CurrentProcessInfo _instance;

        public static CurrentProcessInfo Instance
        {
            get
            {
                if (_instance == null)
                {
                    Process process = Process.GetCurrentProcess();
                    CurrentProcessInfo currentProcessInfo = new CurrentProcessInfo
                    {
                        Id = process.Id,
                        Name = process.ProcessName
                    };
                    // Racing threads may each build a snapshot; CompareExchange stores only the
                    // first one, and every caller then returns that stored snapshot.
                    Interlocked.CompareExchange(ref _instance, currentProcessInfo, null);
                }

                return _instance;
            }
        }
    }
}
