/*
 * Draws and edits the four tone curves of the Parameters object being edited, with the channel
 * list choosing which one. Mouse handlers change the chosen channel's point list in place and call
 * Changed at each step. _Operation gathers one press into a single report that MouseUp sends
 * through Static.ParameterChanged. Painting rebuilds the point paths and samples an Interpolator
 * column by column, so the drawn line follows the curve values. The source event swaps the object
 * being edited; the parameters event only repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// Tone curves of the parameters being edited: the master curve and the red, green and blue
	/// curves. A left click adds a point, a drag moves it, a right click deletes it; the end points
	/// can be moved but not deleted.
	/// </summary>
	public class Curves : DevExpress.XtraEditors.XtraUserControl
	{
		private System.ComponentModel.IContainer components;
		private ComboBox _Channel;
		private Button _Reset;
		private ContextMenuStrip _ResetMenu;
		private ToolStripMenuItem _ResetCurrentItem;
		private ToolStripMenuItem _ResetAllItem;
		private BufferedPanel _Chart;

		/// <summary>
		/// Starts as Parameters.Current and is replaced by the source event's object; every read
		/// and edit of points goes through it.
		/// </summary>
		private Parameters _Parameters = Parameters.Current;
		/// <summary>
		/// False by default, so the curve stays grey and ignores presses until ChartEnabled is set.
		/// </summary>
		private bool _ChartEnabled;
		/// <summary>
		/// The point being dragged, ringed when painted. _Move is true only between a left press
		/// and its release.
		/// </summary>
		private PointC _Selected;
		private bool _Move;
		/// <summary>
		/// The name of the edit made during the current press. Null means nothing has changed yet;
		/// MouseUp reports it and clears it.
		/// </summary>
		private string _Operation;

		public Curves()
		{
			this.components = new System.ComponentModel.Container();
			this._Channel = new ComboBox();
			this._Reset = new Button();
			this._ResetMenu = new ContextMenuStrip(this.components);
			this._ResetCurrentItem = new ToolStripMenuItem();
			this._ResetAllItem = new ToolStripMenuItem();
			this._Chart = new BufferedPanel(this.components);
			this.SuspendLayout();
			this._Channel.DropDownStyle = ComboBoxStyle.DropDownList;
			this._Channel.FlatStyle = FlatStyle.Flat;
			// Four blank placeholders let SelectedIndex be 0 before the language handler writes
			// the channel names.
			this._Channel.Items.AddRange(new object[] { "", "", "", "" });
			this._Channel.SelectedIndex = 0;
			this._Channel.SetBounds(0, 0, 170, 21);
			this._Channel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this._Channel.SelectedIndexChanged += delegate { this._Chart.Invalidate(); };
			this._Reset.Image = global::WELLEVIK.Properties.Resources.Reload_16;
			this._Reset.SetBounds(174, 0, 22, 21);
			this._Reset.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this._Reset.Click += delegate { this._ResetMenu.Show(this._Reset, new Point(0, this._Reset.Height)); };
			this._ResetMenu.Items.AddRange(new ToolStripItem[] { this._ResetCurrentItem, this._ResetAllItem });
			this._ResetCurrentItem.Click += delegate { this.Reset(false); };
			this._ResetAllItem.Click += delegate { this.Reset(true); };
			this._Chart.SetBounds(0, 24, 196, 171);
			this._Chart.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._Chart.BackColor = Color.Black;
			this._Chart.Paint += new PaintEventHandler(this._Chart_Paint);
			this._Chart.MouseDown += new MouseEventHandler(this._Chart_MouseDown);
			this._Chart.MouseMove += new MouseEventHandler(this._Chart_MouseMove);
			this._Chart.MouseUp += new MouseEventHandler(this._Chart_MouseUp);
			this.Controls.Add(this._Channel);
			this.Controls.Add(this._Reset);
			this.Controls.Add(this._Chart);
			this.AutoScaleMode = AutoScaleMode.None;
			this.Size = new Size(196, 195);
			this.ResumeLayout(false);

			Parameters.ParametersChangedEvent += delegate { this._Chart.Invalidate(); };
			Static.SourceParametersChangedEvent += new Parameters.ParameterEventHandler(this.Static_SourceParametersChangedEvent);
			Language.LanguageChangedEvent += new EventHandler(this.Language_LanguageChangedEvent);
			this.Language_LanguageChangedEvent(null, null);
		}

		/// <summary>
		/// With the chart disabled the curve is drawn grey and cannot be edited.
		/// </summary>
		public bool ChartEnabled
		{
			get { return this._ChartEnabled; }
			set
			{
				this._ChartEnabled = value;
				this._Chart.Invalidate();
			}
		}

		/// <summary>
		/// The points of the chosen channel: the parameters' own list, so edits reach them.
		/// </summary>
		private List<PointC> Points
		{
			get
			{
				switch (this._Channel.SelectedIndex)
				{
					case 1: return this._Parameters.CurvePointsR;
					case 2: return this._Parameters.CurvePointsG;
					case 3: return this._Parameters.CurvePointsB;
					default: return this._Parameters.CurvePoints;
				}
			}
		}

		/// <summary>
		/// The drawing area inside the one-pixel border.
		/// </summary>
		private Size Area
		{
			// For example, a 196x171 client gives a 194x169 area. Mouse input is shifted back by
			// one and drawing forward by one to match the border.
			get { return new Size(this._Chart.ClientSize.Width - 2, this._Chart.ClientSize.Height - 2); }
		}

		private void Static_SourceParametersChangedEvent(Parameters parameters)
		{
			this._Parameters = parameters;
			this._Chart.Invalidate();
		}

		private void Language_LanguageChangedEvent(object sender, EventArgs e)
		{
			// Saved and set back so that swapping the item texts leaves the chosen channel
			// unchanged.
			int channel = this._Channel.SelectedIndex;
			this._Channel.Items[0] = Language.Current.AllChannelsLabel;
			this._Channel.Items[1] = Language.Current.RedChannelLabel;
			this._Channel.Items[2] = Language.Current.GreenChannelLabel;
			this._Channel.Items[3] = Language.Current.BlueChannelLabel;
			this._Channel.SelectedIndex = channel;
			this._ResetCurrentItem.Text = Language.Current.ResetCurrentChannelLabel;
			this._ResetCurrentItem.ToolTipText = Language.Current.ResetCurrentChannelTip;
			this._ResetAllItem.Text = Language.Current.ResetAllChannelsLabel;
			this._ResetAllItem.ToolTipText = Language.Current.ResetAllChannelsTip;
		}

		/// <summary>
		/// Puts the chosen channel, or all four, back to the identity curve (0,0)-(1,1).
		/// </summary>
		private void Reset(bool all)
		{
			int channel = this._Channel.SelectedIndex;
			// New lists replace the old ones; the handlers pick them up because Points is read
			// fresh each time.
			if (all || channel == 0) this._Parameters.CurvePoints = new List<PointC> { new PointC(0, 0), new PointC(1, 1) };
			if (all || channel == 1) this._Parameters.CurvePointsR = new List<PointC> { new PointC(0, 0), new PointC(1, 1) };
			if (all || channel == 2) this._Parameters.CurvePointsG = new List<PointC> { new PointC(0, 0), new PointC(1, 1) };
			if (all || channel == 3) this._Parameters.CurvePointsB = new List<PointC> { new PointC(0, 0), new PointC(1, 1) };
			this._Parameters.Changed();
			this._Chart.Invalidate();
			Static.ParameterChanged(Language.Current.CurvesLabel + ": " + (all ? Language.Current.ResetAllChannelsLabel : Language.Current.ResetCurrentChannelLabel));
		}

		private void _Chart_MouseDown(object sender, MouseEventArgs e)
		{
			if (!this._ChartEnabled || !this.Enabled)
				return;
			List<PointC> points = this.Points;
			Size area = this.Area;
			// Paths are rebuilt for the current area first, so IsVisible tests the point shapes at
			// this size.
			PointC.UpdateGraphicsPath(points, area.Width, area.Height);
			PointC hit = points.Find(p => p.IsVisible(e.X - 1, e.Y - 1));
			if (e.Button == MouseButtons.Right)
			{
				// The first and the last point stay: they hold the ends of the curve.
				if (hit != null && hit != points[0] && hit != points[points.Count - 1])
				{
					points.Remove(hit);
					this._Selected = null;
					this._Operation = "delete point";
					this._Parameters.Changed();
				}
			}
			else if (e.Button == MouseButtons.Left)
			{
				if (hit == null)
				{
					// The column is clamped into the area. With a 194-pixel area, e.X of 0 gives 0
					// and e.X of 300 gives 193.
					int x = Math.Min(Math.Max(e.X - 1, 0), area.Width - 1);
					// One point per column: between two others only.
					if (points.Count == 0 || points.Exists(p => p.Vx == x) || x < points[0].Vx || x > points[points.Count - 1].Vx)
						return;
					// Sorting by X puts the new point between its neighbours, an order MouseMove
					// relies on.
					hit = new PointC(x, Math.Min(Math.Max(e.Y - 1, 0), area.Height - 1), area.Width, area.Height);
					points.Add(hit);
					points.Sort((p1, p2) => p1.X.CompareTo(p2.X));
					this._Operation = "add point";
					this._Parameters.Changed();
				}
				this._Selected = hit;
				this._Move = true;
			}
			this._Chart.Invalidate();
		}

		private void _Chart_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this._Move || this._Selected == null)
				return;
			List<PointC> points = this.Points;
			Size area = this.Area;
			int i = points.IndexOf(this._Selected);
			// A point stays between its neighbours, so the order of the list holds.
			int left = i > 0 ? points[i - 1].Vx + 1 : 0;
			int right = i < points.Count - 1 ? points[i + 1].Vx - 1 : area.Width - 1;
			this._Selected.MoveTo(Math.Min(Math.Max(e.X - 1, left), right), Math.Min(Math.Max(e.Y - 1, 0), area.Height - 1), area.Width, area.Height);
			// A press that added a point keeps "add point" while it is dragged; only a plain drag
			// is called a move.
			if (this._Operation == null)
				this._Operation = "move point";
			// Changed runs on every move so the result updates live, but the report waits for
			// MouseUp.
			this._Parameters.Changed();
			this._Chart.Invalidate();
		}

		private void _Chart_MouseUp(object sender, MouseEventArgs e)
		{
			this._Move = false;
			// One report per press; a press that changed nothing sends none.
			if (this._Operation != null)
				Static.ParameterChanged(Language.Current.CurvesLabel + ": " + this._Operation);
			this._Operation = null;
		}

		private void _Chart_Paint(object sender, PaintEventArgs e)
		{
			Size area = this.Area;
			// A collapsed chart has no room for the grid, and DrawLines needs at least two points.
			if (area.Width < 2 || area.Height < 2)
				return;
			Graphics g = e.Graphics;
			using (Pen pen = new Pen(Color.FromArgb(255, 48, 48, 48)))
			{
				for (int i = 1; i < 4; i++)
				{
					// Quarter grid lines, one pixel in for the border. With a 194-pixel width they
					// fall at x = 49, 98 and 146.
					g.DrawLine(pen, 1 + area.Width * i / 4, 1, 1 + area.Width * i / 4, area.Height);
					g.DrawLine(pen, 1, 1 + area.Height * i / 4, area.Width, 1 + area.Height * i / 4);
				}
				// The diagonal marks the identity curve, from bottom left to top right.
				g.DrawLine(pen, 1, area.Height, area.Width, 1);
			}
			using (Pen pen = new Pen(Color.FromArgb(255, 92, 92, 92)))
				g.DrawRectangle(pen, 0, 0, area.Width + 1, area.Height + 1);

			List<PointC> points = this.Points;
			PointC.UpdateGraphicsPath(points, area.Width, area.Height);
			Color[] colors = { Color.White, Color.Red, Color.Lime, Color.DodgerBlue };
			// Math.Max keeps index -1 out of the colour table. A disabled chart or control draws
			// in grey.
			Color color = this._ChartEnabled && this.Enabled ? colors[Math.Max(0, this._Channel.SelectedIndex)] : Color.Gray;
			// The curve as the curve table holds it, on the chart's pixel grid.
			Interpolator interpolator = new Interpolator(points, new Rectangle(0, 0, area.Width - 1, area.Height - 1), false);
			Point[] curve = new Point[area.Width];
			for (int x = 0; x < curve.Length; x++)
				curve[x] = new Point(1 + x, area.Height - (int)interpolator.Interpolate(x).Y);
			g.SmoothingMode = SmoothingMode.HighQuality;
			using (Pen pen = new Pen(color))
			using (Brush brush = new SolidBrush(color))
			{
				g.DrawLines(pen, curve);
				foreach (PointC p in points)
				{
					// Both circles are offset to centre on (Vx + 1, Vy + 1), the point's place
					// after the border shift.
					g.FillEllipse(brush, p.Vx - 1, p.Vy - 1, 5, 5);
					if (p == this._Selected)
						g.DrawEllipse(pen, p.Vx - 3, p.Vy - 3, 9, 9);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
