/*
 * A toggle button that collapses and restores grid rows or columns supplied through two dependency
 * properties. Checking and unchecking both go through SetDefinitionValue. For a row it switches
 * the height between MinHeight and MaxHeight. For two columns it collapses the second before the
 * first, then collapses the second again whenever the current contract is not a stock. A
 * contract-change event, subscribed in the constructor, reapplies the stock rules on the
 * dispatcher. When the control's Name equals UserHabitType.RightPanelWidth, both paths save the
 * resulting column state as a user habit string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Vellavel.IxsaLia.Core;
using Vellavel.IxsaLia.Infrastructure.Enums;
using Vellavel.IxsaLia.Infrastructure.Events;
using Vellavel.IxsaLia.Infrastructure.Events.CustomEvents;
using Vellavel.IxsaLia.Infrastructure.Extensions;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using Vellavel.IxsaLia.Infrastructure.Utilities;
using Vellavel.IxsaLia.DataManager.Apis;
namespace Vellavel.IxsaLia.Presentation.Controls.UserControls
{
    public partial class ExpandBar : ToggleButton
    {
        /// <summary>
        /// Read only when DefinitionTwo is a ColumnDefinition. It is the column narrowed to
        /// MinWidth once the second column's width already reads "0".
        /// </summary>
        public DefinitionBase DefinitionOne
        {
            get { return (DefinitionBase)GetValue(DefinitionOneProperty); }
            set { SetValue(DefinitionOneProperty, value); }
        }

        /// <summary>
        /// A RowDefinition here takes the row path, and DefinitionOne is then ignored.
        /// </summary>
        public DefinitionBase DefinitionTwo
        {
            get { return (DefinitionBase)GetValue(DefinitionTwoProperty); }
            set { SetValue(DefinitionTwoProperty, value); }
        }

        public ExpandBar()
        {
            InitializeComponent();
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Unsubscribe(CurrentContractChanged);
            // Later contract changes reach CurrentContractChanged, which reapplies the column
            // rules without a click.
            EventAggregator.Instance.GetEvent<CurrentContractChangedEvent>().Subscribe(CurrentContractChanged);
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            // Both handlers pass the new state and the control's Name, and the Name decides
            // whether the result is saved.
            SetDefinitionValue(IsChecked.GetValueOrDefault(), Name);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            SetDefinitionValue(IsChecked.GetValueOrDefault(), Name);
        }

        private void SetDefinitionValue(bool isChecked, string name)
        {
            // Stops when neither definition is a row or column.
            if (HandleError())
            {
                return;
            }
            RowDefinition row = DefinitionTwo as RowDefinition;
            if (row != null)
            {
                // Checked shrinks the row to MinHeight and unchecked restores MaxHeight. Rows
                // never reach the habit save.
                row.Height = new GridLength(isChecked ? row.MinHeight : row.MaxHeight);
                return;
            }
            ColumnDefinition second = DefinitionTwo as ColumnDefinition;
            if (second == null)
            {
                return;
            }
            ColumnDefinition first = DefinitionOne as ColumnDefinition;
            if (first == null)
            {
                return;
            }
            if (isChecked)
            {
                // GridLength.ToString gives "0" for a zero pixel width, so this text compare tests
                // for a collapsed column. Auto or star widths never match.
                if (second.Width.ToString() != "0")
                {
                    second.Width = new GridLength(second.MinWidth);
                    // Clearing IsChecked re-enters through OnUnchecked, which runs the unchecked
                    // path and any saving, so this call returns at once. For example, clicking
                    // with the second column at 300 sets it to MinWidth and leaves the button
                    // unchecked.
                    IsChecked = false;
                    return;
                }
                first.Width = new GridLength(first.MinWidth);
            }
            else if (first.Width.ToString() == "0")
            {
                // Both columns return to MaxWidth only when the first was collapsed. Otherwise
                // unchecking leaves the widths as they are.
                second.Width = new GridLength(second.MaxWidth);
                first.Width = new GridLength(first.MaxWidth);
            }
            // A non-stock contract never keeps the second column open after a click.
            if (!Extension.IsAStock(ApiBase.UiService.CurrentContract) && second.Width.ToString() != "0")
            {
                second.Width = new GridLength(second.MinWidth);
            }
            if (name != UserHabitType.RightPanelWidth.ToString())
            {
                return;
            }
            SaveWidthHabit(first, second);
        }

        private void CurrentContractChanged(IContent obj)
        {
            if (obj == null)
            {
                return;
            }
            // The width changes are queued on the control's dispatcher at Send priority rather
            // than run inside the event call.
            Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                ColumnDefinition second = DefinitionTwo as ColumnDefinition;
                if (second == null)
                {
                    return;
                }
                ColumnDefinition first = DefinitionOne as ColumnDefinition;
                if (first == null)
                {
                    return;
                }
                if (!Extension.IsAStock(obj) && second.Width.ToString() != "0")
                {
                    second.Width = new GridLength(second.MinWidth);
                }
                // A stock also collapses the second column when IsBJMarket is true for its Market.
                if (Extension.IsAStock(obj) && Extension.IsBJMarket(obj.Market))
                {
                    second.Width = new GridLength(second.MinWidth);
                }
                // As on a click, only the bar named after UserHabitType.RightPanelWidth saves it.
                if (Name == UserHabitType.RightPanelWidth.ToString())
                {
                    SaveWidthHabit(first, second);
                }
            }));
        }

        /// <summary>
        /// Maps the column state to a string. A first width of "0" saves "0", a second width of "0"
        /// saves "220", and anything else saves "440". The first column's check wins when both are
        /// zero.
        /// </summary>
        private static void SaveWidthHabit(ColumnDefinition first, ColumnDefinition second)
        {
            if (first.Width.ToString() == "0")
            {
                UserHabitMap.AddOrUpdate(UserHabitType.RightPanelWidth, "0");
                return;
            }
            if (second.Width.ToString() == "0")
            {
                UserHabitMap.AddOrUpdate(UserHabitType.RightPanelWidth, "220");
                return;
            }
            UserHabitMap.AddOrUpdate(UserHabitType.RightPanelWidth, "440");
        }

        private bool HandleError()
        {
            // Passes when any one of the two is a row or column, so a single valid definition is
            // enough.
            if (DefinitionOne is RowDefinition || DefinitionOne is ColumnDefinition || DefinitionTwo is RowDefinition || DefinitionTwo is ColumnDefinition)
            {
                return false;
            }
            // The log message names only DefinitionOne's type, or "null".
            Logger.WriteLineError("不支持的DefinitionBase类型:" + (DefinitionOne == null ? "null" : DefinitionOne.GetType().Name));
            return true;
        }

        /// <summary>
        /// Both properties default to null, so until one is set every click is logged and changes
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty DefinitionOneProperty = DependencyProperty.Register("DefinitionOne", typeof (DefinitionBase), typeof (ExpandBar),
            new PropertyMetadata(null));
        public static readonly DependencyProperty DefinitionTwoProperty = DependencyProperty.Register("DefinitionTwo", typeof (DefinitionBase), typeof (ExpandBar),
            new PropertyMetadata(null));
    }
}
