/*
 * Provides a WPF control that hosts a CefSharp WinForms ChromiumWebBrowser inside WebFormsHost.
 * The constructor builds the browser and its menu, keyboard and download handlers. It also
 * subscribes to PageDataRefreshEvent and registers the viewer with CefSharpManager. Loading goes
 * through InnerLoad, which does nothing until the browser is initialized. For that reason, the
 * initialization event loads the current Url, and later Url changes load directly. Visibility
 * changes either blank the page or reload Url, depending on IsDisposeWhenHide. Dispose detaches
 * the viewer and queues disposal of the host. A static exit hook force-closes the browsers of all
 * viewers still registered.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;
using UserControl = System.Windows.Controls.UserControl;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MessageBox = Vellavel.IxsaLia.Presentation.Controls.WPF.IxsaLiaMessageWindow;


namespace Vellavel.IxsaLia.Presentation.Controls
{
    /// <summary>
    /// WebPageViewer.xaml 的交互逻辑
    /// </summary>
    public partial class WebPageViewer : UserControl, IDisposable
    {
        /// <summary>
        /// This is created in InitWebViewer during construction. It must exist before
        /// HasContextMenuChanged can write to it, and any later change to HasContextMenu therefore
        /// finds it present.
        /// </summary>
        private CefMenuHandle _cefMenuHandle;

        #region Properties

        /// <summary>
        /// The CLR setter ignores null and empty values, but bindings call SetValue directly and
        /// skip that check. For that reason, OnUriChanged checks for null again.
        /// </summary>
        public static DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string),
            typeof(WebPageViewer), new PropertyMetadata("", OnUriChanged));

        public static DependencyProperty IsClearCookieProperty = DependencyProperty.Register("IsClearCookie", typeof(bool),
            typeof(WebPageViewer), new PropertyMetadata(false));

        /// <summary>
        /// With the default of true, hiding the control loads the blank page, and showing it loads
        /// Url again.
        /// </summary>
        public static DependencyProperty IsDisposeWhenHideProperty = DependencyProperty.Register("IsDisposeWhenHide", typeof(bool),
            typeof(WebPageViewer), new PropertyMetadata(true)); //默认隐藏时销毁
        /// <summary>
        /// ClassInstance and JsActionName share a callback. RegisterJsObjects acts only when both
        /// are non-null, so they can be set in either order.
        /// </summary>
        public static DependencyProperty ClassInstanceProperty = DependencyProperty.Register("ClassInstance", typeof(object),
            typeof(WebPageViewer), new PropertyMetadata(null, OnJsObjectChanged));

        public static DependencyProperty JsActionNameProperty = DependencyProperty.Register(
            "JsActionName", typeof(List<string>), typeof(WebPageViewer), new PropertyMetadata(null, OnJsObjectChanged));

        /// <summary>
        /// Registers the script objects again whenever JsActionName or ClassInstance is set.
        /// </summary>
        private static void OnJsObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WebPageViewer)?.RegisterJsObjects();
        }

        public static readonly DependencyProperty RealUrlProperty = DependencyProperty.Register(
            "RealUrl", typeof(string), typeof(WebPageViewer), new PropertyMetadata(null));

        /// <summary>
        /// This value is copied into CefKeyBoardHandler when the handler is built. A new value
        /// takes effect only when OnUriChanged builds the next handler.
        /// </summary>
        public static readonly DependencyProperty IsF10Property = DependencyProperty.Register(
            "IsF10", typeof(bool), typeof(WebPageViewer));

        public static readonly DependencyProperty HasContextMenuProperty =
            DependencyProperty.Register("HasContextMenu", typeof(bool), typeof(WebPageViewer), new PropertyMetadata(true, OnHasContextMenuChanged));

        public string RealUrl
        {
            get { return (string)GetValue(RealUrlProperty); }
            set { SetValue(RealUrlProperty, value); }
        }

        public bool HasContextMenu
        {
            get { return (bool)GetValue(HasContextMenuProperty); }
            set { SetValue(HasContextMenuProperty, value); }
        }
        private static void OnHasContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as WebPageViewer)?.HasContextMenuChanged((bool)e.NewValue);
        }

        private void HasContextMenuChanged(bool newValue)
        {
            // This flips the flag on the existing menu handler, so the change applies without
            // replacing MenuHandler.
            _cefMenuHandle.ShowContextMenu = newValue;
        }

        public bool IsF10
        {
            get { return (bool)GetValue(IsF10Property); }
            set { SetValue(IsF10Property, value); }
        }

        public ChromiumWebBrowser CefWebBrowser => _cefSharpWebBrowser;
        #endregion

        #region Constructor
        static WebPageViewer()
        {
            // The static constructor runs once, so ApplicationExit is registered a single time no
            // matter how many viewers are created.
            UserCommon.SetBeginExitAction(ApplicationExit);
        }

        /// <summary>
        /// Force-closes the browser of each registered viewer that has finished initializing. Any
        /// exception is swallowed so that application exit continues.
        /// </summary>
        private static void ApplicationExit()
        {
            try
            {
                if (CefSharpManager.webPageViewers.Count == 0)
                {
                    return;
                }
                foreach (WebPageViewer webPageViewer in CefSharpManager.webPageViewers)
                {
                    if (webPageViewer?._cefSharpWebBrowser != null && webPageViewer._cefSharpWebBrowser.IsBrowserInitialized)
                    {
                        webPageViewer._cefSharpWebBrowser.GetBrowser()?.CloseBrowser(true);
                    }
                }
            }
            catch (Exception)
            {
                //忽略所有错误
            }
        }

        public WebPageViewer()
        {
            // InitializeComponent must run first because InitWebViewer assigns the browser to
            // WebFormsHost, which is created there.
            InitializeComponent();
            InitWebViewer();
            // Unsubscribing before subscribing keeps this handler from being attached twice to the
            // event.
            EventAggregator.Instance.GetEvent<PageDataRefreshEvent>().Unsubscribe(HandlerPageDataRefresh);
            EventAggregator.Instance.GetEvent<PageDataRefreshEvent>().Subscribe(HandlerPageDataRefresh);
            // Registering the viewer makes it visible to ApplicationExit. InnerDispose removes it
            // again.
            CefSharpManager.AddViewer(this);
        }

        private void HandlerPageDataRefresh(long obj)
        {
            // && binds tighter than ||. The method returns when there is no browser, or when
            // Activate returns false while IsF10 is true. If IsF10 is false, Url reloads whatever
            // Activate returns. Activate is still called whenever the browser exists.
            if (_cefSharpWebBrowser == null || !ControlExtensions.Activate(_cefSharpWebBrowser) && IsF10)
            {
                return;
            }
            InnerLoad(Url);
        }

        /// <summary>
        /// Called from the constructor, so HasContextMenu and IsF10 are read at their
        /// construction-time values. Script objects are registered here and again whenever
        /// JsActionName or ClassInstance is set.
        /// </summary>
        private void InitWebViewer()
        {
            //初始化浏览器
            _cefSharpWebBrowser = new ChromiumWebBrowser(BlankUrl)
            {
                DownloadHandler = new MyDownLoadFile()
            };
            // The constructor runs before any XAML values are applied, so this starts from
            // HasContextMenu's default. Later changes flow through HasContextMenuChanged.
            _cefMenuHandle = new CefMenuHandle()
            {
                ShowContextMenu = HasContextMenu
            };
            _cefSharpWebBrowser.MenuHandler = _cefMenuHandle;
            // This handler captures IsF10 as it is now. OnUriChanged replaces it so that later
            // values are picked up.
            _cefSharpWebBrowser.KeyboardHandler = new CefKeyBoardHandler(IsF10);
            // Url is not loaded here. The first load waits for this event, because InnerLoad
            // ignores calls made before initialization.
            _cefSharpWebBrowser.IsBrowserInitializedChanged += CefSharpWebBrowserOnIsBrowserInitializedChanged;

            WebFormsHost.Child = _cefSharpWebBrowser;
            // During construction, both script properties are normally still null, so this call
            // usually has no effect. Registration happens through OnJsObjectChanged instead.
            RegisterJsObjects();
        }

        private void RegisterJsObjects()
        {
            if (JsActionName != null && ClassInstance != null)
            {
                // Clearing the repository first means repeated calls replace earlier bindings
                // instead of adding to them.
                _cefSharpWebBrowser.JavascriptObjectRepository.UnRegisterAll();
                foreach (string jsObject in JsActionName)
                {
                    // Every name in JsActionName is bound to the same ClassInstance object.
                    // Passing false for isAsync binds the object synchronously. With
                    // CamelCaseJavascriptNames off, .NET member names are exposed unchanged.
                    _cefSharpWebBrowser.JavascriptObjectRepository.Register(jsObject, ClassInstance, false, new BindingOptions()
                    { CamelCaseJavascriptNames = false });
                }
            }
        }

        private void CefSharpWebBrowserOnIsBrowserInitializedChanged(object sender, EventArgs e)
        {
            //必须要在UI线程设置Url进行加载，否则会提示错误
            ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Normal, () =>
            {
                // Url is read when the queued action runs, so a value set between initialization
                // and dispatch is the one loaded.
                InnerLoad(Url);
            });
        }

        #endregion

        #region Public

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set
            {
                // A null or empty value is dropped, so Url cannot be cleared through this
                // property.
                if (!string.IsNullOrEmpty(value))
                    SetValue(UrlProperty, value);
            }
        }

        public bool IsDisposeWhenHide
        {
            get { return (bool)GetValue(IsDisposeWhenHideProperty); }
            set { SetValue(IsDisposeWhenHideProperty, value); }
        }

        public bool IsClearCookie
        {
            get { return (bool)GetValue(IsClearCookieProperty); }
            set { SetValue(IsClearCookieProperty, value); }
        }


        public List<string> JsActionName
        {
            get { return (List<string>)GetValue(JsActionNameProperty); }
            set
            {
                // A null value is dropped, so a registered list cannot be cleared through this
                // property.
                if (value != null)
                    SetValue(JsActionNameProperty, value);
            }
        }


        public object ClassInstance
        {
            get { return GetValue(ClassInstanceProperty); }
            set { SetValue(ClassInstanceProperty, value); }
        }

        //在这个地方对WebBrowser进行操作
        private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                object uri = e.NewValue;
                if (uri == null)
                {
                    Logger.WriteLineError("OnUriChanged 当前viewer控件要加载的地址为空....");
                    return;
                }
                var webPageViewer = d as WebPageViewer;
                if (webPageViewer == null)
                {
                    Logger.WriteLineError("OnUriChanged 当前viewer控件为空....");
                    return;
                }
                if (webPageViewer._disposed)
                {
                    Logger.WriteLineInfo("OnUriChanged 当前viewer控件已经释放");
                    return;
                }
                // RealUrl is updated even before the browser is initialized. In that case,
                // CefSharpWebBrowserOnIsBrowserInitializedChanged loads the address later.
                webPageViewer.RealUrl = uri.ToString();
                if (webPageViewer._cefSharpWebBrowser.IsBrowserInitialized)
                {
                    webPageViewer?.InnerLoad(uri.ToString());
                }

                // A new handler is built on every Url change to pick up the current IsF10. This is
                // the only place after construction where the keyboard handler changes.
                webPageViewer._cefSharpWebBrowser.KeyboardHandler = new CefKeyBoardHandler(webPageViewer.IsF10);

            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so a failed load does not propagate out of
                // the property-change callback.
                Logger.WriteLineError(ex.ToString());
            }
        }
        #endregion
        #region Private

        private void WebPageViewer_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued at Background priority, so IsVisible, Url and the disposed flag are read when
            // the action runs, not when the event fires.
            ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Background, () =>
            {
                if (_disposed)
                {
                    Logger.WriteLineInfo("OnIsVisibleChanged 当前viewer控件已经释放");
                    return;
                }
                if (!_cefSharpWebBrowser.IsBrowserInitialized)
                {
                    Logger.WriteLineInfo("OnIsVisibleChanged 当前viewer控件未初始化");
                    return;
                }
                // With IsDisposeWhenHide set, hiding loads the blank page and showing loads Url,
                // or the blank page if Url is empty. Without it, hiding does nothing, and showing
                // reloads Url unless Url is blank or whitespace.
                if (IsDisposeWhenHide)
                {
                    if (IsVisible)
                    {
                        if (string.IsNullOrEmpty(Url))
                        {
                            InnerLoad(BlankUrl);
                        }
                        else
                        {
                            InnerLoad(Url);
                        }
                    }
                    else
                    {
                        InnerLoad(BlankUrl);
                    }
                }
                else if (IsVisible)
                {
                    if (Url != BlankUrl && !string.IsNullOrWhiteSpace(Url))
                    {
                        Logger.WriteLineInfo($"OnIsVisibleChanged 重新设置url :{Url}, IsVisible:{IsVisible}");
                        InnerLoad(Url);
                    }
                }
            });

        }

        #region IDisposable

        public void Dispose()
        {
            InnerDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removal from CefSharpManager happens before the disposed check, so every call ensures
        /// the viewer is unregistered. Only the first call unsubscribes, detaches the visibility
        /// handler and queues disposal of the host.
        /// </summary>
        protected virtual void InnerDispose()
        {
            Logger.WriteLineInfo("Dispose 释放 当前viewer ");
            if (CefSharpManager.ContainsViewer(this))
            {
                CefSharpManager.RemoveViewer(this);
            }
            if (_disposed)
            {
                return;
            }
            EventAggregator.Instance.GetEvent<PageDataRefreshEvent>().Unsubscribe(HandlerPageDataRefresh);
            IsVisibleChanged -= WebPageViewer_OnIsVisibleChanged;
            // The host is disposed later on the main dispatcher, while _disposed is set
            // immediately. Callbacks that check _disposed stop acting as soon as this method
            // returns.
            ServiceManager.MainDispatcher.BeginInvoke(VDispatcherPriority.Background, () =>
            {
                try
                {
                    WebFormsHost?.Dispose();
                    WebFormsHost = null;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"资源未正常释放{ex}");
                }
            });
            _disposed = true;
        }
        #endregion

        private const string BlankUrl = "about:blank";
        /// <summary>
        /// This is the same instance that CefWebBrowser returns. It is assigned once in
        /// InitWebViewer.
        /// </summary>
        public ChromiumWebBrowser _cefSharpWebBrowser;
        public bool HtmlMode
        {
            get { return (bool)GetValue(HtmlModeProperty); }
            set { SetValue(HtmlModeProperty, value); }
        }

        public static readonly DependencyProperty HtmlModeProperty = DependencyProperty.Register("HtmlMode", typeof(bool)
            , typeof(WebPageViewer), new PropertyMetadata(false));

        /// <summary>
        /// Does nothing until the browser is initialized. In HtmlMode the argument is passed to
        /// LoadHtml as markup rather than loaded as an address; the blank page is always loaded as
        /// an address.
        /// </summary>
        private void InnerLoad(string url)
        {
            if (!_cefSharpWebBrowser.IsBrowserInitialized)
            {
                return;
            }
            // In HtmlMode, a value such as "<p>hi</p>" goes to LoadHtml as markup. The BlankUrl
            // value "about:blank" still goes to Load, so blanking works in both modes.
            if (HtmlMode && url != BlankUrl)
            {
                _cefSharpWebBrowser.LoadHtml(url, false);
            }
            else
            {
                _cefSharpWebBrowser.Load(url);
            }
        }

        #endregion


        /// <summary>
        /// 状态位
        /// </summary>
        private bool _disposed;
    }
}
