/*
 * Runs an update cycle for a client executable. CheckForUpdateAsync requests a URL built from the
 * client's file version and reads an ApiResponse that wraps UpdateInfo. DownloadInstallerAsync
 * saves the installer into the TempPaths download directory and raises DownloadProgressChanged as
 * it goes. RunInstallerAsync moves the running executable aside, starts the installer with the
 * client's directory as an argument and waits for it to exit. The client path comes from
 * _clientInstallPath, then a registry value, then the updater's base directory; version lookup,
 * installer arguments and LaunchClient all depend on that path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Vellavel.IxsaLia.Updater.Models;
using Newtonsoft.Json;
using Resources;
using Bootstrap;

namespace Vellavel.IxsaLia.Updater.Services
{
    /// <summary>
    /// 更新服务，处理版本检查和安装程序下载
    /// </summary>
    public class UpdateService
    {
        // 事件：用于报告下载进度
        public event Action<long, long, int> DownloadProgressChanged;
        // 存储客户端安装路径
        private string _clientInstallPath = string.Empty;

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <returns>更新信息，如果没有更新则返回 HasUpdate 为 false 的对象</returns>
        public async Task<UpdateInfo> CheckForUpdateAsync()
        {
            string currentVersion = GetCurrentClientVersion();
            // Fills the GetString28 format string with GetString29 and the escaped version, so
            // characters such as spaces or plus signs in the version stay inside one escaped
            // argument.
            string url = string.Format(ResourceStrings.GetString28(), ResourceStrings.GetString29(), Uri.EscapeDataString(currentVersion));
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8; // 确保使用UTF-8编码
                // Network and HTTP errors reach the caller here as exceptions; they are not turned
                // into a "no update" result.
                var json = await client.DownloadStringTaskAsync(new Uri(url));
            
                // 反序列化JSON响应
                var response = JsonConvert.DeserializeObject<ApiResponse<UpdateInfo>>(json);
                // A null body, a non-zero Code or missing Data all become HasUpdate false, so a
                // caller cannot tell a rejected request from a check that found no update.
                if (response != null && response.Code == 0 && response.Data != null)
                    return response.Data;
                return new UpdateInfo { HasUpdate = false };
            }
        }

        /// <summary>
        /// 下载安装程序文件
        /// </summary>
        /// <param name="downloadUrl">下载URL</param>
        /// <returns>安装程序路径</returns>
        public async Task<string> DownloadInstallerAsync(string downloadUrl)
        {
            // 创建临时目录
            string tempDir = TempPaths.GetDownloadDirectory();
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            // 从URL中提取文件名
            string fileName = GetFileNameFromUrl(downloadUrl);
            // A URL without a usable file name gets the GetString23 fallback name from
            // GetFileNameFromUrl.
            string tempFile = Path.Combine(tempDir, fileName);

            // 如果文件已存在，先删除
            if (File.Exists(tempFile))
                File.Delete(tempFile);

            // 创建WebClient用于下载
            using (var client = new WebClient())
            {
                // 监听下载进度变化
                client.DownloadProgressChanged += (s, e) =>
                {
                    // 触发进度变化事件
                    DownloadProgressChanged?.Invoke(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage);
                };

                // 开始下载文件
                await client.DownloadFileTaskAsync(new Uri(downloadUrl), tempFile);
            }
            
            // 下载成功，返回文件路径
            return tempFile;
        }

        /// <summary>
        /// 运行安装程序（等待安装完成）
        /// </summary>
        /// <param name="installerPath">安装程序路径</param>
        /// <returns>安装程序退出代码（-1表示启动失败）</returns>
        public async Task<int> RunInstallerAsync(string installerPath)
        {
            // MainModule.FileName is the full path of the running executable.
            string currentExePath = GetCurrentProcessPath();
            // The backup path is the executable path with the GetString30 suffix appended.
            string backupPath = currentExePath + ResourceStrings.GetString30();
            
            // Deleted first because File.Move throws when the destination exists, which would
            // leave needsRestore false and the executable in place.
            DeleteFileIfExists(backupPath);
            
            // True only when the executable existed and was moved. Every restore below depends on
            // it, so nothing is moved back when nothing was moved.
            bool needsRestore = TryMoveFile(currentExePath, backupPath);

            try
            {
                // Arguments place the client directory between GetString31 and GetString32. The
                // using declaration disposes the Process object when the method returns, after
                // ExitCode has been read.
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = installerPath,
                    Arguments = ResourceStrings.GetString31() + Path.GetDirectoryName(GetClientExePath()) + ResourceStrings.GetString32(),
                    UseShellExecute = true
                });

                // Process.Start can return null without throwing; in that case the executable is
                // restored and the method returns -1.
                if (process == null)
                {
                    if (needsRestore)
                    {
                        TryMoveFile(backupPath, currentExePath);
                    }
                    return -1; // 安装程序启动失败
                }

                // WaitForExit runs on a pool thread, so the awaiting caller's thread is not
                // blocked while the installer runs.
                await Task.Run(() => process.WaitForExit());

                // A zero exit code leaves the backup in place; any other exit code moves the
                // backup back to the original path.
                if (process.ExitCode != 0 && needsRestore)
                {
                    TryMoveFile(backupPath, currentExePath);
                }
                return process.ExitCode;
            }
            catch
            {
                // A failure in Start or WaitForExit also restores the executable, and the bare
                // throw then rethrows the original exception unchanged.
                if (needsRestore)
                {
                    TryMoveFile(backupPath, currentExePath);
                }
                throw;
            }
        }

        /// <summary>
        /// 获取当前进程路径
        /// </summary>
        private static string GetCurrentProcessPath()
        {
            // Returns the full path of the executable file that started the current process.
            return Process.GetCurrentProcess().MainModule.FileName;
        }

        /// <summary>
        /// 尝试移动文件
        /// </summary>
        private static bool TryMoveFile(string source, string destination)
        {
            try
            {
                // A missing source returns false without an error; a move that fails is swallowed
                // and also returns false.
                if (File.Exists(source))
                {
                    File.Move(source, destination);
                    return true;
                }
            }
            catch
            {
                // 忽略错误
            }
            return false;
        }

        /// <summary>
        /// 如果文件存在则删除
        /// </summary>
        private static void DeleteFileIfExists(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {
                // 忽略错误
            }
        }

        /// <summary>
        /// 启动客户端
        /// </summary>
        public void LaunchClient()
        {
            string clientPath = GetClientExePath();
            // If the client file is missing, nothing is started and no error is raised.
            if (File.Exists(clientPath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = clientPath,
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// 获取当前客户端版本
        /// </summary>
        public string GetCurrentClientVersion()
        {
            string clientPath = GetClientExePath();
            if (File.Exists(clientPath))
            {
                // A null FileVersion, as for a file with no version resource, falls back to the
                // same GetString19 string as a missing file.
                return FileVersionInfo.GetVersionInfo(clientPath).FileVersion ?? ResourceStrings.GetString19();
            }
            
            return ResourceStrings.GetString19();
        }

        /// <summary>
        /// 清理更新任务的临时文件
        /// </summary>
        public void CleanupTempFiles()
        {
            try
            {
                // Removes the whole download directory recursively, including the installer saved
                // by DownloadInstallerAsync.
                string tempDir = TempPaths.GetDownloadDirectory();
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir, true);
                }
            }
            catch
            {
                // 忽略清理失败，不影响主流程
            }
        }

        /// <summary>
        /// 获取客户端可执行文件路径
        /// 优先顺序：1. 已获取的路径  2. 注册表 InstallPath  3. 当前更新器所在目录
        /// </summary>
        private string GetClientExePath()
        {
            // 优先使用已获取的路径
            if (!string.IsNullOrEmpty(_clientInstallPath))
                return _clientInstallPath;

            // 1. 先尝试从注册表获取
            string installPath = GetPathFromRegistry(ResourceStrings.GetString20());

            // 2. 兜底：使用当前更新器所在目录
            if (string.IsNullOrWhiteSpace(installPath))
            {
                installPath = AppDomain.CurrentDomain.BaseDirectory;
            }

            // The registry or base-directory path is joined with the GetString21 file name,
            // whereas a non-empty _clientInstallPath is returned as it stands.
            return Path.Combine(installPath, ResourceStrings.GetString21());
        }

        /// <summary>
        /// 从注册表获取指定路径
        /// </summary>
        /// <param name="subKey">注册表路径</param>
        public string GetPathFromRegistry(string subKey)
        {
            // A blank subkey returns null without opening the registry.
            if (string.IsNullOrWhiteSpace(subKey))
            {
                return null;
            }

            // Searched in this order: machine 32-bit view, machine 64-bit view, user 32-bit view,
            // user 64-bit view. The first non-blank value found is returned.
            var registryTargets = new[]
            {
                new { Hive = RegistryHive.LocalMachine, View = RegistryView.Registry32 },
                new { Hive = RegistryHive.LocalMachine, View = RegistryView.Registry64 },
                new { Hive = RegistryHive.CurrentUser, View = RegistryView.Registry32 },
                new { Hive = RegistryHive.CurrentUser, View = RegistryView.Registry64 }
            };

            foreach (var target in registryTargets)
            {
                try
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(target.Hive, target.View))
                    using (var key = baseKey.OpenSubKey(subKey))
                    {
                        // A missing key moves on to the next target, and the using blocks still
                        // dispose the base key.
                        if (key == null)
                        {
                            continue;
                        }

                        // The as cast turns a value of a non-string type, such as a number, into
                        // null, so it is treated like a missing value.
                        string installPath = key.GetValue(ResourceStrings.GetString22()) as string;
                        if (!string.IsNullOrWhiteSpace(installPath))
                        {
                            return installPath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // 忽略注册表访问错误，继续尝试其他可能的路径
                    Console.WriteLine(ex);
                }
            }

            // Null when no target held a non-blank value; GetClientExePath then falls back to the
            // base directory.
            return null;
        }

        /// <summary>
        /// 从URL中提取文件名
        /// </summary>
        /// <param name="url">完整的下载URL</param>
        /// <returns>文件名（包括扩展名），如果无法提取则返回默认文件名</returns>
        private static string GetFileNameFromUrl(string url)
        {
            try
            {
                var uri = new Uri(url);
                // LocalPath leaves out the query string, so a path ending in /setup.exe?id=1 gives
                // setup.exe. A trailing slash gives an empty name, and a relative or malformed URL
                // makes the Uri constructor throw; both lead to the fallback name.
                string fileName = Path.GetFileName(uri.LocalPath);
            
                // 确保文件名不为空
                if (!string.IsNullOrEmpty(fileName))
                    return fileName;
            }
            catch
            {
                // 如果URL解析失败，忽略错误
            }
        
            // 如果无法从URL提取文件名，返回默认文件名
            return ResourceStrings.GetString23();
        }
    }
}
