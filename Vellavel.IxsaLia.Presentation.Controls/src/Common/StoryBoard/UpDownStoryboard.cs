/*
 * Holds two WPF Storyboards, one for a rise and one for a fall, as dependency properties so both
 * can be set from XAML. Each StoryboardArg attached property in this namespace takes an instance
 * of this type.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.StoryBoard
{
    /// <summary>
    /// 涨跌动画
    /// </summary>
    public class UpDownStoryboard : DependencyObject
    {
        /// <summary>
        /// 上涨动画
        /// </summary>
        public Storyboard UpStoryboard
        {
            get { return (Storyboard)GetValue(UpStoryboardProperty); }
            set { SetValue(UpStoryboardProperty, value); }
        }
        /// <summary>
        /// Null by default, so an instance with nothing set carries no rise animation.
        /// </summary>
        public static readonly DependencyProperty UpStoryboardProperty =
            DependencyProperty.Register("UpStoryboard", typeof(Storyboard), typeof(UpDownStoryboard), new PropertyMetadata(null));

        /// <summary>
        /// 下跌动画
        /// </summary>
        public Storyboard DownStoryboard
        {
            get { return (Storyboard)GetValue(DownStoryboardProperty); }
            set { SetValue(DownStoryboardProperty, value); }
        }
        /// <summary>
        /// Null by default, so an instance with nothing set carries no fall animation.
        /// </summary>
        public static readonly DependencyProperty DownStoryboardProperty =
            DependencyProperty.Register("DownStoryboard", typeof(Storyboard), typeof(UpDownStoryboard), new PropertyMetadata(null));
    }
}
