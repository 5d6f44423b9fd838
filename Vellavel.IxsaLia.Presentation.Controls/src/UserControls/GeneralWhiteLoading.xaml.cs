/*
 * Shows a ring of nine ellipses on a canvas and spins it while the control is visible, as a busy
 * indicator. The Loaded handler places the ellipses once around a circle sized from CvasWidth, and
 * a dispatcher timer then turns a rotate transform one slot per tick. Visibility changes start and
 * stop the timer, and unloading stops it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// GeneralWhiteLoading.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralWhiteLoading : UserControl
    {
        /// <summary>
        /// Created once in the constructor. Start and Stop attach and detach its Tick handler
        /// rather than recreating the timer.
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

        public GeneralWhiteLoading()
        {
            InitializeComponent();
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher)
            {//建立内部时钟，确保主程序进入的时候不会卡顿
                Interval = new TimeSpan(0, 0, 0, 0, 90)
            };
        }

        private void Start() 
        {//启动动画循环
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {//关闭动画
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Each tick moves one slot of 36 degrees and wraps at 360, so the angle cycles 0, 36,
            // ..., 324, 0. A full turn takes ten ticks, about 900 ms at the 90 ms interval.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        //计算出每个点的位置
        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator")]
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // This gives ten slots of 36 degrees but only nine ellipses, so one slot stays empty
            // as the gap in the ring.
            double step = Math.PI*2 / 10;

            // The π offset puts slot 0 at the top: sin(π) is 0 and cos(π) is -1, so C0 lands at
            // left = max, top = 0.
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
            double max = CvasWidth/2.4;//使图标刚接近区域边缘
            // Left and top set the ellipse's top-left corner, which ranges from 0 to 2·max. With
            // CvasWidth 120, max is 50 and the corners stay between 0 and 100.
            ellipse.SetValue(Canvas.LeftProperty, max + Math.Sin(offset + posOffSet*step)*max);
            ellipse.SetValue(Canvas.TopProperty, max + Math.Cos(offset + posOffSet*step)*max);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // True starts the timer. False stops it and detaches the handler.
            if ((Boolean) e.NewValue == true)
                Start();
            else
                Stop();
        }
    }
}
