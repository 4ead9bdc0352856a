/*
 * Supplies static application facts: a fixed numeric id, a display name and a version string read
 * from the entry assembly's version and cached. AlreadyRunning opens a named mutex whose name is
 * the executing assembly's Guid attribute and reports whether that mutex already existed, meaning
 * another instance holds it. The static field keeps a reference to the mutex.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;

namespace FennoLin.VMux.Desktop
{
    public class AppInfo
    {
         public static int ApplicationId
        {
            get { return 19750509; }
        }
        public static string Version
        {
            get
            {
                // An empty result, such as when there is no entry assembly, is not cached as a
                // value, so the lookup runs again on the next read.
                if (string.IsNullOrEmpty(s_strVersion))
                {
                    s_strVersion = GetAssemblyInformationVersion();
                }

                return s_strVersion;
            }
        }
        public static string AppName = "Valvanex VMux";

        static string GetAssemblyInformationVersion()
        {
            var assembly = Assembly.GetEntryAssembly();

            if (assembly == null)
                return string.Empty;

            return assembly.GetName().Version.ToString();
        }

        static Mutex mutex;
        private static string s_strVersion;

        internal static Boolean AlreadyRunning()
        {
            Boolean notExisting;
            mutex = new Mutex(false, ((GuidAttribute)Assembly.GetExecutingAssembly()
                .GetCustomAttributes(false).OfType<GuidAttribute>().First()).Value,
                out notExisting);
            return !notExisting;
        }
    }
}
