/*
 * A small menu whose count and zoom buttons call whatever delegates the owner assigns to Count and
 * Zoom.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives.InfoWindow
{
    /// <summary>
    /// StockRectangleMenu.xaml 的交互逻辑
    /// </summary>
    public partial class StockRectangleMenu : UserControl
    {
        public StockRectangleMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 执行关闭方法
        /// </summary>
        public Action Close { set; get; }

        /// <summary>
        /// 执行计数方法
        /// </summary>
        public Action Count { set; get; }

        /// <summary>
        /// 执行放大方法
        /// </summary>
        public Action Zoom { set; get; }

        private void CountButton_OnClick(object sender, RoutedEventArgs e)
        {
            // An unset delegate turns the click into a no-op, so the owner must assign the
            // delegate before the button has any effect.
            if (null != Count) Count();
        }

        private void ZoomButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (null != Zoom) Zoom();
        }
    }
}
