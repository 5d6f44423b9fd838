// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Windows;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Charting.ChartModifiers
{
    /// <summary>
    /// Base of the objects that react to input on a chart surface.
    /// </summary>
    public class ChartModifierBase : FrameworkElement, IChartModifierBase
    {
        private ISciChartSurface _parentSurface;

        /// <summary>
        /// The surface this modifier works on. Setting it detaches from the previous surface
        /// (OnDetached runs while that surface is still set) and attaches to the new one.
        /// </summary>
        public ISciChartSurface ParentSurface
        {
            get { return _parentSurface; }
            set
            {
                if (_parentSurface == value)
                {
                    return;
                }
                if (_parentSurface != null)
                {
                    OnDetached();
                }
                _parentSurface = value;
                if (_parentSurface != null)
                {
                    OnAttached();
                }
            }
        }

        /// <summary>
        /// The X axis of the parent surface, or null without one.
        /// </summary>
        public IAxis XAxis
        {
            get { return _parentSurface?.XAxis; }
        }

        public virtual void OnAttached()
        {
        }

        public virtual void OnDetached()
        {
        }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }
    }
}
