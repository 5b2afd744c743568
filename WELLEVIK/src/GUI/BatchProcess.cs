using System;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Batch dialog and its state. The batch entry points are hidden in this build, so it never runs:
	/// only the state MainForm reads is here.
	/// </summary>
	public class BatchProcess : XtraForm
	{
		public static event EventHandler ValueChangedEvent;
		public static event EventHandler StatusChangedEvent;

		public static bool IsRunning { get; private set; }
		public static bool Terminate { get; set; }
		public static bool Shutdown { get; private set; }
		public static int Processed { get; private set; }
		public static int ErrorCount { get; private set; }
		public static int Current { get; private set; }
		public static int Count { get; private set; }
	}
}
