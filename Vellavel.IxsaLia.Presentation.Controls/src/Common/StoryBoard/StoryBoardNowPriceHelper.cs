/*
 * Attaches an UpDownStoryboard to an element and hands its change handling to
 * StoryBoardHelperBase, typed to IPriceFlickerAnimation. The helper receives three delegates: one
 * reads the storyboard back from the element, one reads the contract's current Value as text, and
 * one stores the new old value and returns the one it replaced.
 */
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 现价动画
    /// </summary>
    public class StoryBoardNowPriceHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardNowPriceHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

        private static void OnStoryboardArgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StoryBoardHelperBase.OnStoryboardArgPropertyChanged<IPriceFlickerAnimation>(d, e, GetStoryboardArg, GetValue, SetOldValue);
        }

        public static void SetStoryboardArg(DependencyObject element, UpDownStoryboard value)
        {
            element.SetValue(StoryboardArgProperty, value);
        }

        public static UpDownStoryboard GetStoryboardArg(DependencyObject element)
        {
            return (UpDownStoryboard)element.GetValue(StoryboardArgProperty);
        }

        private static string GetValue(IPriceFlickerAnimation contract)
        {
            return contract.Value;
        }

        /// <summary>
        /// Swaps in the new value and returns the one it replaces. For example, OldValue 10.5 with
        /// value 11 returns 10.5 and leaves OldValue at 11.
        /// </summary>
        private static double SetOldValue(IPriceFlickerAnimation contract, double value)
        {
            var oldValue = contract.OldValue;
            contract.OldValue = value;
            return oldValue;
        }
    }
}
