/*
 * Popup that edits one strategy option through a PendingOptionItemVM built around the source
 * StrategyOptionItemVM. It reports back to its parent only through a bubbling CloseRequested
 * routed event and the AddFactorCommand property. The close and add-factor buttons both clear the
 * source's IsActive flag and raise CloseRequested, leaving removal of the popup to the parent.
 * Only add-factor first calls CommitToSource and passes the source to the command. On load, the
 * width is widened to 650 when there are more than 20 option entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// 交易Option数据项弹窗视图
    /// </summary>
    public partial class StrategyOptionPopupView : UserControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor subscribe, such as a container that holds several
        /// popups.
        /// </summary>
        public static readonly RoutedEvent CloseRequestedEvent = EventManager.RegisterRoutedEvent(
            "CloseRequested", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StrategyOptionPopupView));

        /// <summary>
        /// 添加因子命令
        /// </summary>
        public static readonly DependencyProperty AddFactorCommandProperty = DependencyProperty.Register(
            "AddFactorCommand", typeof(System.Windows.Input.ICommand), typeof(StrategyOptionPopupView), new PropertyMetadata(null));

        private const double MAX_WIDTH = 650;

        /// <summary>
        /// 构造函数，加载完成后调整宽度
        /// </summary>
        public StrategyOptionPopupView()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// 构造函数，接收目标交易对象
        /// </summary>
        /// <param name="optionItemVM">目标交易对象</param>
        public StrategyOptionPopupView(StrategyOptionItemVM optionItemVM) : this()
        {
            // The parameterless constructor runs first, so OnLoaded is already hooked up when
            // DataContext is set here.
            this.DataContext = new PendingOptionItemVM(optionItemVM);
        }

        /// <summary>
        /// 请求关闭弹窗事件
        /// </summary>
        public event RoutedEventHandler CloseRequested
        {
            add { AddHandler(CloseRequestedEvent, value); }
            remove { RemoveHandler(CloseRequestedEvent, value); }
        }

        public System.Windows.Input.ICommand AddFactorCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(AddFactorCommandProperty); }
            set { SetValue(AddFactorCommandProperty, value); }
        }

        /// <summary>
        /// 控件加载完成后调整宽度
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This runs once. If DataContext is not a PendingOptionItemVM, as can happen with the
            // parameterless constructor, the width is left unchanged. Example: 21 entries set
            // Width to 650, while 20 entries or a null array leave it as it is.
            this.Loaded -= OnLoaded;
            var vm = this.DataContext as PendingOptionItemVM;
            if (vm == null) return;

            if ((vm.OptionExItems?.Length ?? 0) > 20)
            {
                this.Width = MAX_WIDTH;
            }
        }

        /// <summary>
        /// 关闭按钮点击事件
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // Unlike OnAddFactorClick, no CommitToSource call is made before closing.
            var vm = this.DataContext as PendingOptionItemVM;
            if (vm != null)
            {
                // 重置激活状态
                vm.Source.IsActive = false;
            }
            // 触发关闭弹窗事件，让父组件处理弹窗集合
            this.RaiseEvent(new RoutedEventArgs(CloseRequestedEvent));
        }

        /// <summary>
        /// This is an async void handler that nothing awaits, so exceptions are caught and logged
        /// here. Nothing loads unless IsSelectStock is true.
        /// </summary>
        async private void OnFilterResultClick(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PendingOptionItemVM;
            if (vm != null)
            {
                try 
                {
                    if (!vm.IsSelectStock) return;

                    await vm.LoadFilterResultsAsync();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Load factor filter result failed: {0}", ex.Message);
                }   
            }
        }

        /// <summary>
        /// 点击自定义 Option 行时进入自定义编辑，并阻止默认的点击处理。
        /// </summary>
        private void OnCustomOptionPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null) return;

            var vm = element.DataContext as CustomPendingOptionExItemVM;
            if (vm != null)
            {
                vm.BeginCustomEdit();
                // Marking the tunnelling preview event handled stops the bubbling
                // MouseLeftButtonDown, so the row's normal click handling does not run after
                // BeginCustomEdit.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 添加因子按钮点击事件
        /// </summary>
        private void OnAddFactorClick(object sender, RoutedEventArgs e)
        {
            // CommitToSource runs before the command so the command receives the updated Source. A
            // null command is skipped, but the popup still asks to close.
            var vm = this.DataContext as PendingOptionItemVM;
            if (vm != null)
            {
                // 同步界面发生的更改
                vm.CommitToSource();
                // 返回最新数据
                AddFactorCommand?.Execute(vm.Source);
                // 重置激活状态
                vm.Source.IsActive = false;
            }
            // 触发关闭弹窗事件，让父组件处理弹窗集合
            this.RaiseEvent(new RoutedEventArgs(CloseRequestedEvent));
        }
    }

}
