/*
 * Draws a hue-by-brightness gradient behind a brightness chart and stores edited points in the
 * current parameters. The Bitmap getter renders the gradient into _Bitmap and reuses it. Size and
 * enabled changes dispose and clear the cache, so the next read redraws it. Lights picks both the
 * table that Tables returns and which point set OnPointsChanged writes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using WELLEVIK.Properties;

namespace WELLEVIK.GUI
{
	public class BrightnessControl : ParameterChartControl
	{
		private IContainer components;

		private Bitmap _Bitmap;

		[Browsable(false)]
		public override float[] Tables
		{
			get
			{
				float[] result;
				if (!Lights)
				{
					result = Parameters.SBrightnessTable;
				}
				else
				{
					result = Parameters.SLightsBrightnessTable;
				}
				return result;
			}
		}

		[Browsable(false)]
		protected override Color PointColor
		{
			get
			{
				return Color.FromArgb(128, 255, 255, 255);
			}
		}

		[Browsable(false)]
		protected override Color FocusedColor
		{
			get
			{
				return Color.White;
			}
		}

		[Browsable(false)]
		protected unsafe override Bitmap Bitmap
		{
			get
			{
				// The cache is reused only while its size matches BitmapRegion. A null or resized
				// cache falls through to a full redraw.
				if (_Bitmap != null && _Bitmap.Size == BitmapRegion.Size)
				{
					return _Bitmap;
				}
				Rectangle region = BitmapRegion;
				_Bitmap = new Bitmap(region.Width, region.Height, PixelFormat.Format24bppRgb);
				GraphicsUnit unit = GraphicsUnit.Pixel;
				BitmapData data = _Bitmap.LockBits(Rectangle.Round(_Bitmap.GetBounds(ref unit)), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
				int width = data.Width;
				int height = data.Height;
				int stride = data.Stride;
				byte* scan0 = (byte*)data.Scan0.ToPointer();
				bool active = Enabled & ChartEnabled;
				for (int row = 0; row < height; row++)
				{
					// Each row starts at row * stride because stride, not width * 3, is the row
					// length in locked bitmap memory.
					byte* pixel = scan0 + row * stride;
					for (int column = 0; column < width; column++)
					{
						// Hue runs left to right and value rises toward the top: with height 100,
						// row 0 gives value 100 and row 99 gives 1.
						ColorRGBA color = ColorRGBA.FromHsv(column * 360 / width, 100, (height - row) * 100 / height);
						if (active)
						{
							// Active pixels are dimmed to three quarters, so 255 becomes 191.
							color.R = (byte)(color.R * 3 / 4);
							color.G = (byte)(color.G * 3 / 4);
							color.B = (byte)(color.B * 3 / 4);
						}
						else
						{
							// Inactive pixels map 0..255 into 60..123, a flat greyed look.
							color.R = (byte)(color.R / 4 + 60);
							color.G = (byte)(color.G / 4 + 60);
							color.B = (byte)(color.B / 4 + 60);
						}
						// Format24bppRgb stores each pixel as blue, green, red.
						pixel[0] = color.B;
						pixel[1] = color.G;
						pixel[2] = color.R;
						pixel += 3;
					}
				}
				_Bitmap.UnlockBits(data);
				return _Bitmap;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			_Label.Appearance.BackColor = Color.Transparent;
			_Label.Appearance.Font = new Font("Tahoma", 7.5f);
			_Label.Appearance.Options.UseBackColor = true;
			_Label.Appearance.Options.UseFont = true;
			AutoScaleMode = AutoScaleMode.None;
			Name = "BrightnessControl";
			ResumeLayout(false);
		}

		public BrightnessControl()
		{
			InitializeComponent();
		}

		protected override void OnPointsChanged(EventArgs e)
		{
			if (Lights)
			{
				Parameters.Current.LightsBrightnessPoints = Points;
			}
			else
			{
				Parameters.Current.BrightnessPoints = Points;
			}
			base.OnPointsChanged(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (_Bitmap != null)
			{
				_Bitmap.Dispose();
			}
			_Bitmap = null;
			base.OnSizeChanged(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			if (_Bitmap != null)
			{
				_Bitmap.Dispose();
			}
			_Bitmap = null;
			base.OnEnabledChanged(e);
		}
	}
}
