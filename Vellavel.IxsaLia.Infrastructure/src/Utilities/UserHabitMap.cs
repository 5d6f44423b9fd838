/*
 * Keeps user preferences as one type=value line per UserHabitType in a text file under the user
 * data directory. The first AddOrUpdate loads the file into a static cache. Each call then updates
 * the cache and rewrites the whole file from it, all under one lock. IO and permission errors are
 * logged and swallowed, and the cached value has still changed when the write fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Core.Environment;
using Vellavel.IxsaLia.Infrastructure.Enums;

namespace Vellavel.IxsaLia.Infrastructure.Utilities
{
    /// <summary>
    /// 用户习惯：保存在用户数据目录的 UserHabit.txt（每行 “类型=值”），下次运行仍在。
    /// </summary>
    public static class UserHabitMap
    {
        private static readonly object _lock = new object();
        private static Dictionary<UserHabitType, string> _values;

        private static string FilePath
        {
            get { return Path.Combine(AppPaths.UserDataDirectory, "UserHabit.txt"); }
        }

        public static void AddOrUpdate(UserHabitType type, string value)
        {
            lock (_lock)
            {
                try
                {
                    var values = Load();
                    values[type] = value;
                    Directory.CreateDirectory(AppPaths.UserDataDirectory);
                    File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    Logger.WriteLineError("UserHabitMap 保存失败: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the file once; lines of unknown types are skipped.
        /// </summary>
        private static Dictionary<UserHabitType, string> Load()
        {
            if (_values != null)
            {
                return _values;
            }
            _values = new Dictionary<UserHabitType, string>();
            if (!File.Exists(FilePath))
            {
                return _values;
            }
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var separator = line.IndexOf('=');
                UserHabitType type;
                // When the text before the first '=' names a UserHabitType, everything after that
                // '=' becomes the value, later '=' signs included; lines with no '=' or starting
                // with '=' are dropped.
                if (separator > 0 && Enum.TryParse(line.Substring(0, separator), out type))
                {
                    _values[type] = line.Substring(separator + 1);
                }
            }
            return _values;
        }
    }
}
