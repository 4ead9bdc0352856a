using System;
using System.IO;

namespace FennoLin.VMux.Core
{
    /// <summary>
    /// The program's name prefix, its folder and its data folders.
    /// </summary>
    public static class AppDirectorySystemInfo
    {
        public static string AppNamePrefix => "VMux";

        public static string AppPath => AppContext.BaseDirectory;

        // The program's folder under the user's application data (or a sub folder of it), created on demand.
        public static string AppDataPath(AppSpecialFolder folder)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), AppNamePrefix);
            if (folder != AppSpecialFolder.UsersApplicationData)
                path = Path.Combine(path, folder.ToString());

            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }
    }
}
