/*
 * Attaches an UpDownStoryboard whose changes StoryBoardHelperBase handles over a DataRowView. The
 * row's UpDown column supplies the current figure, and OldUpDown keeps the previous one. Both
 * columns are looked up by name on each call, so a table without them falls back to an empty value
 * or 0 instead of failing.
 */
using System;
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using System.Data;
using System.Linq;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌动画
    /// </summary>
    public class StoryBoardStockUpDownHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardStockUpDownHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

        private static void OnStoryboardArgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StoryBoardHelperBase.OnStoryboardArgPropertyChanged<DataRowView>(d, e, GetStoryboardArg, GetValue, SetOldValue);
        }

        public static void SetStoryboardArg(DependencyObject element, UpDownStoryboard value)
        {
            element.SetValue(StoryboardArgProperty, value);
        }

        public static UpDownStoryboard GetStoryboardArg(DependencyObject element)
        {
            return (UpDownStoryboard)element.GetValue(StoryboardArgProperty);
        }

        /// <summary>
        /// Returns the UpDown cell as text. A null view, a table with no columns, no UpDown column
        /// or a DBNull cell each give an empty string.
        /// </summary>
        private static string GetValue(DataRowView contract)
        {
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return "";
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m => m.ColumnName).ToList();
            int index = cols.FindIndex(m => m == "UpDown");
            if (index < 0)
            {
                return "";
            }
            if (contract.Row.ItemArray[index] is DBNull)
            {
                return "";
            }
            return contract.Row.ItemArray[index].ToString();
        }

        /// <summary>
        /// Writes value into OldUpDown and returns what was there before. For example, OldUpDown
        /// 0.35 with value 0.4 leaves 0.4 in the row and returns 0.35.
        /// </summary>
        private static double SetOldValue(DataRowView contract, double value)
        {
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return 0;
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m => m.ColumnName).ToList();
            var oldcol = cols.FindIndex(m => m == "OldUpDown");
            // A missing OldUpDown column returns 0 and leaves the row untouched.
            if (oldcol < 0)
            {
                return 0;
            }
            // A null old value stores the new one and returns 0, so the next update has a value to
            // compare against.
            if (contract.Row.ItemArray[oldcol] is DBNull)
            {
                contract.Row[oldcol] = value;
                return 0;
            }
            var oldV = Convert.ToDouble(contract.Row.ItemArray[oldcol]);

            contract.Row[oldcol] = value;

            return oldV;
        }
    }
}
