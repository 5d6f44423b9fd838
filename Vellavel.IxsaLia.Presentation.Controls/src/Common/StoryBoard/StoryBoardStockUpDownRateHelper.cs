/*
 * Attaches an UpDownStoryboard whose changes StoryBoardHelperBase handles over a DataRowView. The
 * row's UpDownRate column supplies the current rate, and OldUpDownRate keeps the previous one.
 * Both columns are found by name on each call, so rows from tables without them yield an empty
 * value or 0 rather than an error.
 */
using System;
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using System.Data;
using System.Linq;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌幅动画
    /// </summary>
    public class StoryBoardStockUpDownRateHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardStockUpDownRateHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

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
        /// Returns the UpDownRate cell as text. A null view, a table with no columns, a missing
        /// UpDownRate column or a DBNull cell each give an empty string.
        /// </summary>
        private static string GetValue(DataRowView contract)
        {
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return "";
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m => m.ColumnName).ToList();
            int index = cols.FindIndex(m => m == "UpDownRate");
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
        /// Writes value into OldUpDownRate and returns the rate held before. For example, a stored
        /// 1.2 with value 1.5 leaves 1.5 in the row and returns 1.2.
        /// </summary>
        private static double SetOldValue(DataRowView contract, double value)
        {
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return 0;
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m => m.ColumnName).ToList();
            var oldcol = cols.FindIndex(m => m == "OldUpDownRate");
            // Returns 0 without writing when OldUpDownRate is missing.
            if (oldcol < 0)
            {
                return 0;
            }
            // A DBNull old rate takes the new rate and reports 0, so the next update compares
            // against it.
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
