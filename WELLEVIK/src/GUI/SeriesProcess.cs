using System.Collections.Generic;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Series dialog and its state. The series entry points are hidden in this build, so it never runs
	/// and holds no items: only the state MainForm reads is here.
	/// </summary>
	public class SeriesProcess : XtraForm
	{
		/// <summary>
		/// One image of a series and where it is saved.
		/// </summary>
		public class Item
		{
			public Master Master;
			public string Output1;
			public string Output2;
			public ImageType OutputFormat1;
			public ImageType OutputFormat2;
		}

		public static readonly List<Item> Masters = new List<Item>();

		public static bool IsRunning { get; private set; }
		public static bool Pause { get; set; }
		public static Parameters Parameters { get; set; }
		public static int Current { get; set; }
		public static int Count { get { return Masters.Count; } }
		public static int OutputQuality { get; private set; }
		public static bool ConvertProfile { get; private set; }

		/// <summary>
		/// Ends the series: drops its images and state.
		/// </summary>
		public static void Stop()
		{
			IsRunning = false;
			Pause = false;
			Parameters = null;
			Current = 0;
			Masters.Clear();
		}
	}
}
