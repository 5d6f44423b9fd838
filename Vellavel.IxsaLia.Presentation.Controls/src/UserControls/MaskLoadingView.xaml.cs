/*
 * Shows the same spinning ring of nine ellipses as GeneralWhiteLoading, here as a separate
 * control. When it loads, it lays the dots out once from the canvas width. A 90 ms dispatcher
 * timer at ContextIdle priority then rotates them while the control is visible. Positions are
 * computed only in the Loaded handler, so CvasWidth has to be set before the control loads to
 * change the layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// 逻辑交互，见 GeneralWhiteLoading.xaml，根本没有区别
    /// </summary>
    public partial class MaskLoadingView : UserControl
    {
        /// <summary>
        /// This timer is shared by Start and Stop, which only toggle it and its Tick subscription.
        /// </summary>
        private readonly DispatcherTimer animationTimer;

        public bool IsShowLoadDes
        {
            set { LoadDes.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
            get { return LoadDes.Visibility == Visibility.Visible; }
        }

        /// <summary>
        /// 外部容器宽度
        /// </summary>
        public double VBoxWidth { set { LoadViewBox.Width = value; } get { return LoadViewBox.Width; } }

        /// <summary>
        /// 外部容器高度
        /// </summary>
        public double VBoxHeight { set { LoadViewBox.Height = value; } get { return LoadViewBox.Height; } }

        /// <summary>
        /// 内部容器宽度
        /// </summary>
        public double CvasWidth { set { LoadCvas.Width = value; } get { return LoadCvas.Width; } }

        /// <summary>
        /// 内部容器高度
        /// </summary>
        public double CvasHeight { set { LoadCvas.Height = value; } get { return LoadCvas.Height; } }

        /// <summary>
        /// 转动点宽度
        /// </summary>
        public double PointWidth { set { C0.Width = value; } get { return C0.Width; } }

        /// <summary>
        /// 转动点高度
        /// </summary>
        public double PointHeight { set { C0.Height = value; } get { return C0.Height; } }

        public MaskLoadingView()
        {
            InitializeComponent();
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher)
            {
                Interval = new TimeSpan(0, 0, 0, 0, 90)
            };
        }

        private void Start()
        {
            // The handler is attached here and removed in Stop, so a stopped timer holds no
            // handler.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            // Removing a handler that is not attached does nothing, so unloading before the
            // control was ever shown still works.
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // One tick advances one 36-degree slot. After ten ticks the angle returns to 0.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36)%360;
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The step is 2π/10, so the ring has ten positions and C9 would have filled the one
            // left empty.
            double step = Math.PI*2/10;

            SetPosition(C0, Math.PI, 0, step);
            SetPosition(C1, Math.PI, 1, step);
            SetPosition(C2, Math.PI, 2, step);
            SetPosition(C3, Math.PI, 3, step);
            SetPosition(C4, Math.PI, 4, step);
            SetPosition(C5, Math.PI, 5, step);
            SetPosition(C6, Math.PI, 6, step);
            SetPosition(C7, Math.PI, 7, step);
            SetPosition(C8, Math.PI, 8, step);
        }

        private void SetPosition(System.Windows.Shapes.Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Dividing by 2.4 makes the circle's diameter 2·max, about 83% of the width. For
            // example, a 240 canvas gives max 100 and dot corners within 0 to 200.
            double max = CvasWidth/2.4;
            // Sine drives the horizontal position and cosine the vertical one. C5 at angle 2π sits
            // at left = max, top = 2·max, directly below C0.
            ellipse.SetValue(Canvas.LeftProperty, max + Math.Sin(offset + posOffSet*step)*max);
            ellipse.SetValue(Canvas.TopProperty, max + Math.Cos(offset + posOffSet*step)*max);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The boxed new value is cast to Boolean. Becoming visible starts the spin, and
            // becoming hidden stops it.
            if ((Boolean) e.NewValue == true)
                Start();
            else
                Stop();
        }
    }
}
