// Stand-in for the SciChart chart library: only what this project calls; nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace SciChart.Charting.Model.DataSeries
{
    /// <summary>
    /// Bars of a price series: one X value and one Y value per bar.
    /// </summary>
    public class OhlcDataSeries<TX, TY> : IDataSeries
    {
        private readonly List<TX> _xValues = new List<TX>();
        private readonly List<TY> _yValues = new List<TY>();

        public IList XValues
        {
            get { return _xValues; }
        }

        public IList YValues
        {
            get { return _yValues; }
        }
    }
}
