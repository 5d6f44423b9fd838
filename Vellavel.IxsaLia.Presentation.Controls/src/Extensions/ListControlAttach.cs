/*
 * Lets a DataGrid hand column sorting to a command instead of sorting its own items. Setting
 * SubscribeSorting to true hooks the grid's Sorting event. Each header click then flips that
 * column's direction, wraps the column's SortMemberPath and the new direction in a
 * DataSortDescription, and executes the bound SortCommand. The event is marked handled, so the
 * grid's built-in sort does not run; if no command is bound, the grid sorts as usual.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vellavel.IxsaLia.Presentation.ViewModels.Common;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    /// <summary>
    /// ListControl的附加属性
    /// </summary>
    public static class ListControlAttach
    {
        public static readonly DependencyProperty SortCommandProperty =
            DependencyProperty.RegisterAttached("SortCommand", typeof(ICommand), typeof(ListControlAttach)
                , new PropertyMetadata(null));

        public static void SetSortCommand(DataGrid obj, ICommand value)
        {
            obj.SetValue(SortCommandProperty, value);
        }

        public static ICommand GetSortCommand(DataGrid obj)
        {
            return (ICommand)obj.GetValue(SortCommandProperty);
        }


        public static readonly DependencyProperty SubscribeSortingProperty =
            DependencyProperty.RegisterAttached("SubscribeSorting", typeof(bool), typeof(ListControlAttach)
                , new PropertyMetadata(false, OnSubscribeSorting));

        public static void SetSubscribeSorting(DataGrid obj, bool value)
        {
            obj.SetValue(SubscribeSortingProperty, value);
        }

        public static bool GetSubscribeSorting(DataGrid obj)
        {
            return (bool)obj.GetValue(SubscribeSortingProperty);
        }

        private static void OnSubscribeSorting(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var datagrid = (DataGrid)d;

            // Detaching first means that setting true twice still leaves a single handler, and
            // setting false leaves none.
            datagrid.Sorting -= DataGridOnSorting;
            if (e.NewValue is bool subscribe && subscribe)
            {
                datagrid.Sorting += DataGridOnSorting;
            }
        }

        private static void DataGridOnSorting(object sender, DataGridSortingEventArgs e)
        {
            var sortCommand = GetSortCommand((DataGrid)sender);
            if (sortCommand == null)
            {
                return;
            }
            //WPF DataGrid设置排序，默认上升下降交替出现，需要分开
            var currSort = e.Column.SortDirection.GetValueOrDefault();
            // An unsorted column has no SortDirection, and GetValueOrDefault reads it as Ascending
            // (0), so 1 - 0 makes its first click Descending (1); after that, each click
            // alternates between 0 and 1.
            var propertyName = e.Column.SortMemberPath;
            //切换排序方向 
            e.Column.SortDirection = (System.ComponentModel.ListSortDirection)(1 - (int)currSort);
            // 获取新的排序方向 
            var sortDirection = e.Column.SortDirection == System.ComponentModel.ListSortDirection.Ascending
                ? SortDirection.Ascending
                : SortDirection.Descending;

            var sortDescription = new DataSortDescription(propertyName, sortDirection);
            sortCommand.Execute(sortDescription);
            // Marking the event handled stops the DataGrid from sorting its items itself, so the
            // row order comes only from what the command does.
            e.Handled = true;
        }
    }
}
