/*
 * Holds a fixed titled series of six OxyPlot DataPoints, built in the constructor; both setters
 * are private, so outside code only reads them.
 */
using System.Collections.Generic;
using OxyPlot;

namespace SPDFViewer
{
    public class TestData
    {
        public string Title { get; private set; }
        public IList<DataPoint> Points { get; private set; }
        public TestData()
        {
            Title = "Example 2";

            Points = new List<DataPoint>
            {
                new DataPoint(0.0, 4.0),
                new DataPoint(10.0, 13.0),
                new DataPoint(20.0, 15.0),
                new DataPoint(30.0, 16.0),
                new DataPoint(40.0, 12.0),
                new DataPoint(50.0, 12.0)
            };
        }
    }
}
