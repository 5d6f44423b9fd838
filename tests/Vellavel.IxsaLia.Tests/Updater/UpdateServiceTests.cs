/*
 * Tests UpdateService against an HttpListener on a loopback port, with routes that each test fills
 * in. It covers the update check, the installed-version fallback, and how installer downloads are
 * named, report progress and are cleaned up. ServeAsync answers every request from _routes and
 * returns 500 for an unknown path, so a test that registers nothing gets an HTTP error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Vellavel.IxsaLia.Tests.QuantitativePlatform;
using System.Text;
using System.Threading.Tasks;
using Bootstrap;
using Resources;
using Vellavel.IxsaLia.Updater.Services;
using Xunit;

namespace Vellavel.IxsaLia.Tests.Updater
{
    /// <summary>
    /// The updater against a loopback HttpListener. Every ResourceStrings entry a path reads is pre-filled,
    /// so nothing is decoded and no fixed address is called.
    /// </summary>
    [Collection("Updater")]
    public class UpdateServiceTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _baseUrl;
        /// <summary>
        /// Maps a request's absolute path to a function that produces the response body; a null
        /// body also yields 500.
        /// </summary>
        private readonly Dictionary<string, Func<HttpListenerResponse, byte[]>> _routes = new Dictionary<string, Func<HttpListenerResponse, byte[]>>();

        public UpdateServiceTests()
        {
            _baseUrl = $"http://127.0.0.1:{StandInServerTests.FreePort()}/";
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
            // Started without awaiting; the loop ends when Dispose closes the listener.
            _ = ServeAsync();

            ResourceStrings.stringCache[19] = "1.0.0.0";          // fallback version
            ResourceStrings.stringCache[20] = @"Software\Test";    // registry key of the install path
            ResourceStrings.stringCache[21] = "missing-client.exe";
            ResourceStrings.stringCache[22] = "InstallPath";
            ResourceStrings.stringCache[23] = "setup.exe";         // default installer name
            ResourceStrings.stringCache[28] = "{0}check?version={1}";
            ResourceStrings.stringCache[29] = _baseUrl;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Closing the listener makes GetContextAsync throw, which ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch { return; }
                var path = context.Request.Url.AbsolutePath;
                // Routes match on the path only, so the query string plays no part.
                byte[] body = _routes.TryGetValue(path, out var route) ? route(context.Response) : null;
                if (body == null)
                {
                    context.Response.StatusCode = 500;
                    body = new byte[0];
                }
                context.Response.ContentLength64 = body.Length;
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Registers a fixed UTF-8 JSON body for a path.
        /// </summary>
        private void Json(string path, string json) => _routes[path] = r => Encoding.UTF8.GetBytes(json);

        public void Dispose() => _listener.Close();

        [Fact]
        public async Task UpdateAnswerMapsToUpdateInfo()
        {
            Json("/check", "{\"success\":true,\"code\":0,\"message\":\"\",\"data\":{\"isNeedUp\":true,\"version\":\"2.0.1\",\"fileUrl\":\"http://x/y/setup-2.0.1.exe\",\"summary\":\"修复若干问题\"}}");

            var info = await new UpdateService().CheckForUpdateAsync();

            Assert.True(info.HasUpdate);
            Assert.Equal("2.0.1", info.Version);
            Assert.Equal("http://x/y/setup-2.0.1.exe", info.DownloadUrl);
            Assert.Equal("修复若干问题", info.UpdateDescription);
        }

        [Fact]
        public async Task NonZeroCodeMeansNoUpdate()
        {
            // isNeedUp is true, yet code 3 alone makes the result report no update.
            Json("/check", "{\"success\":false,\"code\":3,\"data\":{\"isNeedUp\":true}}");

            var info = await new UpdateService().CheckForUpdateAsync();

            Assert.False(info.HasUpdate);
        }

        [Fact]
        public async Task HttpErrorThrowsSoTheAppLaunchesTheClient()
        {
            // No route is registered, so /check answers 500 and the service throws WebException.
            await Assert.ThrowsAsync<WebException>(() => new UpdateService().CheckForUpdateAsync());
        }

        [Fact]
        public void MissingClientExeFallsBackToDefaultVersion()
        {
            // The configured client exe does not exist, so the cached fallback version is
            // returned.
            Assert.Equal("1.0.0.0", new UpdateService().GetCurrentClientVersion());
        }

        [Fact]
        public async Task InstallerIsSavedUnderTheUrlFileNameWithProgressThenCleanedUp()
        {
            // 64 KiB of seeded random bytes, so the saved file can be compared byte for byte.
            var payload = new byte[64 * 1024];
            new Random(1).NextBytes(payload);
            _routes["/files/setup-2.0.1.exe"] = r => payload;
            _routes["/files/"] = r => payload;
            var service = new UpdateService();
            var progress = new List<int>();
            // Progress may be reported from another thread, so the list is locked.
            service.DownloadProgressChanged += (received, total, percent) => { lock (progress) progress.Add(percent); };

            var path = await service.DownloadInstallerAsync(_baseUrl + "files/setup-2.0.1.exe");
            Assert.Equal(Path.Combine(TempPaths.GetDownloadDirectory(), "setup-2.0.1.exe"), path);
            Assert.Equal(payload, File.ReadAllBytes(path));
            Assert.NotEmpty(progress);

            // A URL ending in a slash has no file name, so the installer is saved under the
            // default name from the cache.
            var unnamed = await service.DownloadInstallerAsync(_baseUrl + "files/");
            Assert.Equal(Path.Combine(TempPaths.GetDownloadDirectory(), "setup.exe"), unnamed);

            // Cleanup removes the whole download directory, and both files with it.
            service.CleanupTempFiles();
            Assert.False(Directory.Exists(TempPaths.GetDownloadDirectory()));
        }

        [Fact]
        public async Task DownloadErrorThrows()
        {
            // No route exists for gone.exe, so the listener answers 500.
            await Assert.ThrowsAsync<WebException>(() => new UpdateService().DownloadInstallerAsync(_baseUrl + "files/gone.exe"));
        }
    }
}
