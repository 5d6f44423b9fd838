/*
 * Registers a boolean attached property, false by default, that can be set on any
 * DependencyObject. Reads go through GetIsAnnotationsChanged, which casts the stored value back to
 * bool.
 */
using System.Windows;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.SciChartCommon
{
    public class AnnotationsChangedAttach : DependencyObject
    {
        /// <summary>
        /// Registered as attached rather than as a normal property, so it can sit on elements of
        /// any type, and each change in value raises OnIsAnnotationsChangedChanged.
        /// </summary>
        public static readonly DependencyProperty IsAnnotationsChangedProperty = DependencyProperty.RegisterAttached("IsAnnotationsChanged", typeof(bool), typeof(AnnotationsChangedAttach), new PropertyMetadata(false, OnIsAnnotationsChangedChanged));

        public static bool GetIsAnnotationsChanged(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAnnotationsChangedProperty);
        }
        public static void SetIsAnnotationsChanged(DependencyObject obj, object value)
        {
            obj.SetValue(IsAnnotationsChangedProperty, value);
        }

        private static void OnIsAnnotationsChangedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
