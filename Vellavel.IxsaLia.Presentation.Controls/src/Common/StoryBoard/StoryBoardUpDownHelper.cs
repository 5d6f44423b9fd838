/*
 * Attaches an UpDownStoryboard to an element and delegates change handling to StoryBoardHelperBase
 * for IUpDownFlickerAnimation items. The helper is given a storyboard reader, a reader for the
 * item's Value text and a delegate that swaps the item's OldValue.
 */
using System.Windows;
using Vellavel.IxsaLia.Infrastructure.Models.ContractModels;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌动画
    /// </summary>
    public class StoryBoardUpDownHelper
    {
        public static readonly DependencyProperty StoryboardArgProperty =
           DependencyProperty.RegisterAttached("StoryboardArg", typeof(UpDownStoryboard), typeof(StoryBoardUpDownHelper), new PropertyMetadata(null, OnStoryboardArgPropertyChanged));

        private static void OnStoryboardArgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StoryBoardHelperBase.OnStoryboardArgPropertyChanged<IUpDownFlickerAnimation>(d, e, GetStoryboardArg, GetValue, SetOldValue);
        }

        public static void SetStoryboardArg(DependencyObject element, UpDownStoryboard value)
        {
            element.SetValue(StoryboardArgProperty, value);
        }

        public static UpDownStoryboard GetStoryboardArg(DependencyObject element)
        {
            return (UpDownStoryboard)element.GetValue(StoryboardArgProperty);
        }

        private static string GetValue(IUpDownFlickerAnimation contract)
        {
            return contract.Value;
        }

        /// <summary>
        /// Stores value as OldValue and returns the previous one. For example, OldValue -0.3 with
        /// value 0.2 returns -0.3 and leaves OldValue at 0.2.
        /// </summary>
        private static double SetOldValue(IUpDownFlickerAnimation contract,double value)
        {
            var oldValue = contract.OldValue;
            contract.OldValue = value;
            return oldValue;
        }
    }
}
