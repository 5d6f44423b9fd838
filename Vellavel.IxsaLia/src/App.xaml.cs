/*
 * Starts the client in a fixed order. The UI-thread dispatcher and the UI and hot-key services go
 * into ServiceManager, and a container holding the strategy data service, the dialog manager and
 * the quantitative-platform view models is put behind ServiceLocator. Only then is the main window
 * built, hooked to the hot-key service and shown. On exit the begin-exit actions run before the
 * base handling.
 */
using System.Windows;
using CommonServiceLocator;
using Microsoft.Extensions.DependencyInjection;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.DataManager.Apis;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using Vellavel.IxsaLia.Presentation.ViewModels.Common.Dialog;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels.Services;
using Vellavel.IxsaLia.Services;

namespace Vellavel.IxsaLia
{
    /// <summary>
    /// 客户端启动：容器、服务注册、界面线程调度，然后显示主窗口
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ServiceManager.MainDispatcher = new WpfMainDispatcher(Dispatcher);
            var uiService = new UiService();
            var hotKeyService = new HotKeyService();
            ServiceManager.Instance.Register<IUiService>(uiService);
            ServiceManager.Instance.Register<IHotKeyService>(hotKeyService);
            ApiBase.UiService = uiService;

            var services = new ServiceCollection();
            // 服务端地址取设置 VELLAVEL_SERVER_URL
            services.AddSingleton<IStrategyDataService>(new StrategyDataService());
            services.AddSingleton<IDialogManager, DialogManager>();
            // Each view model registered this way is created once, on first resolve, and then
            // shared by every caller.
            services.AddSingleton<QuantitativePlatformViewModel>();
            services.AddSingleton<StockQuantitativeTimingViewModel>();
            services.AddSingleton<StrategyQuantificationPlatformViewModel>();
            services.AddSingleton<UserEditQuantJsonViewModel>();
            var locator = new ContainerServiceLocator(services.BuildServiceProvider());
            // Views such as StrategySearchOptionView read ServiceLocator.Current, so the locator
            // is set before any window is built.
            ServiceLocator.SetLocatorProvider(() => locator);

            var window = new MainWindow();
            hotKeyService.Attach(window);
            MainWindow = window;
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            UserCommon.RunBeginExitActions();
            base.OnExit(e);
        }
    }
}
