/*
 * Hosts the quantitative-platform page. A sidebar of RadioButtons, each with a numeric Tag, picks
 * one of three child views; each view is created on first use, added to ContentHolder, and from
 * then on only shown or collapsed. Three paths lead to a switch: a user checking a sidebar button,
 * a SwitchToStrategyTabEvent carrying an index, or a SyncStrategyEvent whose Type maps to an index
 * after its data is handed to SyncStrategyFillManager. The two event paths go through
 * SwitchSidebarTab, which only checks the matching button. The _viewCache and _currentTabIndex
 * fields are the shared state that decides which child is visible.
 */
using CommonServiceLocator;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Models.WebResponseModels.QuantitativePlatform;
using Vellavel.IxsaLia.Infrastructure.Plugins;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    [PageLocator("量化平台")]
    public partial class QuantitativePlatformView : UserControl, IPage
    {
        /// <summary>
        /// 视图缓存，避免 Checked 事件中重复 new View
        /// </summary>
        private readonly Dictionary<int, UIElement> _viewCache = new Dictionary<int, UIElement>();
        /// <summary>
        /// Index of the visible child view. Because it starts at -1, the first ShowCachedContent
        /// call skips hiding and never returns early on an equal index.
        /// </summary>
        private int _currentTabIndex = -1;

        public QuantitativePlatformView()
        {
            InitializeComponent();
            DataContext = ServiceLocatorEx.Resolve<QuantitativePlatformViewModel>(ServiceLocator.Current);
            Logger.WriteLineInfo("[QuantitativePlatformView] 构造函数执行，订阅SwitchToMyStrategyTabEvent");
            // 交易模块请求跳转到指定Tab
            EventAggregator.Instance.GetEvent<SwitchToStrategyTabEvent>().Subscribe(OnSwitchToStrategyTab);
            // 订阅交易模块的填充事件
            EventAggregator.Instance.GetEvent<SyncStrategyEvent>().Subscribe(OnSyncStrategy);
            this.Loaded += QuantitativePlatformView_Loaded;
        }

        private void QuantitativePlatformView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, and unsubscribing
            // here makes this initial selection run only once.
            this.Loaded -= QuantitativePlatformView_Loaded;
            // 以 XAML 中默认选中的 Tab 为准
            ShowCachedContent(GetInitialSidebarIndex());
        }

        /// <summary>
        /// 获取XAML默认选中的Tab索引
        /// </summary>
        private int GetInitialSidebarIndex()
        {
            if (SidebarItems != null)
            {
                foreach (var item in SidebarItems.Items)
                {
                    // The first checked button whose Tag parses as an int wins. A checked button
                    // with a null or non-numeric Tag is skipped, and 0 is returned when no button
                    // qualifies.
                    if (item is RadioButton rb && rb.IsChecked == true)
                    {
                        int index;
                        if (int.TryParse(rb.Tag?.ToString(), out index))
                            return index;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 处理交易模块的填充事件（策略比较器Type=1/策略评分器Type=2）
        /// </summary>
        private void OnSyncStrategy(SyncStrategyJsonModel model)
        {
            // The data is stored before switching, so it is already in SyncStrategyFillManager
            // when the target view is shown or first created.
            if (model == null) return;

            // 存储数据
            SyncStrategyFillManager.Instance.SetFillData(model);

            // 策略比较器（Type=1）→ 索引 2
            // 策略评分器（Type=2）→ 索引 1
            switch (model.Type)
            {
                // Example: Type=1 calls SwitchSidebarTab(2), which checks the button tagged 2,
                // leading to StrategyQuantificationPlatformView. Any Type other than 1 or 2 keeps
                // the stored data but switches nothing.
                case 1:
                    SwitchSidebarTab(2);
                    break;
                case 2:
                    SwitchSidebarTab(1);
                    break;
            }
        }

        /// <summary>
        /// 侧边栏Tab切换（动态加载子视图，支持缓存）
        /// </summary>
        private void OnSidebarTabChecked(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;
            if (radioButton == null) return;

            int index;
            // A missing or non-numeric Tag leaves the current view unchanged.
            if (int.TryParse(radioButton.Tag?.ToString(), out index))
            {
                ShowCachedContent(index);
            }
        }

        /// <summary>
        /// 显示指定索引的缓存视图，首次加载时创建并缓存
        /// </summary>
        private void ShowCachedContent(int index)
        {
            // Re-checking the button already shown, or a null ContentHolder, does nothing.
            if (ContentHolder == null || index == _currentTabIndex) return;

            // 隐藏当前视图
            if (_currentTabIndex >= 0 && _viewCache.ContainsKey(_currentTabIndex))
            {
                // Children stay in ContentHolder and are only collapsed, so each keeps its state
                // between switches.
                _viewCache[_currentTabIndex].Visibility = Visibility.Collapsed;
            }

            // 懒加载：首次切换到此 Tab 时创建视图
            if (!_viewCache.ContainsKey(index))
            {
                UIElement view;
                switch (index)
                {
                    case 0:
                        view = new LanrinexMystrategyView();
                        break;
                    case 1:
                        view = new StockQuantitativeTimingView();
                        break;
                    case 2:
                        view = new StrategyQuantificationPlatformView();
                        break;
                    // An index outside 0 to 2 returns here without creating or caching a view and
                    // without updating _currentTabIndex.
                    default:
                        return;
                }
                _viewCache[index] = view;
                ContentHolder.Children.Add(view);
                Logger.WriteLineInfo(string.Format("[QuantitativePlatformView] 首次加载Tab内容 index={0}", index));
            }

            // 显示目标视图
            _viewCache[index].Visibility = Visibility.Visible;
            // Recording the index after showing lets the next call collapse this view and skip a
            // repeat of the same index.
            _currentTabIndex = index;
        }

        /// <summary>
        /// 接收交易模块的跳转请求
        /// </summary>
        private void OnSwitchToStrategyTab(int targetIndex)
        {
            Logger.WriteLineInfo(string.Format("[QuantitativePlatformView] 收到SwitchToStrategyTabEvent事件, obj={0}", targetIndex));
            SwitchSidebarTab(targetIndex);
        }

        /// <summary>
        /// 切换到指定侧边栏Tab（复用OnSidebarTabChecked的Tab切换逻辑）
        /// </summary>
        private void SwitchSidebarTab(int targetIndex)
        {
            // 切换到主Tab（确保sidebar可见）
            if (MainTabControl != null)
            {
                // Selecting the first tab of MainTabControl brings the sidebar into view before a
                // button is checked.
                MainTabControl.SelectedIndex = 0;
            }

            // 切换侧边栏RadioButton选中状态
            foreach (var item in SidebarItems.Items)
            {
                var rb = item as RadioButton;
                if (rb == null) continue;

                int tabIndex;
                if (int.TryParse(rb.Tag?.ToString(), out tabIndex) && targetIndex == tabIndex)
                {
                    // Setting IsChecked raises the Checked event only if the button was not
                    // already checked. That event, not this method, is what changes the child
                    // view, and a target index with no matching button changes only the main tab.
                    rb.IsChecked = true;
                    break;
                }
            }
        }
    }
}
