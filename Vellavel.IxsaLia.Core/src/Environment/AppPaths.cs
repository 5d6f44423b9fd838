using System;
using System.IO;

namespace Vellavel.IxsaLia.Core.Environment
{
    /// <summary>
    /// Folders the application writes to: its log folder beside the program and the user's data folder.
    /// </summary>
    public static class AppPaths
    {
        /// <summary>
        /// Logs/ under the application's base directory.
        /// </summary>
        public static string LogDirectory
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Logs"); }
        }

        /// <summary>
        /// Vellavel.IxsaLia/ under the user's application data folder; settings kept across runs go here.
        /// </summary>
        public static string UserDataDirectory
        {
            get
            {
                return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
                    "Vellavel.IxsaLia");
            }
        }
    }
}
