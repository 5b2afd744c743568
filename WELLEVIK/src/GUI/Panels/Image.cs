using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// Navigator: the image panel draws the thumbnail here through Static.ThumbnailPaintEvent. A
	/// click or drag centres the view on that point of the image.
	/// </summary>
	public class Image : Control
	{
		public Image()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			Static.ThumbnailPanel = this;
			Static.HDRChangedEvent += new EventHandler(this.HDRChangedEvent);
		}

		private void HDRChangedEvent(object sender, EventArgs e)
		{
			// The view is repainted after every scroll or zoom, and so is the frame shown here.
			if (Static.ImagePanel != null)
			{
				Static.ImagePanel.Paint -= new PaintEventHandler(this.ImagePanel_Paint);
				Static.ImagePanel.Paint += new PaintEventHandler(this.ImagePanel_Paint);
			}
			this.Invalidate();
		}

		private void ImagePanel_Paint(object sender, PaintEventArgs e)
		{
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Static.ThumbnailPaint(this, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
				this.ScrollTo(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button == MouseButtons.Left)
				this.ScrollTo(e.Location);
		}

		/// <summary>
		/// Maps the point through the letterboxed thumbnail (as Thumbnail_Paint places it) to a
		/// fraction of the image and scrolls the view so that this point is in its centre.
		/// </summary>
		private void ScrollTo(Point point)
		{
			var panel = Static.ImagePanel;
			if (Static.HDR == null || panel == null)
				return;
			Size size = Static.HDR.ThumbnailBitmap.Size;
			float scale = Math.Min((float)this.Width / size.Width, (float)this.Height / size.Height);
			float x = (point.X - (this.Width - size.Width * scale) / 2) / (size.Width * scale);
			float y = (point.Y - (this.Height - size.Height * scale) / 2) / (size.Height * scale);
			panel.ScrollPosition = new Point((int)(x * panel.VirtualSize.Width) - panel.ClientSize.Width / 2, Math.Max(0, (int)(y * panel.VirtualSize.Height) - panel.ClientSize.Height / 2));
			panel.Invalidate();
		}
	}
}
