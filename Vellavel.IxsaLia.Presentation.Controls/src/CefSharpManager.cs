/*
 * Keeps a process-wide list of live WebPageViewer instances. Viewers add themselves in their
 * constructor and remove themselves in InnerDispose. WebPageViewer.ApplicationExit walks this list
 * to close browsers at shutdown. Each add or remove writes the current list of hash codes to the
 * log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Vellavel.IxsaLia.Core;
namespace Vellavel.IxsaLia.Presentation.Controls
{
    public static class CefSharpManager
    {
        /// <summary>
        /// This list is shared, static state. Because it allows duplicates, adding the same viewer
        /// twice would leave it listed twice.
        /// </summary>
        public static readonly List<WebPageViewer> webPageViewers = new List<WebPageViewer>();

        public static bool ContainsViewer(WebPageViewer viewer)
        {
            Logger.WriteLineInfo($"当前是否包含 {viewer.GetHashCode()}");
            return webPageViewers.Contains(viewer);
        }

        public static void AddViewer(WebPageViewer viewer)
        {
            Logger.WriteLineInfo($"当前将要添加 {viewer.GetHashCode()}");
            webPageViewers.Add(viewer);
            CurrentHashTable();

        }

        /// <summary>
        /// Remove takes out only the first match and returns false when the viewer is absent. The
        /// list is logged in either case.
        /// </summary>
        public static bool RemoveViewer(WebPageViewer viewer)
        {
            Logger.WriteLineInfo($"当前将要移除 {viewer.GetHashCode()}");
            var removeSuccess = webPageViewers.Remove(viewer);
            CurrentHashTable();
            return removeSuccess;
        }

        /// <summary>
        /// CallerMemberName fills in the name of the calling method, so the log header reads
        /// "AddViewer" or "RemoveViewer".
        /// </summary>
        private static void CurrentHashTable([CallerMemberName] string methodName = "")
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(methodName + " 当前所有Viewer:");
            for (int i = 0; i < webPageViewers.Count; i++)
            {
                stringBuilder.AppendLine($"{webPageViewers[i].GetHashCode()}");
            }
            Logger.WriteLineInfo(stringBuilder.ToString());
        }

    }
}
