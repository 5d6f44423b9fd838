/*
 * A movable popup window. Dragging the title area moves it and sets HasMove, and the close button
 * clears HasMove and raises CloseAction. Once the native window exists, its Visibility is bound
 * two-way to the DataContext's IsShow. The window never closes itself, so whatever subscribes to
 * CloseAction decides what closing means.
 */
using Vellavel.IxsaLia.Infrastructure.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives.InfoWindow
{
    /// <summary>
    /// StockRectangleInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StockRectangleInfoWindow : Window
    {
        public StockRectangleInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 获得或设置 推拽值
        /// </summary>
        public bool HasMove { set; get; }

        /// <summary>
        /// 关闭事件
        /// </summary>
        public event Action CloseAction;
        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            HasMove = false;
            // With no subscriber the click only resets HasMove.
            if (null != CloseAction) CloseAction();
        }

        private void TitleControl_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both the event's button state and the live mouse state must show the left button
            // held, because DragMove only works while the left button is down.
            if (MouseButtonState.Pressed != e.LeftButton) return;
            if (Mouse.LeftButton != MouseButtonState.Pressed) return;
            DragMove();
            HasMove = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // No Source is set, so the IsShow path resolves against the DataContext. TwoWay means
            // that hiding or showing the window writes back into IsShow through the converter.
            var bind = new Binding
            {
                Path = new PropertyPath("IsShow"),
                Converter = BoolToVisibilityConverterExtension.Converter,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            this.SetBinding(VisibilityProperty, bind);
        }
    }
}
