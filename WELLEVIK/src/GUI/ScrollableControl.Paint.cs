using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
    public partial class ScrollableControl
    {
        /// <summary>
        /// What the view bitmap shows: the image, its mask edits, the render scale, the requested
        /// part, the before view and the selection overlay, so a paint asks the engine again only
        /// for what changed.
        /// </summary>
        HDR _PaintedHDR = null;
        int _PaintedMaskChanges = 0;
        float _PaintedScale = 0;
        Rectangle _PaintedPosition = Rectangle.Empty;
        bool _PaintedOriginal = false;
        int _PaintedOverlay = 0;

        /// <summary>
        /// Renders the visible part of Static.HDR with the current parameters and masks and draws it
        /// centred, or scrolled when it is larger than the view. Below 100% the engine renders at the
        /// zoom scale; above it renders at 100% and the bitmap is drawn enlarged. The thumbnail and
        /// the histogram follow each change of the parameters or the masks. A local refresh (the
        /// brush outline moving) only draws again.
        /// </summary>
        protected override unsafe void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            HDR hdr = Static.HDR;
            if (hdr == null)
            {
                _PaintedHDR = null;
                _Rectangle = null;
                DrawTitle(e.Graphics);
                return;
            }

            int cores = Environment.ProcessorCount;
            Size client = ClientSize;
            float scale = Zoom.Scale < 1 ? Zoom.Scale : 1;
            float magnify = Zoom.Scale > 1 ? Zoom.Scale : 1;
            // The wanted part in render pixels; one more pixel covers a partly visible column or row.
            Rectangle position = new Rectangle(
                (int)(ScrollPosition.X / magnify),
                (int)(ScrollPosition.Y / magnify),
                (int)Math.Ceiling(client.Width / magnify) + 1,
                (int)Math.Ceiling(client.Height / magnify) + 1);
            bool rescale = hdr != _PaintedHDR || scale != _PaintedScale;
            bool resize = _Resize || position.Size != _PaintedPosition.Size;
            bool moved = rescale || resize || position != _PaintedPosition || hdr.Buffer == null;
            bool changed = _ParametersChanged || hdr != _PaintedHDR || Parameters.Original != _PaintedOriginal || hdr.MaskChanges != _PaintedMaskChanges;
            // Show selection tints the area of the mask being edited while the pointer is over the
            // image.
            int overlay = Static.MaskVisible && Panels.Mask.SelectionArea && Parameters.Source != null ? Parameters.Source.MaskNumber : 0;

            if (moved || changed || overlay != _PaintedOverlay || _VisualBitmap == null)
            {
                fixed (StructHDR** state = &hdr.State)
                fixed (BufferHDR** buffer = &hdr.Buffer)
                {
                    if (moved)
                    {
                        int x, y, w, h;
                        HDREngine.UpdatePosition(state, position.X, position.Y, position.Width, position.Height, scale,
                            buffer, &x, &y, &w, &h, resize, rescale, cores);
                        px = x;
                        py = y;
                        sx = w;
                        sy = h;
                    }
                    if (moved || changed)
                        HDR.UpdateParameters(buffer, Parameters.Current, true);

                    if (_VisualBitmap == null || _VisualBitmap.Width != sx || _VisualBitmap.Height != sy)
                    {
                        if (_VisualBitmap != null)
                            _VisualBitmap.Dispose();
                        _VisualBitmap = new Bitmap(Math.Max(sx, 1), Math.Max(sy, 1), PixelFormat.Format24bppRgb);
                    }
                    BitmapData data = _VisualBitmap.LockBits(new Rectangle(0, 0, _VisualBitmap.Width, _VisualBitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    HDREngine.UpdateBitmap(buffer, (byte*)data.Scan0, data.Stride, cores);
                    if (overlay > 0)
                        HDREngine.UpdateBitmapMask(buffer, (byte*)data.Scan0, data.Stride, overlay, cores);
                    _VisualBitmap.UnlockBits(data);
                }
            }

            if (changed)
            {
                hdr.UpdateThumbnail();
                fixed (BufferHDR** thumbnail = &hdr.ThumbnailBuffer)
                    Static.UpdateHistogram(thumbnail, hdr.ThumbnailBitmap.Size);
                if (Static.ThumbnailPanel != null)
                    Static.ThumbnailPanel.Invalidate();
            }

            _PaintedHDR = hdr;
            _PaintedMaskChanges = hdr.MaskChanges;
            _PaintedScale = scale;
            _PaintedPosition = position;
            _PaintedOriginal = Parameters.Original;
            _PaintedOverlay = overlay;
            _Resize = false;
            _ParametersChanged = false;

            // The image origin on screen: centred on an axis where the image is smaller than the
            // view, otherwise moved by the scroll position.
            float width = hdr.Size.Width * Zoom.Scale;
            float height = hdr.Size.Height * Zoom.Scale;
            float x0 = client.Width > width ? (client.Width - width) / 2 : -ScrollPosition.X;
            float y0 = client.Height > height ? (client.Height - height) / 2 : -ScrollPosition.Y;
            // The visible image area; the mouse handlers map points through it (its origin plus
            // the scroll position is the image origin).
            _Rectangle = Rectangle.Intersect(
                new Rectangle((int)x0, (int)y0, (int)(width + 0.5f), (int)(height + 0.5f)),
                new Rectangle(0, 0, client.Width, client.Height));

            Graphics g = e.Graphics;
            g.SetClip(_Rectangle.Value);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            g.DrawImage(_VisualBitmap,
                new RectangleF(x0 + px * magnify, y0 + py * magnify, sx * magnify, sy * magnify),
                new RectangleF(0, 0, sx, sy), GraphicsUnit.Pixel);
            g.ResetClip();

            // The brush outline follows the pointer while a mask is painted with the brush.
            if (Static.MaskStatus && !_Space && !Static.WBCheck && Panels.Mask.CurrentTool == Panels.Mask.Tools.Brush)
                DrawControlPoints(g);
        }

        /// <summary>
        /// With no image the panel shows the program name and, once registered, the user name.
        /// </summary>
        void DrawTitle(Graphics g)
        {
            Rectangle rect = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(56, 56, 56)))
                g.DrawString(Program.Name, _Font, brush, rect, _Sf);
            if (!string.IsNullOrEmpty(Program.User))
            {
                rect.Y += _Font.Height;
                g.DrawString(Language.Current.RegisteredToText + " " + Program.User, _Font2, _Brush2, rect, _Sf);
            }
        }
    }
}
