/*
 * Drives the update dialog from prompt to finished install through the shared UpdateService. The
 * download reports progress through the service's event; once the installer file is saved, the
 * window pauses briefly and runs it while a timer moves an estimated bar. Exit code zero deletes
 * temp files, launches the client and shuts the application down. Any failure shows the error
 * panel, and _retryDownload decides whether Retry downloads again or reruns the saved installer.
 * _isBusy blocks closing the window while work is under way.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Vellavel.IxsaLia.Updater.Models;
using Vellavel.IxsaLia.Updater.Services;
using Resources;

namespace Vellavel.IxsaLia.Updater
{
    public partial class UpdateWindow : Window
    {
        private readonly UpdateService _updateService;
        private readonly UpdateInfo    _updateInfo;
        /// <summary>
        /// Set for the whole of a download or install and cleared on every exit path, so OnClosing
        /// can refuse to close mid-operation.
        /// </summary>
        private bool   _isBusy;
        /// <summary>
        /// Kept after a download so a retry after an install failure can rerun the same file
        /// without downloading it again.
        /// </summary>
        private string _installerPath;
        /// <summary>
        /// Set to true only when a download fails. It is reset when a download starts and when the
        /// installer throws, and left false after a nonzero exit code, so Retry then reruns the
        /// installer.
        /// </summary>
        private bool   _retryDownload;

        // Fake-progress: animates bar toward 95% while the installer runs.
        private System.Windows.Threading.DispatcherTimer _fakeTimer;
        /// <summary>
        /// Current position of the estimated install bar, from 0 up toward 95.
        /// </summary>
        private double _fakeValue;

        public UpdateWindow(UpdateService updateService, UpdateInfo updateInfo)
        {
            InitializeComponent();
            _updateService = updateService;
            _updateInfo    = updateInfo;

            // Populate version info
            versionText.Text     = updateInfo.Version            ?? "";
            descriptionText.Text = updateInfo.UpdateDescription  ?? "";
            SetState(UpdatePhase.Prompt);

            // Wire progress
            _updateService.DownloadProgressChanged += OnDownloadProgress;
        }

        // ── Window chrome ────────────────────────────────────────────────────

        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling here keeps the window open during a download or install; in the prompt
            // and failure states the flag is false and the close goes ahead.
            if (_isBusy) { e.Cancel = true; return; }
            base.OnClosing(e);
        }

        // ── Buttons ──────────────────────────────────────────────────────────

        private async void OnDownloadClick(object sender, RoutedEventArgs e)
        {
            await DownloadAndPrepareAsync();
        }

        private async void OnRetryClick(object sender, RoutedEventArgs e)
        {
            // Retry goes back to the download only after a download failure; after an install
            // failure it reruns the installer from _installerPath.
            if (_retryDownload) { await DownloadAndPrepareAsync(); return; }
            await RunInstallerAsync();
        }

        private void OnLaterClick(object sender, RoutedEventArgs e)
        {
            // Temp files are removed before the client starts, because the app does not go on to
            // install.
            _updateService.CleanupTempFiles();
            _updateService.LaunchClient();
            Close();
        }

        // ── Main update flow ─────────────────────────────────────────────────

        private async Task DownloadAndPrepareAsync()
        {
            _isBusy = true;
            _retryDownload = false;
            SetState(UpdatePhase.Downloading);

            try
            {
                // Any exception here, whether thrown by the download or by the Downloaded state
                // change, lands in the catch below as a download failure.
                _installerPath = await _updateService.DownloadInstallerAsync(_updateInfo.DownloadUrl);
                SetState(UpdatePhase.Downloaded);
                // Without the pause, the Installing state would reset the bar to 0% almost at
                // once.
                await Task.Delay(800);   // Brief pause so user sees 100%

                // Exceptions from the install step are caught inside RunInstallerAsync, so they
                // never reach this method's download-failure handler.
                await RunInstallerAsync();
            }
            catch (Exception)
            {
                // Download failure — offer retry
                _isBusy = false;
                _retryDownload = true;
                SetState(UpdatePhase.DownloadFailed);
            }
        }

        private async Task RunInstallerAsync()
        {
            _isBusy = true;
            SetState(UpdatePhase.Installing);

            try
            {
                // The timer only estimates progress, because the installer process reports none.
                StartFakeProgress();  // Animates 0→95% while installer runs
                var exitCode = await _updateService.RunInstallerAsync(_installerPath);
                StopFakeProgress();

                // Any nonzero exit code counts as failure. _installerPath is kept, so Retry can
                // run it again.
                if (exitCode != 0)
                {
                    // Installer failed
                    _isBusy = false;
                    SetState(UpdatePhase.InstallFailed);
                    return;
                }

                // Success: the kept installer is no longer needed
                SetState(UpdatePhase.Installed);
                // Cleanup waits for success so the installer stays on disk for retries.
                _updateService.CleanupTempFiles();

                _updateService.LaunchClient();
                _isBusy = false;
                Application.Current.Shutdown();
            }
            catch (Exception)
            {
                // Needed because the await above threw before StopFakeProgress ran.
                StopFakeProgress();
                _isBusy = false;
                _retryDownload = false;
                SetState(UpdatePhase.InstallFailed);
            }
        }

        private void StartFakeProgress()
        {
            _fakeValue = 0;
            // A fresh timer is created on every start, and the previous one is dropped in
            // StopFakeProgress.
            _fakeTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(300)
            };
            _fakeTimer.Tick += OnFakeTick;
            _fakeTimer.Start();
        }

        private void OnFakeTick(object sender, EventArgs e)
        {
            // Ease toward 95% using a decaying step — decelerates as it approaches 95
            _fakeValue += (95 - _fakeValue) * 0.06;
            progressBar.Value        = _fakeValue;
            progressPercentText.Text = _fakeValue.ToString("F0") + "%";
        }

        private void StopFakeProgress()
        {
            // The null check lets StopFakeProgress be called when no timer is running.
            if (_fakeTimer != null)
            {
                _fakeTimer.Stop();
                _fakeTimer = null;
            }
        }

        // ── Download progress handler ────────────────────────────────────────

        private void OnDownloadProgress(long downloaded, long total, int percent)
        {
            // Called from background thread — marshal to UI
            Dispatcher.Invoke(() =>
            {
                progressBar.Value = percent;
                // The percentage is worked out from the byte counts when the total is known. For
                // example, 512 of 2048 bytes shows 25%. With an unknown total (≤ 0), the reported
                // percent is shown instead.
                var display = total > 0 ? (downloaded * 100.0 / total).ToString("F0") : percent.ToString("F0");
                progressPercentText.Text = display + "%";
            });
        }

        // ── State management ─────────────────────────────────────────────────

        private enum UpdatePhase { Prompt, Downloading, Downloaded, Installing, Installed, DownloadFailed, InstallFailed }

        /// <summary>
        /// All panels and the close button are hidden first, then each phase shows only its own.
        /// The close button appears only in the two failure phases.
        /// </summary>
        private void SetState(UpdatePhase state)
        {
            // Hide all panels
            promptPanel.Visibility   = Visibility.Collapsed;
            progressPanel.Visibility = Visibility.Collapsed;
            errorPanel.Visibility    = Visibility.Collapsed;
            closeButton.Visibility   = Visibility.Collapsed;

            switch (state)
            {
                case UpdatePhase.Prompt:
                    titleText.Text          = "发现新版本，建议立即更新";
                    promptPanel.Visibility  = Visibility.Visible;
                    break;

                case UpdatePhase.Downloading:
                    titleText.Text                = "正在更新";
                    progressPanel.Visibility      = Visibility.Visible;
                    progressLabel.Text            = "下载中";
                    // Downloading and Installing reset the bar to 0, and Downloaded and Installed
                    // pin it at 100.
                    progressBar.Value             = 0;
                    progressBar.IsIndeterminate   = false;
                    progressPercentText.Text      = "0%";
                    break;

                case UpdatePhase.Downloaded:
                    titleText.Text                = ResourceStrings.GetString7();
                    progressPanel.Visibility      = Visibility.Visible;
                    progressLabel.Text            = "下载中";
                    progressBar.Value             = 100;
                    progressBar.IsIndeterminate   = false;
                    progressPercentText.Text      = "100%";
                    break;

                case UpdatePhase.Installing:
                    titleText.Text                = ResourceStrings.GetString9();
                    progressPanel.Visibility      = Visibility.Visible;
                    progressLabel.Text            = "安装中...";
                    progressBar.Value             = 0;
                    progressBar.IsIndeterminate   = false;
                    progressPercentText.Text      = "0%";
                    break;

                case UpdatePhase.Installed:
                    titleText.Text                = "更新完成";
                    progressPanel.Visibility      = Visibility.Visible;
                    progressLabel.Text            = "安装中...";
                    progressBar.Value             = 100;
                    progressBar.IsIndeterminate   = false;
                    progressPercentText.Text      = "100%";
                    break;

                case UpdatePhase.DownloadFailed:
                    titleText.Text              = ResourceStrings.GetString12();
                    errorPanel.Visibility       = Visibility.Visible;
                    closeButton.Visibility      = Visibility.Visible;
                    errorText.Text              = ResourceStrings.GetString13();
                    break;

                case UpdatePhase.InstallFailed:
                    titleText.Text              = "更新失败";
                    errorPanel.Visibility       = Visibility.Visible;
                    closeButton.Visibility      = Visibility.Visible;
                    errorText.Text              = "自动安装失败，请到官网下载最新版本，或稍后重试";
                    break;
            }
        }
    }
}
