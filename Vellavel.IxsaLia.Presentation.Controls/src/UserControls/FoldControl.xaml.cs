/*
 * A toggle button that folds a grid column. Unchecking sets the bound ColumnDefinition's width to
 * zero, and checking restores the width saved on Loaded. Each toggle also swaps the shown content
 * between the two glyph constants, and Placement picks the starting glyph. The control listens to
 * a shared hot-key service: it hooks in at construction and on Loaded, unhooks on Unloaded, and
 * hides itself while Left or Right is held down.
 */
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Enums;
using Vellavel.IxsaLia.Infrastructure.Interfaces.Services;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Visibility = System.Windows.Visibility;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    /// <summary>
    /// Interaction logic for FoldControl.xaml
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantEmptyObjectInitializer")]
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    [SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
    public partial class FoldControl
    {
        private const string LeftContent = "\uE6CC";
        private const string RightContent = "\uE6CE";
        /// <summary>
        /// Width of FoldElement saved on Loaded; 0 means it has not been saved yet.
        /// </summary>
        private double _cdWidth;

        public FoldControl()
        {
            InitializeComponent();
            // Sets the starting glyph from Placement's current value; later changes come through
            // OnPlacementChanged.
            SetContent(Placement);
            Loaded += FoldControl_Loaded;
            Unloaded += FoldControl_Unloaded;
            Checked += OnCheckChanged;
            Unchecked += OnCheckChanged;

            SetKeyEventHandle();
        }

        public static readonly DependencyProperty FoldElementProperty =
            DependencyProperty.Register(
                "FoldElement", typeof(ColumnDefinition), typeof(FoldControl));

        public ColumnDefinition FoldElement
        {
            get { return (ColumnDefinition)GetValue(FoldElementProperty); }
            set { SetValue(FoldElementProperty, value); }
        }

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(
                "Placement", typeof(FoldPlacement), typeof(FoldControl),
                new PropertyMetadata(FoldPlacement.Left, OnPlacementChanged));

        public FoldPlacement Placement
        {
            get { return (FoldPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        private void SetContent(FoldPlacement placement)
        {
            Content = placement == FoldPlacement.Left ? LeftContent : RightContent;
        }

        private static void OnPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as FoldControl;
            if (c == null) { return; }
            // Ignores any new value whose runtime type is not exactly FoldPlacement.
            if (typeof(FoldPlacement) != e.NewValue.GetType()) { return; }

            c.SetContent((FoldPlacement)e.NewValue);
        }

        private static void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            var foldControl = (FoldControl)sender;
            if (foldControl.FoldElement == null)
            {
                return;
            }

            // Checked restores the saved width and unchecked collapses the column. For example,
            // with a saved width of 200, unchecking gives 0 and checking again gives 200.
            foldControl.FoldElement.Width = new GridLength(foldControl.IsChecked == true ? foldControl._cdWidth : 0);
            // Flips whichever glyph is showing now, whatever Placement says, so the glyph
            // alternates on every toggle.
            foldControl.SetContent(Equals(foldControl.Content, LeftContent) ? FoldPlacement.Right : FoldPlacement.Left);
        }

        private void SetKeyEventHandle()
        {
            var hotKeyService = ServiceManager.Instance.GetService<IHotKeyService>();
            if (hotKeyService == null) { return; }
            // Removed first, so hooking again on Loaded never adds a second handler.
            hotKeyService.PreviewKeyDown -= OnKeyDownUpChanged;
            hotKeyService.PreviewKeyDown += OnKeyDownUpChanged;
            hotKeyService.PreviewKeyUP -= OnKeyDownUpChanged;
            hotKeyService.PreviewKeyUP += OnKeyDownUpChanged;
        }

        /// <summary>
        /// Unhooked while off screen, so the shared service does not keep a closed control alive;
        /// Loaded hooks it again.
        /// </summary>
        private void FoldControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var hotKeyService = ServiceManager.Instance.GetService<IHotKeyService>();
            if (hotKeyService == null) { return; }
            hotKeyService.PreviewKeyDown -= OnKeyDownUpChanged;
            hotKeyService.PreviewKeyUP -= OnKeyDownUpChanged;
        }

        private void OnKeyDownUpChanged(object sender, KeyEventArgs e)
        {
            // Only arrow keys act here: a key-down collapses the control and the matching key-up
            // makes it visible again.
            if (e.Key == Key.Left || e.Key == Key.Right)
                this.Visibility = e.IsDown ? Visibility.Collapsed : Visibility.Visible;
        }

        private void FoldControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The width is saved only once. If the column measured 0 at load, the check runs again
            // on the next Loaded.
            if (FoldElement != null && _cdWidth == 0)
            {
                _cdWidth = FoldElement.ActualWidth;
            }
            // Hooks the service again after an earlier Unloaded removed the handlers.
            SetKeyEventHandle();
        }
    }
}
