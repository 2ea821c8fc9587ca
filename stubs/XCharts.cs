// Stand-in for the XCharts package: charts keep their series and axis data; RefreshChart draws
// nothing. A new chart holds one default serie at series.list[0].
using System.Collections.Generic;
using UnityEngine;

namespace XCharts
{
    public enum SerieType
    {
        Line,
        Pie
    }

    public enum LineType
    {
        Normal,
        Smooth
    }

    public enum SerieSymbolType
    {
        EmptyCircle,
        None
    }

    public class AreaStyle
    {
        public bool show;
    }

    public class SerieSymbol
    {
        public SerieSymbolType type;
    }

    public class SerieLabel
    {
        public bool show;
    }

    /// <summary>One point: its values (index or x, then y) and an optional name.</summary>
    public class SerieData
    {
        public string name;
        public List<float> data = new List<float>();
    }

    public class Serie
    {
        public string name;
        public SerieType type;
        public bool show = true;
        public string stack;
        public LineType lineType;
        public AreaStyle areaStyle = new AreaStyle();
        public SerieSymbol symbol = new SerieSymbol();
        public SerieLabel label = new SerieLabel();
        public List<SerieData> data = new List<SerieData>();

        public int dataCount => data.Count;

        public SerieData AddXYData(float x, float y, string dataName = null)
        {
            SerieData point = new SerieData { name = dataName };
            point.data.Add(x);
            point.data.Add(y);
            data.Add(point);
            return point;
        }
    }

    public class Series
    {
        public List<Serie> list = new List<Serie>();

        public bool IsActive(int index) => index >= 0 && index < list.Count && list[index].show;

        public void SetActive(int index, bool active)
        {
            if (index >= 0 && index < list.Count)
            {
                list[index].show = active;
            }
        }
    }

    public class Axis
    {
        public enum AxisMinMaxType
        {
            Default,
            MinMax,
            Custom
        }

        public AxisMinMaxType minMaxType;
        public List<string> data = new List<string>();
    }

    public class XAxis : Axis
    {
    }

    public class YAxis : Axis
    {
    }

    public class BaseChart : MonoBehaviour
    {
        public Series series = new Series();
        public XAxis xAxis0 = new XAxis();
        public YAxis yAxis0 = new YAxis();

        public BaseChart()
        {
            series.list.Add(new Serie { name = "serie0" });
        }

        public Serie AddSerie(SerieType type, string serieName)
        {
            Serie serie = new Serie { type = type, name = serieName };
            series.list.Add(serie);
            return serie;
        }

        /// <summary>Drops every serie from the chart (the Serie objects keep their data) and the x-axis labels.</summary>
        public void RemoveData()
        {
            series.list = new List<Serie>();
            xAxis0.data.Clear();
        }

        /// <summary>Appends the point [index, y].</summary>
        public SerieData AddData(int serieIndex, float data)
        {
            return serieIndex < series.list.Count ? series.list[serieIndex].AddXYData(series.list[serieIndex].dataCount, data) : null;
        }

        public SerieData AddData(int serieIndex, float data, string dataName)
        {
            return serieIndex < series.list.Count ? series.list[serieIndex].AddXYData(series.list[serieIndex].dataCount, data, dataName) : null;
        }

        /// <summary>Sets the value (the last dimension) of one point.</summary>
        public bool UpdateData(int serieIndex, int dataIndex, float value)
        {
            if (serieIndex >= series.list.Count || dataIndex >= series.list[serieIndex].dataCount)
            {
                return false;
            }
            List<float> point = series.list[serieIndex].data[dataIndex].data;
            point[point.Count - 1] = value;
            return true;
        }

        public void AddXAxisData(string category)
        {
            xAxis0.data.Add(category);
        }

        public void RefreshChart()
        {
        }
    }

    public class LineChart : BaseChart
    {
    }

    public class PieChart : BaseChart
    {
    }
}
