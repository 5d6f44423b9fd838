/*
 * Attaches an UpDownStoryboard to an element and delegates change handling to StoryBoardHelperBase
 * for IUpDownRateFlickerAnimation items. The helper is given a storyboard reader, a reader for the
 * item's Value text and a delegate that swaps the item's OldValue.
 */
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌幅动画
    /// </summary>
    public class StoryBoardUpDownRateHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardUpDownRateHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

        private static void OnStoryboardArgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StoryBoardHelperBase.OnStoryboardArgPropertyChanged<IUpDownRateFlickerAnimation>(d, e, GetStoryboardArg, GetValue, SetOldValue);
        }

        public static void SetStoryboardArg(DependencyObject element, UpDownStoryboard value)
        {
            element.SetValue(StoryboardArgProperty, value);
        }

        public static UpDownStoryboard GetStoryboardArg(DependencyObject element)
        {
            return (UpDownStoryboard)element.GetValue(StoryboardArgProperty);
        }

        private static string GetValue(IUpDownRateFlickerAnimation contract)
        {
            return contract.Value;
        }

        /// <summary>
        /// Stores value as OldValue and returns the previous one. For example, OldValue 1.5 with
        /// value 2.0 returns 1.5 and leaves OldValue at 2.0.
        /// </summary>
        private static double SetOldValue(IUpDownRateFlickerAnimation contract, double value)
        {
            var oldValue = contract.OldValue;
            contract.OldValue = value;
            return oldValue;
        }
    }
}
