using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// One row of the presets panel: the preset's name and, with thumbnails on, its look on the
	/// current image. Hovering previews the preset; a left click applies it.
	/// </summary>
	public class Preset : UserControl
	{
		#region Variables

		public Parameters Parameters;

		public static bool Thumbnails = true;
		/// <summary>
		/// True while a hover preview is shown; the values it replaced wait in _Saved.
		/// </summary>
		public static bool Previewing = false;

		private static Preset _Current = null;
		private static Parameters _Saved;
		private static Parameters _SavedCopy;
		private static System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();

		private System.Drawing.Image _Image;
		private int _ImageWidth;
		private int _ImageHeight;

		#endregion

		public Preset(Parameters parameters)
		{
			this.DoubleBuffered = true;
			this.BackColor = Color.FromArgb(255, 48, 48, 48);
			this.ForeColor = Color.Silver;
			this.Margin = new Padding(0);
			this.Size = new Size(150, Preset.Thumbnails ? 140 : 16);
			this.Parameters = parameters;
			// The preset of the starting parameters is the current one until another is applied.
			if (Preset._Current == null && parameters.Equals(WELLEVIK.Parameters.Current))
				Preset.Current = this;
		}

		static Preset()
		{
			_Timer.Tick += new EventHandler(_Timer_Tick);
			_Timer.Interval = 100;
		}

		/// <summary>
		/// The highlighted row: 48,72,48 when current, 70,105,70 when current and hovered.
		/// </summary>
		public static Preset Current
		{
			get { return Preset._Current; }
			set
			{
				Preset old = Preset._Current;
				Preset._Current = value;
				if (old != null && old != value)
					old.BackColor = old.BackColor == Color.FromArgb(255, 70, 105, 70) ? Color.FromArgb(255, 70, 70, 70) : Color.FromArgb(255, 48, 48, 48);
				if (value != null)
					value.BackColor = value.BackColor == Color.FromArgb(255, 70, 70, 70) || value.BackColor == Color.FromArgb(255, 70, 105, 70) ? Color.FromArgb(255, 70, 105, 70) : Color.FromArgb(255, 48, 72, 48);
			}
		}

		/// <summary>
		/// Ends a pending hover preview at once: the values it replaced come back.
		/// </summary>
		public static void TimerStop()
		{
			_Timer.Stop();
			if (Preset.Previewing)
			{
				Preset.Previewing = false;
				WELLEVIK.Parameters.SetValues(_Saved, _SavedCopy);
			}
		}

		private static void _Timer_Tick(object sender, EventArgs e)
		{
			Preset.TimerStop();
		}

		/// <summary>
		/// The row owns the image and disposes the previous one.
		/// </summary>
		public void UpdateImage(System.Drawing.Image image, bool resize)
		{
			if (this._Image != null) this._Image.Dispose();
			this._Image = image;
			if (resize)
				this.ImageResize();
			else
				this.Refresh();
		}

		public void Clear()
		{
			if (this._Image != null) this._Image.Dispose();
			this._Image = null;
		}

		/// <summary>
		/// With thumbnails the row is as high as the image at the row's width (square for portrait
		/// images) plus the name line; without, only the name line.
		/// </summary>
		public void ImageResize()
		{
			if (!Preset.Thumbnails)
				this.Height = 16;
			else if (this._Image == null || this.Parent == null || this.Parent.Parent == null)
				this.Height = 140;
			else
			{
				int w = this.Parent.Parent.Size.Width - 12 - 24;
				this.Height = (this._Image.Width > this._Image.Height ? this._Image.Height * w / this._Image.Width : w) + 24;
			}
		}

		#region OnMouse
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button == MouseButtons.Left)
			{
				_Timer.Stop();
				Preset.Previewing = false;
				WELLEVIK.Parameters.SetValues(this.Parameters);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			_Timer.Stop();
			this.BackColor = object.ReferenceEquals(Preset.Current, this) ? Color.FromArgb(255, 70, 105, 70) : Color.FromArgb(255, 70, 70, 70);
			// Previews the preset without a history entry (a copy is given); the first hover keeps
			// the values to return to.
			if (Static.HDR != null && Static.ControlsEnable && Mask.Current.Number == 0)
			{
				if (!Preset.Previewing)
				{
					_Saved = WELLEVIK.Parameters.Current.Clone();
					_SavedCopy = WELLEVIK.Parameters.CurrentCopy.Clone();
				}
				Preset.Previewing = true;
				WELLEVIK.Parameters.SetValues(this.Parameters, this.Parameters);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.BackColor = object.ReferenceEquals(Preset.Current, this) ? Color.FromArgb(255, 48, 72, 48) : Color.FromArgb(255, 48, 48, 48);
			_Timer.Start();
		}
		#endregion

		#region OnPaint
		protected override void OnResize(EventArgs e)
		{
			this._ImageWidth = this.ClientSize.Width - 12;
			this._ImageHeight = this.ClientSize.Height - 24;
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Preset.Thumbnails && this._ImageHeight > 0)
			{
				using (Brush brush = new SolidBrush(Color.FromArgb(255, 32, 32, 32)))
					e.Graphics.FillRectangle(brush, 5, 5, this._ImageWidth + 2, this._ImageHeight + 2);
				if (this._Image != null)
				{
					// Fits the image into the box, keeping its aspect.
					float scale = Math.Min((float)this._ImageWidth / this._Image.Width, (float)this._ImageHeight / this._Image.Height);
					int w = (int)(this._Image.Width * scale + 0.5f), h = (int)(this._Image.Height * scale + 0.5f);
					e.Graphics.InterpolationMode = InterpolationMode.High;
					e.Graphics.DrawImage(this._Image, new Rectangle(6 + (this._ImageWidth - w) / 2, 6 + (this._ImageHeight - h) / 2, w, h));
				}
			}
			using (Brush brush = new SolidBrush(this.ForeColor))
			using (StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				e.Graphics.DrawString(this.Parameters.ToString(), this.Font, brush, new RectangleF(0, this.ClientSize.Height - 15, this.ClientSize.Width, 15), sf);
			}
			base.OnPaint(e);
		}
		#endregion
	}
}
