// Stand-in for System.Web.UI.DataVisualization.Charting (the ASP.NET Chart control), which neither
// Mono nor any package registry here has. Only the members that eAIWeb.BO.PieChart calls; they hold
// what it sets (no rendering).
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI.WebControls;

namespace System.Web.UI.DataVisualization.Charting
{
    public enum SeriesChartType { Pie }

    public enum Docking { Top, Right, Bottom, Left }

    public class NamedCollection<T> : List<T> where T : NamedElement, new()
    {
        /// <summary>
        /// This Add accepts a name that is already in use, unlike the library, which throws.
        /// </summary>
        public T Add(string name)
        {
            T item = new T();
            item.Name = name;
            Add(item);
            return item;
        }

        /// <summary>
        /// A name that is not present gives null here, whereas the library throws an
        /// ArgumentException.
        /// </summary>
        public T this[string name]
        {
            get { return Find(x => x.Name == name); }
        }
    }

    public class NamedElement
    {
        public string Name { get; set; }
    }

    public class Area3DStyle
    {
        public bool Enable3D { get; set; }
    }

    public class ChartArea : NamedElement
    {
        public readonly Area3DStyle Area3DStyle = new Area3DStyle();
    }

    public class DataPoint
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public double[] YValues { get; set; }
        public Color Color { get; set; }
    }

    public class Series : NamedElement
    {
        public readonly List<DataPoint> Points = new List<DataPoint>();
        private readonly Dictionary<string, string> customProperties = new Dictionary<string, string>();

        public string Label { get; set; }
        public SeriesChartType ChartType { get; set; }
        public string ChartArea { get; set; }

        public string this[string name]
        {
            get { return customProperties[name]; }
            set { customProperties[name] = value; }
        }
    }

    public class Title
    {
        public string Text { get; set; }
        public ContentAlignment Alignment { get; set; }
    }

    public class Legend : NamedElement
    {
        public string DockedToChartArea { get; set; }
        public Docking Docking { get; set; }
        public StringAlignment Alignment { get; set; }
        public bool IsDockedInsideChartArea { get; set; }
    }

    /// <summary>
    /// Only holds what is set and renders no chart image, unlike the library control.
    /// </summary>
    public class Chart : WebControl
    {
        public readonly NamedCollection<ChartArea> ChartAreas = new NamedCollection<ChartArea>();
        public readonly NamedCollection<Series> Series = new NamedCollection<Series>();
        public readonly NamedCollection<Legend> Legends = new NamedCollection<Legend>();
        public readonly List<Title> Titles = new List<Title>();
    }
}
