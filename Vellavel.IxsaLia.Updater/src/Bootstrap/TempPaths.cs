/*
 * Builds the updater's download folder path inside the system temp directory; it only combines
 * paths and does not create the folder.
 */
using System.IO;

namespace Bootstrap
{
    /// <summary>
    /// 更新器的临时目录
    /// </summary>
    internal static class TempPaths
    {
        /// <summary>
        /// 更新器自己的下载目录（系统临时目录下，每次调用都是同一个目录）
        /// </summary>
        internal static string GetDownloadDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "Vellavel.IxsaLia.Updater");
        }
    }
}
