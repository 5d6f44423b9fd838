/*
 * Connects an element to its DataContext so that value changes flash an up or down storyboard. On
 * the first StoryboardArg set, the element subscribes weakly to the current DataContext's
 * PropertyChanged. It subscribes again whenever the DataContext is replaced, recording the new
 * item's value without playing. Each notification runs Play on the element's dispatcher thread,
 * which compares through GetTrend and begins the matching storyboard on the element.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌闪烁的公共逻辑：元素的 DataContext（合约或表格行）的值变化时，
    /// 上涨播放 UpStoryboard，下跌播放 DownStoryboard
    /// </summary>
    public static partial class StoryBoardHelperBase
    {
        /// <summary>
        /// setOldValue 会写回数据（表格行写入时又触发 PropertyChanged），写回期间不再响应
        /// </summary>
        [ThreadStatic]
        private static bool _updating;

        /// <summary>
        /// 元素第一次设置 StoryboardArg 时挂上：跟踪 DataContext 及其 PropertyChanged，
        /// 每次变化都经 getArg 取元素当前的动画
        /// </summary>
        public static void OnStoryboardArgPropertyChanged<T>(DependencyObject d, DependencyPropertyChangedEventArgs e,
            Func<DependencyObject, UpDownStoryboard> getArg, Func<T, string> getValue, Func<T, double, double> setOldValue)
        {
            // Only the first non-null set attaches handlers; later argument changes are read
            // through getArg in Play, so no second subscription is added.
            if (!(d is FrameworkElement element) || e.OldValue != null || e.NewValue == null)
            {
                return;
            }

            INotifyPropertyChanged source = null;
            EventHandler<PropertyChangedEventArgs> onChanged = (s, args) =>
            {
                if (_updating)
                {
                    return;
                }
                if (element.Dispatcher.CheckAccess())
                {
                    Play(element, getArg, getValue, setOldValue);
                }
                else
                {
                    element.Dispatcher.BeginInvoke(new Action(() => Play(element, getArg, getValue, setOldValue)));
                }
            };

            void Hook(object dataContext)
            {
                if (source != null)
                {
                    // An empty property name covers every property, so any change on the item
                    // reaches Play; GetTrend then returns 0 when the value itself is unchanged.
                    PropertyChangedEventManager.RemoveHandler(source, onChanged, string.Empty);
                }
                // 新的数据只记下当前值，不播放
                if (dataContext is T item)
                {
                    Compare(item, getValue, setOldValue);
                }
                source = dataContext as INotifyPropertyChanged;
                if (source != null)
                {
                    PropertyChangedEventManager.AddHandler(source, onChanged, string.Empty);
                }
            }

            element.DataContextChanged += (s, args) => Hook(args.NewValue);
            Hook(element.DataContext);
        }

        private static void Play<T>(FrameworkElement element, Func<DependencyObject, UpDownStoryboard> getArg,
            Func<T, string> getValue, Func<T, double, double> setOldValue)
        {
            var arg = getArg(element);
            // Nothing plays once the argument has been cleared or when the DataContext is not a T.
            if (arg == null || !(element.DataContext is T item))
            {
                return;
            }
            var trend = Compare(item, getValue, setOldValue);
            Storyboard storyboard = trend > 0 ? arg.UpStoryboard : trend < 0 ? arg.DownStoryboard : null;
            storyboard?.Begin(element);
        }

        private static int Compare<T>(T item, Func<T, string> getValue, Func<T, double, double> setOldValue)
        {
            // The flag is per thread, so it ignores only PropertyChanged raised synchronously by
            // setOldValue on this thread; notifications from other threads still get through.
            _updating = true;
            try
            {
                return GetTrend(item, getValue, setOldValue);
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
