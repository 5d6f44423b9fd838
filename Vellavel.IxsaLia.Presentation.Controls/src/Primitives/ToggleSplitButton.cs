/*
 * A button that pairs a checked state, flipped by each click, with a drop-down Popup taken from
 * its template as PART_Popup. Any change to IsChecked, whether from a click or from another
 * setter, becomes a bubbling IsCheckedChanged routed event that carries the new value.
 * IsDropDownOpen follows the popup: its Opened and Closed events write the property through
 * SetCurrentValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives
{
    public class ToggleSplitButton : ButtonBase
    {
        private Popup? popup;

        static ToggleSplitButton()
        {
            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ToggleSplitButton), new PropertyMetadata(false));
            // Only IsChecked has a change callback; IsDropDownOpen and DropDownContent are plain
            // stored values.
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleSplitButton), new PropertyMetadata(false, OnIsCheckedChanged));
            DropDownContentProperty = DependencyProperty.Register("DropDownContent", typeof(object), typeof(ToggleSplitButton), new PropertyMetadata(default));
            IsCheckedChangedEvent = EventManager.RegisterRoutedEvent("IsCheckedChanged", RoutingStrategy.Bubble, typeof(TypedEventHandler<ToggleSplitButton, ToggleSplitButtonIsCheckedChangedEventArgs>), typeof(ToggleSplitButton));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleSplitButton), new FrameworkPropertyMetadata(typeof(ToggleSplitButton)));
        }

        public static readonly DependencyProperty IsDropDownOpenProperty;

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public static readonly DependencyProperty IsCheckedProperty;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// This static callback forwards to the instance. It runs only when the effective value
        /// actually changes, so setting the same value twice raises one event.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToggleSplitButton targetObj) {
                targetObj.OnIsCheckedChanged(e);
            }
        }

        private void OnIsCheckedChanged(DependencyPropertyChangedEventArgs e)
        {
            RaiseIsCheckedChanged((bool)e.NewValue);
        }

        public static readonly DependencyProperty DropDownContentProperty;

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public static RoutedEvent IsCheckedChangedEvent;

        public event TypedEventHandler<ToggleSplitButton, ToggleSplitButtonIsCheckedChangedEventArgs> IsCheckedChanged
        {
            add
            {
                AddHandler(IsCheckedChangedEvent, value);
            }

            remove
            {
                RemoveHandler(IsCheckedChangedEvent, value);
            }
        }

        private void RaiseIsCheckedChanged(bool val)
        {
            // The button itself is stored as the event source when the args are built.
            var args = new ToggleSplitButtonIsCheckedChangedEventArgs(val, IsCheckedChangedEvent, this);
            RaiseEvent(args);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            popup = GetTemplateChild("PART_Popup") as Popup;
            // Each template application subscribes to the popup of that template.
            popup.Closed += Popup_Closed;
            popup.Opened += Popup_Opened;
            popup.MouseLeftButtonDown += Popup_MouseLeftButtonDown;
        }

        private void Popup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled so that it stops routing inside the popup and does not
            // reach this button's own mouse handling.
            e.Handled = true;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            // SetCurrentValue changes the value without replacing a binding or local value on
            // IsDropDownOpen, so a two-way binding keeps working after the popup opens or closes.
            SetCurrentValue(IsDropDownOpenProperty, true);
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The toggle happens after the base class raises Click, so Click handlers still see
            // the old IsChecked. SetCurrentValue keeps any binding on IsChecked in place, and the
            // flip fires IsCheckedChanged through the property callback.
            SetCurrentValue(IsCheckedProperty, !IsChecked);
        }
    }

    /// <summary>
    /// These routed event args fix their source at construction; T types only the constructor
    /// parameter.
    /// </summary>
    public class TypeRoutedEventArgs<T> : RoutedEventArgs
    {
        public TypeRoutedEventArgs(RoutedEvent routedEvent, T source) : base(routedEvent, source)
        {
        }
    }

    public class ToggleSplitButtonIsCheckedChangedEventArgs : TypeRoutedEventArgs<ToggleSplitButton>
    {
        public bool IsChecked { get; }

        public ToggleSplitButtonIsCheckedChangedEventArgs(bool isChecked, RoutedEvent routedEvent, ToggleSplitButton source) : base(routedEvent, source)
        {
            IsChecked = isChecked;
        }
    }
}
