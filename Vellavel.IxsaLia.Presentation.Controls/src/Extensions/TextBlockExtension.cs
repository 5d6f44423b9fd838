/*
 * Highlights occurrences of a search string inside a TextBlock by adding TextEffects that recolor
 * each match. A change to HitText, HitTextForeground or HitCount reruns SetHitEffects. It clears
 * every effect on the block, then scans Text from left to right with IndexOf and adds one effect
 * per match; matches do not overlap. If no brush is set, the brush is taken from an application
 * resource. HitCount can cap the number of highlights or turn them off. A change to Text alone
 * does not trigger a rerun in this code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    /// <summary>
    /// TextBlockExtension.cs
    /// </summary>
    public static class TextBlockExtension
    {
        /// <summary>
        /// 高亮文字
        /// </summary>
        public static readonly DependencyProperty HitTextProperty = DependencyProperty.RegisterAttached(
            "HitText", typeof(string), typeof(TextBlockExtension), new PropertyMetadata(string.Empty, OnHitTextChanged));

        public static void SetHitText(TextBlock obj, string value)
        {
            obj.SetValue(HitTextProperty, value);
        }

        public static string GetHitText(TextBlock obj)
        {
            return (string)obj.GetValue(HitTextProperty);
        }

        private static void OnHitTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The HitCount accessors accept any DependencyObject, so the callbacks ignore targets
            // that are not TextBlocks.
            if (!(d is TextBlock block)) return;
            SetHitEffects(block);
        }
        /// <summary>
        /// 高亮文字Foreground
        /// </summary>
        public static readonly DependencyProperty HitTextForegroundProperty = DependencyProperty.RegisterAttached(
            "HitTextForeground", typeof(Brush), typeof(TextBlockExtension), new PropertyMetadata(null, OnHitTextForegroundChanged));

        public static void SetHitTextForeground(TextBlock obj, Brush value)
        {
            obj.SetValue(HitTextForegroundProperty, value);
        }

        public static Brush GetHitTextForeground(TextBlock obj)
        {
            return (Brush)obj.GetValue(HitTextForegroundProperty);
        }

        private static void OnHitTextForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBlock block)) return;
            SetHitEffects(block);
        }
        /// <summary>
        /// 高亮数量控制
        /// 0 不控制，正数表示需要高亮的数量，负数表示，不高亮，一般是关键词和content相同的特殊情况设置。
        /// </summary>
        public static readonly DependencyProperty HitCountProperty = DependencyProperty.RegisterAttached(
            "HitCount", typeof(int), typeof(TextBlockExtension), new PropertyMetadata(0, OnHitCountChanged));

        public static void SetHitCount(DependencyObject obj, int value)
        {
            obj.SetValue(HitCountProperty, value);
        }

        public static int GetHitCount(DependencyObject obj)
        {
            return (int)obj.GetValue(HitCountProperty);
        }

        private static void OnHitCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBlock block)) return;
            SetHitEffects(block);
        }
        /// <summary>
        /// Rebuilds the highlights from scratch each time, so earlier effects never pile up when a
        /// property changes twice.
        /// </summary>
        private static void SetHitEffects(TextBlock block)
        {
            //先清空组件
            block.TextEffects.Clear();

            //高亮处理
            var content = block.Text;
            var hitText = GetHitText(block);
            // Clearing has already happened, so empty text or an empty search string leaves the
            // block with no highlights.
            if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(hitText)) return;
            //判断高亮
            var hitBrush = GetHitTextForeground(block)
                           ?? (Brush)Application.Current.FindResource("TextForegroundHighLight1");
            var hitCount = GetHitCount(block);
            // A negative HitCount returns after the clear, which removes all highlighting from the
            // block.
            if (hitCount < 0) return;
            //高亮长度
            var length = hitText.Length;
            var start = 0;
            var hitRemainCount = 0;

            var index = content.IndexOf(hitText, start);
            // IndexOf returns -1 when nothing more is found, which fails this test and ends the
            // loop.
            while (index >= start)
            {
                var hitEffect = new TextEffect
                {
                    PositionStart = index,
                    PositionCount = length,
                    Foreground = hitBrush,
                };
                block.TextEffects.Add(hitEffect);

                hitRemainCount++;
                // A HitCount of 0 means no limit; with HitCount 2 and five matches, only the first
                // two get effects.
                if (hitCount > 0)
                {
                    if (hitRemainCount >= hitCount)
                        break;
                }
                // Jumping past the whole match keeps matches from overlapping: in "aaaa" with
                // "aa", effects start at 0 and then 2, and then start reaches 4 and the loop
                // stops.
                start = index + length;
                if (start >= content.Length)
                    break;
                index = content.IndexOf(hitText, start);
            }
        }

    }
}
