/*
 * Describes one chart: titles, y-axis range, unit, and a function mapping each data point to
 * another.
 */
using System;

namespace WelreNix.API
{
    public class ChartDef
    {
        public string Title { get; set; }
        public string YTitle { get; set; }
        public double YMinValue { get; set; }
        public double YMaxValue { get; set; }
        public string Unit { get; set; }
        public Func<NVCAPIDataPoint, NVCAPIDataPoint> DataCalculator { get; set; }
    }
}
