/*
 * Draws a hue gradient behind the parameter chart and saves the chart's edited points into the
 * current parameters. The Lights flag picks both the table the chart reads and the point set it
 * writes. The gradient is cached in _Bitmap and built on demand in the Bitmap getter. Size and
 * enabled changes drop the cache, so the next read redraws it at the new size and shading.
 */
namespace WELLEVIK.GUI
{
	/// <summary>
	/// Сводное описание для HueControl.
	/// </summary>
	public class HueControl : ParameterChartControl
	{
		/// <summary> 
		/// Требуется переменная конструктора.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Drawing.Bitmap _Bitmap = null;

		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Код, автоматически созданный конструктором компонентов

		/// <summary> 
		/// Конструктор. Обязательно для работы дизайнера.
		/// </summary>
		public HueControl()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Требуемый метод для поддержки конструктора; не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// _Label
			// 
			this._Label.Appearance.BackColor = System.Drawing.Color.Transparent;
			this._Label.Appearance.Font = new System.Drawing.Font("Tahoma", 7.5F);
			this._Label.Appearance.Options.UseBackColor = true;
			this._Label.Appearance.Options.UseFont = true;
			// 
			// HueControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "HueControl";
			this.ResumeLayout(false);

		}
		#endregion

		#region ParameterChartControl Members

		[System.ComponentModel.Browsable(false)]
		public override float[] Tables
		{
			get
			{
				// Lights picks which of the two shared hue tables the base chart reads.
				return Lights ? Parameters.SLightsHueTable : Parameters.SHueTable;
			}
		}

		[System.ComponentModel.Browsable(false)]
		protected override System.Drawing.Color PointColor
		{
			get
			{
				return System.Drawing.Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF);
			}
		}

		[System.ComponentModel.Browsable(false)]
		protected override System.Drawing.Color FocusedColor
		{
			get
			{
				return System.Drawing.Color.White;
			}
		}

		[System.ComponentModel.Browsable(false)]
		protected override System.Drawing.Bitmap Bitmap
		{
			get
			{
				// The cache is reused only while its size still matches BitmapRegion.
				if(_Bitmap != null && _Bitmap.Size == BitmapRegion.Size)
				{
					return _Bitmap;
				}

				this._Bitmap = new System.Drawing.Bitmap(
					BitmapRegion.Width, BitmapRegion.Height,
					System.Drawing.Imaging.PixelFormat.Format24bppRgb
				);
			
				System.Drawing.GraphicsUnit lUnit = System.Drawing.GraphicsUnit.Pixel;

				System.Drawing.Imaging.BitmapData lData = _Bitmap.LockBits(
					System.Drawing.Rectangle.Round(_Bitmap.GetBounds(ref lUnit)),
					System.Drawing.Imaging.ImageLockMode.WriteOnly,
					System.Drawing.Imaging.PixelFormat.Format24bppRgb
				);

				int lWidth = lData.Width;
				int lHeight = lData.Height;
				// Rows can be padded past Width * 3 bytes, so each row start is computed from
				// Stride.
				int lStride = lData.Stride;

				unsafe
				{
					byte* lScan0 = (byte*) lData.Scan0.ToPointer();

					bool lEnabled = Enabled & ChartEnabled;

					for(int lRow = 0; lRow < lHeight; ++lRow)
					{
						byte* lBytes = lScan0 + lRow * lStride;

						for(int lColumn = 0; lColumn < lWidth; ++lColumn)
						{
							// Hue starts at 411 on the left, rises 360 across the width and drops
							// by up to about 100 toward the bottom. For example, width 360, height
							// 100, column 180 and row 50 give 411 + 180 - 25 * 201 / 100 = 541.
							ColorRGBA lColor = ColorRGBA.FromHsv(
								411 + lColumn * 360 / lWidth - (lRow / 2) * 201 / lHeight, 100, 100
							);

							if(lEnabled == false)
							{
								// When disabled, each channel is squeezed into 60..123, which
								// gives a washed-out grey look.
								lColor.R = (byte)(lColor.R / 4 + 60);
								lColor.G = (byte)(lColor.G / 4 + 60);
								lColor.B = (byte)(lColor.B / 4 + 60);
							}
							else
							{
								// When enabled, each channel is scaled to three quarters, so the
								// maximum is 191.
								lColor.R = (byte)(lColor.R * 3 / 4);
								lColor.G = (byte)(lColor.G * 3 / 4);
								lColor.B = (byte)(lColor.B * 3 / 4);
							}

							// Format24bppRgb stores each pixel in blue, green, red byte order.
							lBytes[0] = lColor.B;
							lBytes[1] = lColor.G;
							lBytes[2] = lColor.R;

							lBytes += 3;
						}
					}
				}

				_Bitmap.UnlockBits(lData);

				return _Bitmap;
			}
		}

		protected override void OnPointsChanged(System.EventArgs e)
		{
			if(Lights == true)
			{
				// The points are stored in the matching parameter set before the base handler
				// runs.
				Parameters.Current.LightsHuePoints = Points;
			}
			else
			{
				Parameters.Current.HuePoints = Points;
			}

			base.OnPointsChanged(e);
		}

		#endregion

		#region Changed

		protected override void OnSizeChanged(System.EventArgs e)
		{
			if(_Bitmap != null)
			{
				_Bitmap.Dispose();
			}
			
			_Bitmap = null;

			base.OnSizeChanged(e);
		}

		protected override void OnEnabledChanged(System.EventArgs e)
		{
			// The enabled state changes the shading but not the size, so the getter's size check
			// alone would keep the stale image.
			if(_Bitmap != null)
			{
				_Bitmap.Dispose();
			}
			
			_Bitmap = null;

			base.OnEnabledChanged (e);
		}

		#endregion
	}
}
