using System;
using System.Web;
using System.Data;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.DataVisualization.Charting;

namespace eAIWeb.BO
{
	public class PieChart
	{

		/// <summary>
		/// The area and series are named "chart"+Title and the legend "leg"+Title, e.g. "Sales"
		/// gives "chartSales" and "legSales". Areas and series are cleared first, but titles and
		/// legends are not.
		/// </summary>
		public static void PieChartC(ref Chart Chart1, DataTable dt, System.Drawing.Color[] colorpoint, int Width, int Height, string Title)
		{
			//設計表單參數
			//width: 表單的寬度
			//height: 表單的高度
			Chart1.Width = Width;
			Chart1.Height = Height;
			Chart1.ChartAreas.Clear();
			Chart1.Series.Clear();

			Chart1.Titles.Add(new Title
			{
				Text = Title,
				Alignment = System.Drawing.ContentAlignment.MiddleCenter
			});

			//圖表區	
			Chart1.ChartAreas.Add(string.Format("chart{0}", Title));
			Chart1.ChartAreas[string.Format("chart{0}", Title)].Area3DStyle.Enable3D = true;//有對角線形成3D效果
			Chart1.ChartAreas[string.Format("chart{0}", Title)].Name = string.Format("chart{0}", Title);

			//圖表區資料
			Chart1.Series.Add(string.Format("chart{0}", Title));
			Chart1.Series[string.Format("chart{0}", Title)].Points.Clear();//清除圖表中存在的所有資料點
			Chart1.Series[string.Format("chart{0}", Title)].Label = string.Format("chart{0}", Title);//圖表系列資料存取標籤
			Chart1.Series[string.Format("chart{0}", Title)].ChartType = System.Web.UI.DataVisualization.Charting.SeriesChartType.Pie;//設定圖表為圓形
			Chart1.Series[string.Format("chart{0}", Title)].ChartArea = Chart1.ChartAreas[string.Format("chart{0}", Title)].Name;//系列資料的圖表區名稱


			Chart1.Series[string.Format("chart{0}", Title)]["PieLabelStyle"] = "Disabled";//關閉圖表圓餅標籤

			//圖表圓點屬性
			DataPoint point;

			int colorIndex = 0;
			// dt needs Name and Value columns, and Value must parse with double.Parse. colorpoint
			// needs at least one color per row, or the indexing fails.
			foreach (DataRow row in dt.Rows)
			{
				point = new DataPoint();
				point.Name = row["Name"].ToString().Trim();
				point.Label = row["Name"].ToString().Trim();
				point.YValues = new double[] { double.Parse(row["Value"].ToString().Trim()) };//數據來源
				point.Color = colorpoint[colorIndex];//圖表顏色
				Chart1.Series[string.Format("chart{0}", Title)].Points.Add(point);//將Datapoint對象添加到DateSeries 
				colorIndex += 1;
			}

			Chart1.Legends.Add(string.Format("leg{0}", Title));//添加一個具有默認名稱的新圖例
			Chart1.Legends[string.Format("leg{0}", Title)].DockedToChartArea = string.Format("chart{0}", Title);//獲取或設置將封閉的圖例應固定到圖表區域的名稱
			Chart1.Legends[string.Format("leg{0}", Title)].Docking = Docking.Bottom;//獲取或設置一個值，該值指示圖例是否被斷開，以及停靠位置
			Chart1.Legends[string.Format("leg{0}", Title)].Alignment = System.Drawing.StringAlignment.Center;
			Chart1.Legends[string.Format("leg{0}", Title)].IsDockedInsideChartArea = false;

		}
	}
}
