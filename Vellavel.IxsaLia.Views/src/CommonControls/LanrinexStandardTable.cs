using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Vellavel.IxsaLia.Views.CommonControls
{
    /// <summary>
    /// 通用只读表格：包一个 DataGrid，列在 XAML 里写进 Columns
    /// </summary>
    public class LanrinexStandardTable : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LanrinexStandardTable),
                new PropertyMetadata(null, (d, e) => ((LanrinexStandardTable)d)._dataGrid.ItemsSource = (IEnumerable)e.NewValue));

        /// <summary>
        /// A field initializer, so the grid exists before the constructor runs and before any
        /// ItemsSource callback can reach it.
        /// </summary>
        private readonly DataGrid _dataGrid = new DataGrid
        {
            AutoGenerateColumns = false,
            IsReadOnly = true,
            CanUserAddRows = false,
            HeadersVisibility = DataGridHeadersVisibility.Column,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public LanrinexStandardTable()
        {
            Content = _dataGrid;
        }

        /// <summary>
        /// 表格的行
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// 表格的列，按声明顺序
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns
        {
            get { return _dataGrid.Columns; }
        }

        /// <summary>
        /// 内部 DataGrid 的 LoadingRow
        /// </summary>
        public event EventHandler<DataGridRowEventArgs> LoadingRow
        {
            add { _dataGrid.LoadingRow += value; }
            remove { _dataGrid.LoadingRow -= value; }
        }
    }
}
