/*
 * Uses the same attached-property hookup as the price helper, but the bound item is a DataRowView,
 * so the current and remembered prices live in named columns of its row. GetValue reads NowV as
 * text. SetOldValue reads OldNowV and compares ContractId with OldContractId, which tells a new
 * contract in the row apart from a price update on the same one. Columns are found by name on
 * every call, so the row's table decides which cells exist.
 */
using System;
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;
using System.Data;
using System.Linq;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 现价动画
    /// </summary>
    public class StoryBoardStockNowPriceHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardStockNowPriceHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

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

        private static string GetValue(DataRowView contract)
        {
            // A null view or a table without columns returns an empty string, and so does a table
            // that lacks a NowV column.
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return "";
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m=>m.ColumnName).ToList();
            var nowVIndex = cols.FindIndex(m => m == "NowV");
            if (nowVIndex < 0)
            {
                return "";
            }
            return contract.Row.ItemArray[nowVIndex]?.ToString() ?? "";
        }

        private static double SetOldValue(DataRowView contract, double value)
        {
            if (contract == null || contract.Row == null || contract.Row.Table.Columns.Count <= 0)
            {
                return 0;
            }

            var cols = contract.Row.Table.Columns.Cast<DataColumn>().Select(m => m.ColumnName).ToList();
            var oldNowVIndex = cols.FindIndex(m => m == "OldNowV");
            var nowCol = cols.FindIndex(m => m == "ContractId");
            var oldCol = cols.FindIndex(m => m == "OldContractId");

            if (oldNowVIndex < 0)
            {
                return 0;
            }

            var oldNowVValue = contract.Row.ItemArray[oldNowVIndex]?.ToString() ?? "";
            var nowContractId = contract.Row.ItemArray[nowCol]?.ToString() ?? "";
            string oldContractId = contract.Row.ItemArray[oldCol]?.ToString()??"";

            double oldPrice;
            // A failed parse leaves oldPrice at 0, so an empty or non-numeric old price compares
            // as zero.
            double.TryParse(oldNowVValue, out oldPrice);

            // Empty or non-numeric ids parse to 0, so a blank OldContractId reads as no contract
            // recorded yet.
            int nowId, oldId;
            int.TryParse(nowContractId, out nowId);
            int.TryParse(oldContractId, out oldId);

            //合约切换 则更新，避免动画效果
            if (nowId != oldId)
            {
                // On first sight of the row, ContractId is copied into OldContractId and 0 is
                // returned without storing the price. For example, ids 5 and 0 leave OldContractId
                // at 5, so the next call takes the same-contract path.
                if (oldId == 0)
                {
                    contract.Row[oldCol]= contract.Row[nowCol];
                }
                else
                {
                    // A different contract replaced the one in this row, so the remembered id and
                    // price are both reset to 0. For example, ids 7 and 5 reset both cells, the
                    // next call copies 7, and only the call after that compares prices.
                    contract.Row[oldCol] = 0;
                    contract.Row[oldNowVIndex] = 0;
                }

                return 0;
            }

            // Same contract: the new price becomes the remembered one and the price stored before
            // is returned. For example, OldNowV 10.2 with value 10.5 leaves 10.5 in the row and
            // returns 10.2.
            contract.Row[oldNowVIndex] = value;
            contract.Row[oldCol] = contract.Row[nowCol];

            return oldPrice;
        }
    }
}
