/*
 * A button whose click opens a Popup taken from its template, with IsDropDownOpen following that
 * popup's open state. OnApplyTemplate finds the popup and attaches handlers, the popup's Opened
 * and Closed events write IsDropDownOpen, and OnClick sets the popup's IsOpen.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class DropDownButton : ButtonBase
    {
        /// <summary>
        /// Defaults to false; this class writes it only from the popup's Opened and Closed
        /// handlers.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool),
                typeof(DropDownButton), new PropertyMetadata(false));

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(object),
                typeof(DropDownButton), new PropertyMetadata(null));

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }
        
        /// <summary>
        /// Points the default style key at this type, so the theme style for DropDownButton
        /// supplies the template that should contain PART_Popup.
        /// </summary>
        static DropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton),
                new FrameworkPropertyMetadata(typeof(DropDownButton)));
        }
        private Popup popup;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Handlers are attached to the template's Popup named PART_Popup; a template without
            // one leaves the button without a drop-down.
            popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup == null)
                return;
            popup.Closed += Popup_Closed;
            popup.Opened += Popup_Opened;

            popup.MouseLeftButtonDown += Popup_MouseLeftButtonDown;
        }
        
        private void Popup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Left-button presses inside the popup are marked handled, so they stop routing at the
            // popup.
            e.Handled = true;
        }
        
        private void Popup_Opened(object sender, System.EventArgs e)
        {
            // SetCurrentValue keeps any binding on IsDropDownOpen in place instead of replacing it
            // with a local value.
            SetCurrentValue(IsDropDownOpenProperty, true);
        }
        
        private void Popup_Closed(object sender, System.EventArgs e)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
        }
        
        protected override void OnClick()
        {
            base.OnClick();
            // Opened through SetCurrentValue, which keeps a binding on Popup.IsOpen intact;
            // without a template popup, the click only does what ButtonBase.OnClick does.
            popup?.SetCurrentValue(Popup.IsOpenProperty, true);
        }
    }
}
