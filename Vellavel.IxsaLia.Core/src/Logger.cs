/*
 * Every public method funnels into Write, which builds the whole line before taking the lock, then
 * creates the folder and appends under one static lock so that lines from different threads never
 * interleave in the file.
 */
using System;
using System.IO;
using Vellavel.IxsaLia.Core.Environment;

namespace Vellavel.IxsaLia.Core
{
    /// <summary>
    /// 日志：带时间戳的行追加到程序目录 Logs/ 下当天的日志文件（yyyy-MM-dd.log），多线程安全。
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static void WriteLineInfo(string message)
        {
            Write("INFO", message);
        }

        public static void WriteLineError(string message)
        {
            Write("ERROR", message);
        }

        public static void WriteLineError(string format, params object[] args)
        {
            Write("ERROR", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            var now = DateTime.Now;
            // The timestamp in the line and the file name both come from the same now value, so a
            // line stamped just before midnight still lands in that day's file.
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", now, level, message, System.Environment.NewLine);
            lock (_lock)
            {
                // A log that can't be written must not break the caller, which is often already
                // handling an error.
                try
                {
                    Directory.CreateDirectory(AppPaths.LogDirectory);
                    File.AppendAllText(Path.Combine(AppPaths.LogDirectory, now.ToString("yyyy-MM-dd") + ".log"), line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
