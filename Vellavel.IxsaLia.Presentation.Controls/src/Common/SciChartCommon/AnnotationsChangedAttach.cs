using System.Windows;

namespace Vellavel.IxsaLia.Presentation.Controls.Common.SciChartCommon
{
    public class AnnotationsChangedAttach : DependencyObject
    {
        /// <summary>
        /// The field name differs from the registered name "IsAnnotationsChanged"; XAML resolves
        /// the property through the Get and Set accessors below.
        /// </summary>
        public static readonly DependencyProperty SetIsAnnotationsChangedProperty = DependencyProperty.RegisterAttached("IsAnnotationsChanged", typeof(bool), typeof(AnnotationsChangedAttach), new PropertyMetadata(false, OnFlickerChanged));

        public static bool GetIsAnnotationsChanged(DependencyObject obj)
        {
            return (bool)obj.GetValue(SetIsAnnotationsChangedProperty);
        }
        /// <summary>
        /// Takes object instead of bool, so a value of another type is rejected only when SetValue
        /// runs.
        /// </summary>
        public static void SetIsAnnotationsChanged(DependencyObject obj, object value)
        {
            obj.SetValue(SetIsAnnotationsChangedProperty, value);
        }

        private static void OnFlickerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
