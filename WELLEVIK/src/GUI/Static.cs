using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Global state of the user interface and the events that tell the panels about its changes.
	/// </summary>
	public static class Static
	{
		#region Delegates

		/// <summary>
		/// Handler of ParameterChangedEvent: the text of the history entry, or null for a new image.
		/// </summary>
		public delegate void ParameterEventHandler(string name);

		#endregion

		#region Events

		public static event EventHandler HDRChangedEvent;
		public static event EventHandler ControlsEnableChangedEvent;
		public static event EventHandler MaskStatusChangedEvent;
		public static event EventHandler CurrentColorChangedEvent;
		public static event EventHandler WBCheckEvent;
		public static event EventHandler FocusedParametersChangedEvent;
		public static event PaintEventHandler ThumbnailPaintEvent;
		public static event ParameterEventHandler ParameterChangedEvent;
		public static event Parameters.ParameterEventHandler SourceParametersChangedEvent;

		#endregion

		#region Variables

		private static HDR _HDR;
		private static bool _ControlsEnable = true;
		private static bool _MaskStatus;
		private static bool _WBCheck;
		private static ColorRGB? _CurrentColor;

		public static MainForm MainForm;
		public static ScrollableControl ImagePanel;
		public static Panels.History History;
		public static Panels.Histogram HistogramPanel;
		public static Bitmap HistogramBitmap;
		public static Control ThumbnailPanel;
		public static SplashForm SplashForm;
		public static Cursor ColorPicker;
		public static Cursor GenericToolCursor;
		public static Cursor FillToolCursor;
		public static Parameters CurrentParameters;
		public static ColorRGB? CurrentWhiteColor;
		public static bool MaskVisible;
		public static bool RefreshLock;
		public static bool Freeze;
		public static bool Enable = true;

		/// <summary>
		/// True while the white balance picker sets the lights white balance only; false sets both.
		/// </summary>
		public static bool Lights;

		#endregion

		#region Properties

		/// <summary>
		/// The image on screen. Every assignment raises HDRChangedEvent, the same image included, so
		/// that the view redraws.
		/// </summary>
		public static HDR HDR
		{
			get { return _HDR; }
			set
			{
				_HDR = value;
				if (HDRChangedEvent != null)
					HDRChangedEvent(null, EventArgs.Empty);
			}
		}

		public static bool ControlsEnable
		{
			get { return _ControlsEnable; }
			set
			{
				_ControlsEnable = value;
				if (ControlsEnableChangedEvent != null)
					ControlsEnableChangedEvent(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// True while a local mask is painted on the image.
		/// </summary>
		public static bool MaskStatus
		{
			get { return _MaskStatus; }
			set
			{
				_MaskStatus = value;
				if (MaskStatusChangedEvent != null)
					MaskStatusChangedEvent(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// True while the white balance picker is active.
		/// </summary>
		public static bool WBCheck
		{
			get { return _WBCheck; }
			set
			{
				_WBCheck = value;
				if (WBCheckEvent != null)
					WBCheckEvent(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Colour under the mouse, or null outside the image. The event is raised only when it changes.
		/// </summary>
		public static ColorRGB? CurrentColor
		{
			get { return _CurrentColor; }
			set
			{
				if (ColorRGB.Equals(_CurrentColor, value))
					return;
				_CurrentColor = value;
				if (CurrentColorChangedEvent != null)
					CurrentColorChangedEvent(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Cursor of the image panel.
		/// </summary>
		public static Cursor Cursor
		{
			set
			{
				if (ImagePanel != null)
					ImagePanel.Cursor = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Makes p the parameters the panels edit (Current or a local mask) and tells the listeners.
		/// </summary>
		public static void SetSourceParameters(Parameters p)
		{
			Parameters.Source = p;
			if (SourceParametersChangedEvent != null)
				SourceParametersChangedEvent(p);
		}

		/// <summary>
		/// Reports a finished edit with the text of its history entry; null starts a new history.
		/// </summary>
		public static void ParameterChanged(string text)
		{
			if (ParameterChangedEvent != null)
				ParameterChangedEvent(text);
		}

		public static void FocusedParametersChanged()
		{
			if (FocusedParametersChangedEvent != null)
				FocusedParametersChangedEvent(null, EventArgs.Empty);
		}

		/// <summary>
		/// Raised by the navigator panel when it paints.
		/// </summary>
		public static void ThumbnailPaint(object sender, PaintEventArgs e)
		{
			if (ThumbnailPaintEvent != null)
				ThumbnailPaintEvent(sender, e);
		}

		/// <summary>
		/// Turns the picked white colour (taken before white balance) neutral: each channel gets the
		/// factor that brings it to the colour's luminance. The white balance also sets the lights white
		/// balance; the lights picker (Lights) sets only that one. The picker then closes and the change
		/// goes into the history.
		/// </summary>
		public static void WhiteBalanceChanged()
		{
			if (CurrentWhiteColor == null)
				return;
			ColorRGB c = CurrentWhiteColor.Value;
			float y = c.GetY();
			if (c.R <= 0 || c.G <= 0 || c.B <= 0 || y <= 0)
				return;

			Parameters p = Parameters.Source ?? Parameters.Current;
			if (!Lights)
			{
				p.WhiteBalanceR = y / c.R;
				p.WhiteBalanceG = y / c.G;
				p.WhiteBalanceB = y / c.B;
			}
			p.LightsWhiteBalanceR = y / c.R;
			p.LightsWhiteBalanceG = y / c.G;
			p.LightsWhiteBalanceB = y / c.B;

			WBCheck = false;
			p.Changed();
			ParameterChanged(Lights ? Language.Current.LightsWhiteBalanceLabel : Language.Current.WhiteBalanceLabel);
		}

		/// <summary>
		/// Counts the colours of the buffer (size pixels) through the engine into 256 bins per channel
		/// and draws the three channels into HistogramBitmap, the size of the histogram panel.
		/// </summary>
		public static unsafe void UpdateHistogram(BufferHDR** buffer, Size size)
		{
			if (HistogramPanel == null || HistogramPanel.ClientSize.Width <= 0 || HistogramPanel.ClientSize.Height <= 0)
				return;

			ColorRGB[] histogram = new ColorRGB[256];
			fixed (ColorRGB* h = histogram)
				HDREngine.UpdateHistogram(buffer, size.Width, size.Height, h, Environment.ProcessorCount);

			// Clipped blacks and whites (bins 0 and 255) would flatten the rest, so they don't set the scale.
			float max = 0;
			for (int i = 1; i < 255; i++)
				max = Math.Max(max, Math.Max(histogram[i].R, Math.Max(histogram[i].G, histogram[i].B)));

			int w = HistogramPanel.ClientSize.Width;
			int h2 = HistogramPanel.ClientSize.Height;
			Bitmap bitmap = new Bitmap(w, h2);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(HistogramPanel.BackColor);
				if (max > 0)
				{
					for (int x = 0; x < w; x++)
					{
						ColorRGB v = histogram[x * 256 / w];
						int r = (int)(v.R / max * h2), gr = (int)(v.G / max * h2), b = (int)(v.B / max * h2);
						DrawColumn(g, x, h2, r, Color.FromArgb(160, 255, 0, 0));
						DrawColumn(g, x, h2, gr, Color.FromArgb(160, 0, 255, 0));
						DrawColumn(g, x, h2, b, Color.FromArgb(160, 0, 0, 255));
					}
				}
			}

			Bitmap old = HistogramBitmap;
			HistogramBitmap = bitmap;
			if (old != null)
				old.Dispose();
			HistogramPanel.Invalidate();
		}

		private static void DrawColumn(Graphics g, int x, int height, int value, Color color)
		{
			if (value <= 0)
				return;
			using (Pen pen = new Pen(color))
				g.DrawLine(pen, x, height - 1, x, height - Math.Min(value, height));
		}

		/// <summary>
		/// Called after LoadImage added profile to ICC.Profiles and its file to Settings.ColorProfiles:
		/// adds it to both only when it is still missing, so the lists stay parallel.
		/// </summary>
		public static void AddHdrProfile(ICCProfile profile)
		{
			if (!ICC.Profiles.Contains(profile))
			{
				ICC.Profiles.Add(profile);
				Settings.Default.ColorProfiles.Add(profile.FileName);
			}
		}

		/// <summary>
		/// Called after LoadImage removed a profile (index in the profile list, built-ins 0 to 2):
		/// trims the longer list to the shorter and moves the stored choice back to sRGB when it no
		/// longer names a profile.
		/// </summary>
		public static void RemoveHdrProfile(int index)
		{
			while (Settings.Default.ColorProfiles.Count > ICC.Profiles.Count)
				Settings.Default.ColorProfiles.RemoveAt(Settings.Default.ColorProfiles.Count - 1);
			while (ICC.Profiles.Count > Settings.Default.ColorProfiles.Count)
				ICC.Profiles.RemoveAt(ICC.Profiles.Count - 1);
			if (Settings.Default.LoadHDRProfile == index || Settings.Default.LoadHDRProfile >= 3 + ICC.Profiles.Count)
				Settings.Default.LoadHDRProfile = 0;
		}

		#endregion
	}
}
