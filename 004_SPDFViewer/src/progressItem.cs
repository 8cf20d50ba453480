/*
 * One dated row of designed and stressed counts, with sum fields, whose date can be converted to a
 * value for an OxyPlot date axis.
 */
using RalleTro;
using OxyPlot;
using OxyPlot.Axes;
using System;

namespace SPDFViewer
{
    public class progressItem
    {
        public string RefDateStr { get; set; } = "";
        /// <summary>
        /// This is parsed on every read, and DateTime.Parse throws on the empty default.
        /// </summary>
        public double RefDateDouble { get { return DateTimeAxis.ToDouble(DateTime.Parse(this.RefDateStr)); } }
        public int Designed { get; set; }
        public int Stressed { get; set; }
        public int Designed_Sum { get; set; }
        public int Stressed_Sum { get; set; }
       
    }
}
