/*
 * Four attached properties that hold values for a ToggleButton: content for the checked and
 * unchecked states, plus a brush and a stroke for the checked state. None of them has a change
 * callback, and nothing in this class reads them; they only carry values, each with a null
 * default, for whatever binds to them. Only CheckedContent's accessors require a ToggleButton; the
 * other three pairs accept any DependencyObject.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Vellavel.IxsaLia.Presentation.Controls.Extensions
{
    /// <summary>
    /// ToggleButton的附加属性
    /// </summary>
    public static class ToggleButtonAttach
    {
        #region CheckedContentProperty

        /// <summary>
        /// default(object) is null, so a consumer that reads this without a value set gets null.
        /// </summary>
        public static readonly DependencyProperty CheckedContentProperty =
            DependencyProperty.RegisterAttached(
                "CheckedContent",
                typeof(object),
                typeof(ToggleButtonAttach),
                new PropertyMetadata(default(object)));

        /// <summary>
        /// Typed to ToggleButton, so callers in code need a ToggleButton here; UnCheckedContent's
        /// accessors accept any DependencyObject.
        /// </summary>
        public static void SetCheckedContent(ToggleButton obj, object value)
        {
            obj.SetValue(CheckedContentProperty, value);
        }

        public static object GetCheckedContent(ToggleButton obj)
        {
            return obj.GetValue(CheckedContentProperty);
        }

        #endregion

        #region UnCheckedContentProperty

        public static readonly DependencyProperty UnCheckedContentProperty =
            DependencyProperty.RegisterAttached(
                "UnCheckedContent",
                typeof(object),
                typeof(ToggleButtonAttach),
                new PropertyMetadata(default(object)));

        public static void SetUnCheckedContent(DependencyObject obj, object value)
        {
            obj.SetValue(UnCheckedContentProperty, value);
        }

        public static object GetUnCheckedContent(DependencyObject obj)
        {
            return obj.GetValue(UnCheckedContentProperty);
        }

        #endregion

        #region CheckedBrushProperty
        /// <summary>
        /// Defaults to null, so whatever reads it must cope with no brush being set.
        /// </summary>
        public static readonly DependencyProperty CheckedBrushProperty =
            DependencyProperty.RegisterAttached(
                "CheckedBrush", typeof(Brush), typeof(ToggleButtonAttach),
                new PropertyMetadata(default(Brush)));
        public static void SetCheckedBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(CheckedBrushProperty, value);
        }

        public static Brush GetCheckedBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CheckedBrushProperty);
        }


        #endregion

        #region CheckedStrokeProperty

        /// <summary>
        /// Like CheckedBrush, this is a separate Brush slot with a null default and no callback.
        /// </summary>
        public static readonly DependencyProperty CheckedStrokeProperty =
            DependencyProperty.RegisterAttached(
                "CheckedStroke", typeof(Brush), typeof(ToggleButtonAttach),
                new PropertyMetadata(default(Brush)));

        public static void SetCheckedStroke(DependencyObject obj, Brush value)
        {
            obj.SetValue(CheckedStrokeProperty, value);
        }

        public static Brush GetCheckedStroke(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CheckedStrokeProperty);
        }

        #endregion
    }
}
