/*
 * Shows one mask's Parameters as a panel: a thumbnail of the mask image, a caption from
 * Parameters.ToStringM and a checkbox bound to Parameters.Enable. Static state holds the current
 * mask, created in the static constructor as the base image, and whether the pointer is over a
 * mask. Hovering a mask sends its parameters to Static.SetSourceParameters for a preview. Leaving
 * starts a shared 100 ms timer that sends the current mask's parameters back. Selection and hover
 * are encoded only in BackColor, which the Current setter, the mouse handlers and painting all
 * compare against the same exact colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace WELLEVIK.GUI.Panels
{
	public class Mask : UserControl
	{
		#region Vars

		private DevExpress.XtraEditors.CheckEdit _Check;

		public enum Tools { Brush, Fill }
		public static Tools CurrentTool = Tools.Brush;
		public static bool IntelligentTool = true;

		private static bool _MaskFocused = false;
		private static bool _SelectionArea = false;
		/// <summary>
		/// Shared by every mask. It is started on mouse leave and stopped on mouse enter or after
		/// its first tick that finds Previewing set.
		/// </summary>
		private static System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Set on mouse enter. The timer tick only restores the current mask's parameters while
		/// this is true.
		/// </summary>
		public static bool Previewing = false;

		#endregion

		#region Variables

		public Parameters Parameters;

		/// <summary>
		/// Size of the area the thumbnail is fitted into. It is recomputed from ClientSize on
		/// resize, leaving margins for the frame and the 15 px caption strip.
		/// </summary>
		private int _ImageWidth;
		private int _ImageHeight;
		private System.Drawing.Image _Image;

		public static bool Thumbnails = true;
		public static readonly Mask BaseImage = null;
		/// <summary>
		/// Raised by MaskChanged with a null sender and null args. Add and remove are synchronized.
		/// </summary>
		private static EventHandler _MaskChangedEvent; public static event EventHandler MaskChangedEvent { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]add { _MaskChangedEvent += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]remove { _MaskChangedEvent -= value; } }
		private static Mask _Current = null;
		private int oldMaskNumber;
		public static bool Selected = false;
		#endregion

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			// Unhooks the static language event so that it no longer references this control once
			// it is disposed.
			Language.LanguageChangedEvent -= new EventHandler(this.Language_LanguageChangedEvent);
			base.Dispose(disposing);
		}
		private System.ComponentModel.IContainer components;
		private void InitializeComponent()
		{
			DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
			this._Check = new DevExpress.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this._Check.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// _Check
			// 
			this._Check.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._Check.EditValue = true;
			this._Check.Location = new System.Drawing.Point(133, 123);
			this._Check.Name = "_Check";
			this._Check.Properties.Caption = "";
			this._Check.Size = new System.Drawing.Size(17, 18);
			toolTipTitleItem1.Text = "Enable";
			superToolTip1.Items.Add(toolTipTitleItem1);
			superToolTip1.OwnerAllowHtmlText = false;
			this._Check.SuperTip = superToolTip1;
			this._Check.TabIndex = 0;
			this._Check.CheckedChanged += new System.EventHandler(this._Check_CheckedChanged);
			this._Check.MouseEnter += new System.EventHandler(this._Check_MouseEnter);
			this._Check.MouseLeave += new System.EventHandler(this._Check_MouseLeave);
			// 
			// Mask
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.CausesValidation = false;
			this.Controls.Add(this._Check);
			this.ForeColor = System.Drawing.Color.Silver;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "Mask";
			this.Size = new System.Drawing.Size(150, 140);
			((System.ComponentModel.ISupportInitialize)(this._Check.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region CONSTRUCTOR

		public Mask(Parameters parameters)
			: base()
		{
			this.InitializeComponent();
			this.DoubleBuffered = true;

			this.Parameters = parameters;
			// With the designer size of 150x140 this starts at 135x116, until OnResize or
			// ImageResize replaces it.
			this._ImageWidth = this.ClientSize.Width - 15;
			this._ImageHeight = this.ClientSize.Height - 24;
			// A mask with number 0 gets no enable checkbox.
			if (parameters.MaskNumber == 0)
				this._Check.Visible = false;
			this._Check.Checked = parameters.Enable;
			Language.LanguageChangedEvent += new EventHandler(this.Language_LanguageChangedEvent);
			// Applies the current language's tooltip right away instead of waiting for the first
			// change.
			this.Language_LanguageChangedEvent(null, null);
		}

		static Mask()
		{
			// Runs before the Mask type is first used, so WELLEVIK.Parameters.Current must already
			// be set. Going through the Current setter raises MaskChanged and colors this mask as
			// current (48,72,48).
			Mask baseImage = new Mask(WELLEVIK.Parameters.Current);
			Mask.Current = baseImage;
			Mask.BaseImage = baseImage;

			_Timer.Tick += new EventHandler(_Timer_Tick);
			_Timer.Interval = 100;
		}
		public static bool SelectionArea
		{
			// Also reads true while the pointer is over any mask, whatever was last assigned.
			get { return _SelectionArea || _MaskFocused; }
			set
			{
				_SelectionArea = value;
				if (Current != null)
					Current.Parameters.Changed();
			}
		}
		/// <summary>
		/// Acts once per hover: it restores the current mask as the source, repaints the image
		/// panel, then clears Previewing and stops the timer.
		/// </summary>
		private static void _Timer_Tick(object sender, EventArgs e)
		{
			if (Mask.Previewing)
			{
				Static.SetSourceParameters(Mask.Current.Parameters);
				Static.ImagePanel.Invalidate();
				Mask.Previewing = false;
				_Timer.Stop();
			}
		}
		public int Number { get { return this.Parameters.MaskNumber; } }
		private void Language_LanguageChangedEvent(object sender, EventArgs e)
		{
			DevExpress.Utils.SuperToolTipSetupArgs args = new DevExpress.Utils.SuperToolTipSetupArgs();
			args.Title.Text = Language.Current.EnableMaskLabel;
			args.Contents.Text = Language.Current.EnableMaskTip;
			// Reuses an existing SuperTip so that only its title and contents are replaced.
			this._Check.SuperTip = this._Check.SuperTip != null ? this._Check.SuperTip : new DevExpress.Utils.SuperToolTip();
			this._Check.SuperTip.Setup(args);
			this.Refresh();
		}
		#endregion

		public void UpdateImage(System.Drawing.Image image, bool resize)
		{
			// Takes ownership of the image: the previous one is disposed here or in Clear, so
			// callers must not dispose an image that is still shown.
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
		/// In thumbnail mode with an image, adjusts Height so the image fits the width taken from
		/// the grandparent control, which must exist. For example, with a 400x300 image,
		/// _ImageWidth 200 and _ImageHeight 116, h = 150 and Height grows by 34. Images that are
		/// not wider than tall target a square box. With no image Height is 140; with thumbnails
		/// off it is 16, leaving only the caption.
		/// </summary>
		public void ImageResize()
		{
			if (Mask.Thumbnails)
			{
				if (this._Image != null)
				{
					this._ImageWidth = this.Parent.Parent.Size.Width - 12 - 24;
					this._ImageHeight = this.ClientSize.Height - 24;

					int h, w;
					if (this._Image != null)
					{
						if (_Image.Width > _Image.Height)
						{
							h = _Image.Height * this._ImageWidth / _Image.Width;
							if (h != this._ImageHeight)
								this.Height += h - this._ImageHeight;
						}
						else
						{
							w = this._ImageWidth;
							if (w != this._ImageHeight)
								this.Height += w - this._ImageHeight;
						}
					}

					this._ImageWidth = this.ClientSize.Width - 12;
					this._ImageHeight = this.ClientSize.Height - 24;
				}
				else this.Height = 140;


			}
			else this.Height = 16;
		}
		#region MaskChanged
		public static void MaskChanged()
		{
			if (_MaskChangedEvent != null) _MaskChangedEvent(null, null);
		}

		public static Mask Current
		{
			get { return Mask._Current; }
			set
			{
				// Value must not be null, since its BackColor is read. The old mask drops from
				// hovered-current (70,105,70) to hovered (70,70,70), or else to plain. The new
				// mask goes from hovered to hovered-current, or else to current (48,72,48).
				Mask old = Current;
				Mask._Current = value;

				if (old != value)
					MaskChanged();

				if (old != null)
				{
					if (old.BackColor == Color.FromArgb(255, 70, 105, 70))
						old.BackColor = Color.FromArgb(255, 70, 70, 70);
					else
						old.BackColor = Color.FromArgb(255, 48, 48, 48);
				}
				if (Mask._Current.BackColor == Color.FromArgb(255, 70, 70, 70))
					Mask._Current.BackColor = Color.FromArgb(255, 70, 105, 70);
				else
					Mask._Current.BackColor = Color.FromArgb(255, 48, 72, 48);
			}
		}
		#endregion

		#region OnMouse
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// Set on every left click, even on the current mask. It is true only when Number
				// is above zero.
				Static.MaskStatus = Number > 0;
				if (object.ReferenceEquals(Mask.Current, this))
				{
					// Clicking the mask that is already current does nothing more, and skips the
					// Refresh.
					return;
				}
				Mask.Current = this;
				Static.SetSourceParameters(this.Parameters);
			}
			this.Refresh();
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Cancels any pending restore and the preset preview, then previews this mask. If it
			// is already the source, it only signals Changed. Previewing arms the restore for when
			// the pointer leaves.
			Preset.TimerStop();
			base.OnMouseEnter(e);
			Selected = true;
			Mask._MaskFocused = true;
			Preset.Previewing = false;
			_Timer.Stop();

			this.Focus();
			if (Object.ReferenceEquals(Mask.Current, this))
				this.BackColor = Color.FromArgb(255, 70, 105, 70);
			else
				this.BackColor = Color.FromArgb(255, 70, 70, 70);
			this.Refresh();

			this.oldMaskNumber = Mask.Current.Parameters.MaskNumber;
			if (!Object.ReferenceEquals(WELLEVIK.Parameters.Source, this.Parameters))
				Static.SetSourceParameters(this.Parameters);
			else
				this.Parameters.Changed();
			Mask.Previewing = true;
		}



		/// <summary>
		/// Returns to the non-hover colors. The timer then restores the current mask's parameters
		/// after 100 ms, unless another mask is entered first.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			Selected = false;
			Mask._MaskFocused = false;
			if (Object.ReferenceEquals(Mask.Current, this))
				this.BackColor = Color.FromArgb(255, 48, 72, 48);
			else
				this.BackColor = Color.FromArgb(255, 48, 48, 48);
			this.Refresh();
			_Timer.Start();
		}
		#endregion

		#region OnPaint
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (Mask.Thumbnails)
			{
				Color col;
				// Hovered states get a lighter outline. Otherwise the outline matches BackColor
				// and cannot be seen.
				if (this.BackColor == Color.FromArgb(255, 70, 105, 70)) col = Color.FromArgb(255, 100, 120, 100);
				else if (this.BackColor == Color.FromArgb(255, 70, 70, 70)) col = Color.FromArgb(255, 100, 100, 100);
				else col = this.BackColor;
				using (Pen pen = new Pen(col, 1.0f))
				{
					e.Graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
				}
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			if (Mask.Thumbnails)
			{
				using (Brush bri = new SolidBrush(Color.FromArgb(255, 32, 32, 32)))
				{
					e.Graphics.FillRectangle(bri, new Rectangle(5, 5, this._ImageWidth + 2, this._ImageHeight + 2));
				}
				if (this._Image != null)
				{
					int w, h;
					// Fits the image inside the area while keeping its aspect ratio, centred at
					// offset 6. For example, 400x300 into 138x116: 1.33 > 1.19, so w = 138, h =
					// 104 and y = 6 + 6 = 12.
					if ((float)this._Image.Width / (float)this._Image.Height > (float)this._ImageWidth / (float)this._ImageHeight)
					{
						w = this._ImageWidth;
						h = (int)((float)this._ImageWidth * (float)this._Image.Height / _Image.Width + 0.5f);
					}
					else
					{
						w = (int)((float)this._ImageHeight * (float)_Image.Width / _Image.Height + 0.5f);
						h = this._ImageHeight;
					}
					e.Graphics.InterpolationMode = InterpolationMode.High;
					e.Graphics.DrawImage(this._Image, new Rectangle(6 + (this._ImageWidth - w) / 2, 6 + (this._ImageHeight - h) / 2, w, h), new Rectangle(0, 0, this._Image.Width, this._Image.Height), GraphicsUnit.Pixel);
				}
				{
					Color col;
					// Current masks, hovered or not, get a greenish frame. All others get a grey
					// frame.
					if (this.BackColor == Color.FromArgb(255, 70, 105, 70) || this.BackColor == Color.FromArgb(255, 48, 72, 48))
						col = Color.FromArgb(255, 100, 120, 100);
					else
						col = Color.FromArgb(255, 110, 110, 110);

					using (Pen pen = new Pen(col))
					{
						e.Graphics.DrawRectangle(pen, new Rectangle(4, 4, this._ImageWidth + 3, this._ImageHeight + 3));
					}
				}
			}
			using (Brush bri = new SolidBrush(this.ForeColor))
			{
				using (StringFormat sf = new StringFormat())
				{
					sf.LineAlignment = StringAlignment.Near;
					sf.Alignment = StringAlignment.Center;
					e.Graphics.DrawString(this.Parameters.ToStringM(), this.Font, bri, new RectangleF(0, this.ClientSize.Height - 15, this.ClientSize.Width, 15), sf);
				}
			}
			base.OnPaint(e);
		}
		#endregion
		#region OnResize
		protected override void OnResize(EventArgs e)
		{
			// Keeps the image area 12 px narrower and 24 px shorter than the client area, matching
			// the offsets used in OnPaint.
			this._ImageWidth = this.ClientSize.Width - 12;
			this._ImageHeight = this.ClientSize.Height - 24;
			base.OnResize(e);
		}
		#endregion

		private void _Check_CheckedChanged(object sender, EventArgs e)
		{
			this.Parameters.Enable = this._Check.Checked;
			this.Parameters.Changed();
		}

		bool _SavedSelectionArea;
		/// <summary>
		/// Turns SelectionArea off while the pointer is over the checkbox and restores the saved
		/// value when it leaves.
		/// </summary>
		private void _Check_MouseEnter(object sender, EventArgs e)
		{
			this._SavedSelectionArea = Mask.SelectionArea;
			Mask.SelectionArea = false;
		}

		private void _Check_MouseLeave(object sender, EventArgs e)
		{
			Mask.SelectionArea = this._SavedSelectionArea;
		}
	}
}
