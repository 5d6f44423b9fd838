/*
 * Code-behind for a strategy quantification screen that gets its view model from the service
 * locator and sets it as DataContext. It binds a routed command that opens a strategy option
 * item's editor in one of three forms: a flyout popup, a modal window closed by the view, or a
 * modal search window. At most one flyout is tracked at a time, through the popup and
 * toggle-button fields that are set and cleared together. It also sorts the stocks collection by
 * UpDownRateData, largest first, and keeps the start and end date pickers ordered, with preset
 * ranges chosen by radio buttons.
 */
using CommonServiceLocator;
using Vellavel.IxsaLia.Presentation.ViewModels.QuantitativePlatformViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Views.QuantitativePlatform
{
    /// <summary>
    /// StrategyQuantificationPlatformView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyQuantificationPlatformView : UserControl
    {
        private readonly StrategyQuantificationPlatformViewModel _viewModel;
        /// <summary>
        /// Set while this code writes the date pickers itself, so TimeOnChanged ignores the
        /// SelectionChanged events those writes raise.
        /// </summary>
        private bool _timeRangeChanging;
        /// <summary>
        /// The open flyout and the toggle button it is anchored to are always assigned together in
        /// OpenOptionPopup and cleared together in CloseCurrentOptionPopup.
        /// </summary>
        private Popup _currentOptionPopup;
        private ToggleButton _currentOptionPopupButton;

        public RoutedCommand OpenOptionDialogCommand { get; }

        public StrategyQuantificationPlatformView()
        {
            InitializeComponent();
            _viewModel = ServiceLocator.Current.TryResolve<StrategyQuantificationPlatformViewModel>();
            DataContext = _viewModel;
            startTimeBox.DisplayDateStart = new DateTime(2018, 1, 1);
            endTimeBox.DisplayDateStart = new DateTime(2018, 1, 1);
            InitCollectionSource();
            // The binding is added on this control, so a command fired from a ToggleButton inside
            // it routes up to OpenOptionDialog.
            OpenOptionDialogCommand = new RoutedCommand(nameof(OpenOptionDialog), typeof(StrategyQuantificationPlatformView));
            CommandBindings.Add(new CommandBinding(OpenOptionDialogCommand, OpenOptionDialog));
        }

        private void OpenOptionDialog(object sender, ExecutedRoutedEventArgs e)
        {
            // The button may be null, which only matters for the flyout case because that needs an
            // anchor.
            var button = e.OriginalSource as ToggleButton ?? e.Source as ToggleButton;
            // The item comes from the command parameter first and otherwise from the button's
            // DataContext; with neither, nothing opens.
            var vm = e.Parameter as StrategyOptionItemVM ?? button?.DataContext as StrategyOptionItemVM;
            if (vm == null)
            {
                return;
            }

            // When the view model refuses the item, IsActive is reset so the item is not left
            // showing as active.
            if (!_viewModel.CanOptionView(vm))
            {
                vm.IsActive = false;
                return;
            }

            // PopupType 1 opens an anchored flyout, 2 opens a modal window and 3 opens a modal
            // search window; any other value does nothing.
            switch (vm.PopupType)
            {
                case 1:
                    OpenOptionPopup(vm, button);
                    break;
                case 2:
                    OpenOptionWindow(vm, e);
                    break;
                case 3:
                    OpenOptionAreaWindow(vm, e);
                    break;
            }
        }

        private void OpenOptionAreaWindow(StrategyOptionItemVM vm, ExecutedRoutedEventArgs e)
        {
            var view = new StrategySearchOptionView(vm);
            view.AddFactorCommand = _viewModel.AddFactorCommand;
            var window = new StrategyOptionPopupWindow();
            window.Content = view;
            window.Owner = Window.GetWindow(this);
            // IsActive is true only while the dialog is up, because ShowDialog blocks until the
            // window closes.
            vm.IsActive = true;
            window.ShowDialog();
            vm.IsActive = false;
        }

        private void OpenOptionWindow(StrategyOptionItemVM vm, ExecutedRoutedEventArgs e)
        {
            var view = new StrategyOptionPopupView(vm) { AddFactorCommand = _viewModel.AddFactorCommand };
            var window = new StrategyOptionPopupWindow { Owner = Window.GetWindow(this) };

            // The handler is declared before it is assigned so the lambda can unsubscribe itself
            // once the view asks to close.
            RoutedEventHandler onCloseRequested = null;
            onCloseRequested = (s, args) =>
            {
                view.CloseRequested -= onCloseRequested;
                window.Close();
                args.Handled = true;
            };

            view.CloseRequested += onCloseRequested;
            window.Content = view;
            window.ShowDialog();
        }

        private void OpenOptionPopup(StrategyOptionItemVM vm, ToggleButton toggleButton)
        {
            if (toggleButton == null)
                return;

            // Any earlier flyout is closed first, which unchecks its button and keeps only one
            // popup tracked.
            CloseCurrentOptionPopup();

            var popupView = new StrategyOptionFlyoutView(vm);

            // With StaysOpen false, a click outside closes the popup and raises Closed. The popup
            // takes the page view model as DataContext, while the flyout view gets the item.
            var popup = new Popup
            {
                AllowsTransparency = true,
                DataContext = _viewModel,
                Placement = PlacementMode.Bottom,
                PlacementTarget = toggleButton,
                StaysOpen = false,
                VerticalOffset = 4,
                Child = popupView
            };

            _currentOptionPopup = popup;
            _currentOptionPopupButton = toggleButton;
            popup.Closed += CurrentOptionPopup_Closed;
            popupView.CloseRequested += StrategyOptionPopupView_CloseRequested;
            popup.IsOpen = true;
        }

        private void StrategyOptionPopupView_CloseRequested(object sender, RoutedEventArgs e)
        {
            CloseCurrentOptionPopup();
            e.Handled = true;
        }

        private void CurrentOptionPopup_Closed(object sender, EventArgs e)
        {
            CloseCurrentOptionPopup();
        }

        /// <summary>
        /// The Closed handler is removed before IsOpen is set to false, so the Closed event raised
        /// by this call does not re-enter it. A second call finds the field null and returns.
        /// </summary>
        private void CloseCurrentOptionPopup()
        {
            var popup = _currentOptionPopup;
            if (popup == null)
                return;

            if (popup.Child is StrategyOptionFlyoutView popupView)
            {
                popupView.CloseRequested -= StrategyOptionPopupView_CloseRequested;
            }

            popup.Closed -= CurrentOptionPopup_Closed;
            popup.IsOpen = false;
            popup.Child = null;

            if (_currentOptionPopupButton != null)
            {
                _currentOptionPopupButton.IsChecked = false;
            }

            _currentOptionPopup = null;
            _currentOptionPopupButton = null;
        }

        private void InitCollectionSource()
        {
            // If the resource is missing or is not a CollectionViewSource, the collection stays
            // unsorted.
            if (!(Resources["StocksCollectionSource"] is CollectionViewSource viewSource))
                return;

            viewSource.SortDescriptions.Add(
                new System.ComponentModel.SortDescription("UpDownRateData", System.ComponentModel.ListSortDirection.Descending));
        }

        /// <summary>
        /// Both ends count inclusively: with an end on the 15th and months 1, the start is the 16th
        /// of the month before. With neither span positive, the start equals the end.
        /// </summary>
        private static DateTime CalculateRangeStart(DateTime endDate, int years = 0, int months = 0)
        {
            var baseDate = endDate.Date;
            if (years > 0)
            {
                return baseDate.AddYears(-years).AddDays(1);
            }

            if (months > 0)
            {
                return baseDate.AddMonths(-months).AddDays(1);
            }

            return baseDate;
        }

        private void TimeRangeOnSelected(object sender, RoutedEventArgs e)
        {
            // Only the four known captions set a range: 3 or 1 years and 3 or 1 months back from
            // today. Any other caption leaves the dates as they are.
            if (!(sender is RadioButton radioButton))
                return;

            var content = radioButton.Content.ToString();
            var timeNow = DateTime.Now.Date;

            switch (content)
            {
                case "近3年":
                    SetTimeRange(CalculateRangeStart(timeNow, years: 3), timeNow);
                    break;
                case "近1年":
                    SetTimeRange(CalculateRangeStart(timeNow, years: 1), timeNow);
                    break;
                case "近3个月":
                    SetTimeRange(CalculateRangeStart(timeNow, months: 3), timeNow);
                    break;
                case "近1个月":
                    SetTimeRange(CalculateRangeStart(timeNow, months: 1), timeNow);
                    break;
            }
        }

        private void SetTimeRange(DateTime startDate, DateTime endDate)
        {
            // Both pickers are written under the flag, so the start-before-end check does not run
            // between the two writes.
            _timeRangeChanging = true;
            startTimeBox.SelectedDate = startDate;
            endTimeBox.SelectedDate = endDate;
            _timeRangeChanging = false;
        }

        private void TimeOnChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_timeRangeChanging)
                return;

            // A picker that was just cleared is left alone rather than pulling the other date.
            if (sender is DatePicker datePicker && !datePicker.SelectedDate.HasValue)
            {
                return;
            }

            var startDate = startTimeBox.SelectedDate;
            var endDate = endTimeBox.SelectedDate;
            if (startDate == null || endDate == null)
                return;

            _timeRangeChanging = true;
            try
            {
                // A change to the start pushes the end to one day after it. A change to the end
                // pulls the start to one day before it. For example, setting the start equal to
                // the end moves the end forward one day.
                if (startDate >= endDate)
                {
                    if (sender == startTimeBox)
                    {
                        endTimeBox.SelectedDate = startDate.Value.AddDays(1);
                        endDate = endTimeBox.SelectedDate;
                        return;
                    }

                    startTimeBox.SelectedDate = endDate.Value.AddDays(-1);
                    startDate = startTimeBox.SelectedDate;
                }
            }
            finally
            {
                _timeRangeChanging = false;
            }
        }
    }
}
