/*
 * A headered content control that turns IsHeaderShow on when its content is larger than the panel
 * along the axis chosen by Orientation. After initialization, a queued dispatcher callback makes
 * the first check, and every later change in render size checks again through OnSizeChanged. Both
 * paths end in GetIsShow, which compares the panel's actual size with the content's render size.
 * With Orientation set to None, the header is forced on once a size change arrives.
 */
using Vellavel.IxsaLia.Infrastructure.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public partial class ExpandPanel : HeaderedContentControl
    {
        public ExpandPanel():
            base()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty IsHeaderShowProperty = DependencyProperty.Register("IsHeaderShow", typeof(bool), typeof(ExpandPanel), new PropertyMetadata(false));
        public bool IsHeaderShow
        {
            get { return (bool)GetValue(IsHeaderShowProperty); }
            set { SetValue(IsHeaderShowProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(ExpandOrientation), typeof(ExpandPanel), new PropertyMetadata(ExpandOrientation.Height));
        public ExpandOrientation Orientation
        {
            get { return (ExpandOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #region event handler

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // This is queued at Render priority instead of run here because during initialization
            // the content has not been laid out yet. Its RenderSize would still be zero, so
            // GetIsShow would report false.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(SetIsHeaderShow));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            OnSizeChanged(sizeInfo);
        }

        #endregion

        private void OnSizeChanged(SizeChangedInfo info)
        {
            // Size changes that arrive before initialization are ignored; the queued first check
            // covers that period.
            if (!IsInitialized) { return; }
            // None skips all size comparison and simply forces the header on.
            if (Orientation == ExpandOrientation.None) {
                IsHeaderShow = true;
                return;
            }
            if (!(info.HeightChanged || info.WidthChanged)) {
                return;
            }

            if (info.NewSize == info.PreviousSize) { return; }

            var fe = Content as UIElement;
            if (fe is null) { return; }

            // Height and Width check again only when their own axis changed. HeightOrWidth checks
            // on any change and shows the header if either axis overflows. Other values leave
            // IsHeaderShow as it was.
            switch (Orientation) {
                case ExpandOrientation.Height:
                    if (!info.HeightChanged) { return; }
                    IsHeaderShow = GetIsShow(fe, true);
                    break;
                case ExpandOrientation.Width:
                    if (!info.WidthChanged) { return; }
                    IsHeaderShow = GetIsShow(fe, false);
                    break;
                case ExpandOrientation.HeightOrWidth:
                    IsHeaderShow = GetIsShow(fe, true) || GetIsShow(fe, false);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// This makes the same decision as OnSizeChanged but without the change checks. It has no
        /// None branch, so with None the property keeps its false default until the first size
        /// change.
        /// </summary>
        private void SetIsHeaderShow()
        {
            var fe = Content as UIElement;
            if (fe is null) { return; }
            switch (Orientation) {
                case ExpandOrientation.Height:
                    IsHeaderShow = GetIsShow(fe, true);
                    break;
                case ExpandOrientation.Width:
                    IsHeaderShow = GetIsShow(fe, false);
                    break;
                case ExpandOrientation.HeightOrWidth:
                    IsHeaderShow = GetIsShow(fe, true) || GetIsShow(fe, false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true when the panel is smaller than its content on the requested axis. With
        /// ActualHeight 100 and a content height of 150, height=true returns true. A content height
        /// of 80, or an equal height of 100, returns false.
        /// </summary>
        private bool GetIsShow(UIElement fe, bool height)
        {
            if (height) {
                return ActualHeight < fe.RenderSize.Height;
            } else {
                return ActualWidth < fe.RenderSize.Width;
            }
        }
    }
}
