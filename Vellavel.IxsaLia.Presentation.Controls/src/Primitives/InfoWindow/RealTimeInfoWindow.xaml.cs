/*
 * A chart info window user control that fulfils the IChartInfoWindow contract; every member
 * besides the constructor has an empty body, so calls to it leave the control unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Vellavel.IxsaLia.Infrastructure.Interfaces;
using SciChart.Charting.ChartModifiers;

namespace Vellavel.IxsaLia.Presentation.Controls.Primitives.InfoWindow
{
    /// <summary>
    /// RealTimeInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RealTimeInfoWindow : UserControl, IChartInfoWindow
    {
        public RealTimeInfoWindow()
        {
            InitializeComponent();
        }

        public void Display(bool show)
        {

        }

        public void SetCloseAction(Action closeAction)
        {

        }

        public void Reset()
        {

        }

        /// <summary>
        /// The two Update overloads let a chart modifier report either a position index or a
        /// comparable axis value.
        /// </summary>
        public void Update(IChartModifierBase modifier, int index)
        {

        }

        public void Update(IChartModifierBase modifier, IComparable value)
        {

        }
    }
}
