/*
 * Shows a five-step signal indicator: setting SignalCount restyles the borders Signal1 to Signal5
 * so that the first N use the green style and the rest use the white style. The two styles are
 * static fields looked up from resources in each constructor, so all instances share the pair
 * found by the most recently created control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Vellavel.IxsaLia.Core;

namespace Vellavel.IxsaLia.Presentation.Controls.UserControls;

/// <summary>
///     SignalStatusControl.xaml 的交互逻辑
/// </summary>
public partial class SignalStatusControl : UserControl
{
    /// <summary>
    /// Default of 2. WPF does not call the change callback for a default value, so the borders keep
    /// their XAML styles until SignalCount actually changes.
    /// </summary>
    private static readonly int DefaultSignalCount = 2;

    private static readonly DependencyProperty SignalCountProperty =
        DependencyProperty.Register("SignalCount", typeof(int), typeof(SignalStatusControl),
            new PropertyMetadata(DefaultSignalCount, OnSignalCountChanged));

    /// <summary>
    /// Shared by all instances; each is left null if TryFindResource finds no resource under its
    /// key.
    /// </summary>
    private static Style greenStyle;
    private static Style whiteStyle;

    private static void OnSignalCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not SignalStatusControl control)
        {
            return;
        }

        try
        {
            // Each case lights a prefix: SignalCount 3 turns Signal1 to Signal3 green and Signal4
            // and Signal5 white. Values outside 0 to 5 match no case and leave the styles as they
            // were.
            switch (control.SignalCount)
            {
                case 0:
                    control.Signal1.Style = whiteStyle;
                    control.Signal2.Style = whiteStyle;
                    control.Signal3.Style = whiteStyle;
                    control.Signal4.Style = whiteStyle;
                    control.Signal5.Style = whiteStyle;
                    break;
                case 1:
                    control.Signal1.Style = greenStyle;
                    control.Signal2.Style = whiteStyle;
                    control.Signal3.Style = whiteStyle;
                    control.Signal4.Style = whiteStyle;
                    control.Signal5.Style = whiteStyle;
                    break;
                case 2:
                    control.Signal1.Style = greenStyle;
                    control.Signal2.Style = greenStyle;
                    control.Signal3.Style = whiteStyle;
                    control.Signal4.Style = whiteStyle;
                    control.Signal5.Style = whiteStyle;
                    break;
                case 3:
                    control.Signal1.Style = greenStyle;
                    control.Signal2.Style = greenStyle;
                    control.Signal3.Style = greenStyle;
                    control.Signal4.Style = whiteStyle;
                    control.Signal5.Style = whiteStyle;
                    break;
                case 4:
                    control.Signal1.Style = greenStyle;
                    control.Signal2.Style = greenStyle;
                    control.Signal3.Style = greenStyle;
                    control.Signal4.Style = greenStyle;
                    control.Signal5.Style = whiteStyle;
                    break;
                case 5:
                    control.Signal1.Style = greenStyle;
                    control.Signal2.Style = greenStyle;
                    control.Signal3.Style = greenStyle;
                    control.Signal4.Style = greenStyle;
                    control.Signal5.Style = greenStyle;
                    break;
            }
        }
        catch (Exception ex)
        {
            // A failure while applying styles is logged instead of propagating out of the
            // property-change callback.
            Logger.WriteLineError(ex.ToString());
        }
    }

    public int SignalCount
    {
        get => (int)GetValue(SignalCountProperty);
        set => SetValue(SignalCountProperty, value);
    }

    public SignalStatusControl()
    {
        InitializeComponent();
        // Runs after InitializeComponent so that resources declared in this control's XAML can be
        // reached; it overwrites the shared styles for every instance.
        greenStyle = (Style)TryFindResource("BorderStyle");
        whiteStyle = (Style)TryFindResource("WhiteBorderStyle");
    }
}
