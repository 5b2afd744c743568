using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Start-up window with the program name and version. It closes itself once the main window
	/// allows it (CanClose) and it has been up for a second, or at once on ForceClose.
	/// </summary>
	public class SplashForm : Form
	{
		private readonly DateTime _Start = DateTime.Now;
		private readonly Timer _Timer = new Timer();

		/// <summary>
		/// Set when the main window is ready.
		/// </summary>
		public bool CanClose;

		/// <summary>
		/// Set to close without waiting (files given on the command line).
		/// </summary>
		public bool ForceClose;

		public SplashForm()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackColor = Color.FromArgb(32, 32, 32);
			ForeColor = Color.White;
			ClientSize = new Size(400, 200);
			Text = Program.Name;

			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Font = new Font(FontFamily.GenericSansSerif, 20f);
			label.Text = Program.Name + Environment.NewLine + GetType().Assembly.GetName().Version.ToString(3);
			Controls.Add(label);

			_Timer.Interval = 50;
			_Timer.Tick += new EventHandler(_Timer_Tick);
			_Timer.Start();
		}

		private void _Timer_Tick(object sender, EventArgs e)
		{
			if (ForceClose || (CanClose && (DateTime.Now - _Start).TotalSeconds >= 1))
			{
				_Timer.Stop();
				Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_Timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
