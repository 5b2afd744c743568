using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace WELLEVIK
{
    /// <summary>
    /// One image held by the native engine. The engine state belongs to the Master that built it;
    /// this class owns only the view buffer, the thumbnail buffer and the thumbnail bitmap, which
    /// Dispose frees.
    /// </summary>
    public unsafe class HDR : IDisposable
    {
        const int ThumbnailSize = 400;
        const int PresetSize = 160;
        static readonly int Cores = Environment.ProcessorCount;

        /// <summary>
        /// The engine state; its Buffer holds the full-size image.
        /// </summary>
        public StructHDR* State;

        /// <summary>
        /// The visible part of the image, filled by the image panel through UpdatePosition.
        /// </summary>
        public BufferHDR* Buffer;

        public BufferHDR* ThumbnailBuffer;

        /// <summary>
        /// Counts the mask edits, so the view knows when the masks need rendering again.
        /// </summary>
        public int MaskChanges;

        Bitmap _ThumbnailBitmap;

        /// <summary>
        /// Builds the thumbnail of the state's full-size buffer and renders it with the current
        /// parameters.
        /// </summary>
        internal HDR(StructHDR* state)
        {
            this.State = state;
            Size size = Fit(this.Size, ThumbnailSize);
            fixed (BufferHDR** thumbnail = &this.ThumbnailBuffer)
                HDREngine.CreateThumbnail(&state->Buffer, state->Width, state->Height, thumbnail, size.Width, size.Height, Cores);
            this._ThumbnailBitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            UpdateThumbnail();
        }

        public Size Size
        {
            get { return new Size(this.State->Width, this.State->Height); }
        }

        /// <summary>
        /// The scale the engine used for the view buffer, so view pixels map back to image pixels
        /// below 100%.
        /// </summary>
        public float ScaleCorrection
        {
            get { return this.State->Scale > 0 ? this.State->Scale : 1; }
        }

        public Bitmap ThumbnailBitmap
        {
            get { return this._ThumbnailBitmap; }
        }

        /// <summary>
        /// Renders the thumbnail buffer with the current parameters and masks into ThumbnailBitmap.
        /// </summary>
        public void UpdateThumbnail()
        {
            fixed (BufferHDR** thumbnail = &this.ThumbnailBuffer)
            {
                UpdateParameters(thumbnail, Parameters.Current, true);
                WriteBitmap(thumbnail, this._ThumbnailBitmap);
            }
        }

        /// <summary>
        /// Renders any buffer of this engine with p and, when masks is set, with the mask layers in
        /// Parameters.Masks.
        /// </summary>
        public static void UpdateParameters(BufferHDR** buffer, Parameters p, bool masks)
        {
            ImageParameters[] m = new ImageParameters[10];
            for (int i = 1; i < 10; i++)
                m[i] = masks ? Parameters.MaskImageParameters(i) : new ImageParameters();
            HDREngine.UpdateParameters(buffer, p.ImageParameters, m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9],
                masks ? Parameters.Masks.Count : 0, Cores);
        }

        /// <summary>
        /// A small rendering of the thumbnail with p alone; the caller owns the bitmap.
        /// </summary>
        public Bitmap GetPresetBitmap(Parameters p)
        {
            Size size = Fit(this._ThumbnailBitmap.Size, PresetSize);
            BufferHDR* buffer = null;
            fixed (BufferHDR** thumbnail = &this.ThumbnailBuffer)
                HDREngine.CreateThumbnail(thumbnail, this.ThumbnailBuffer->Width, this.ThumbnailBuffer->Height, &buffer, size.Width, size.Height, Cores);
            UpdateParameters(&buffer, p, false);
            Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            WriteBitmap(&buffer, bitmap);
            HDREngine.DeleteBufferHDR(&buffer);
            return bitmap;
        }

        /// <summary>
        /// The colour at a pixel of the view buffer, with the current white balance and hue; null
        /// outside it.
        /// </summary>
        public ColorRGB? GetColor(int x, int y)
        {
            if (!Contains(x, y))
                return null;
            Parameters p = Parameters.Current;
            float max = Math.Max(p.WhiteBalanceR, Math.Max(p.WhiteBalanceG, p.WhiteBalanceB));
            float lmax = Math.Max(p.LightsWhiteBalanceR, Math.Max(p.LightsWhiteBalanceG, p.LightsWhiteBalanceB));
            if (max <= 0) max = 1;
            if (lmax <= 0) lmax = 1;
            float r, g, b;
            fixed (BufferHDR** buffer = &this.Buffer)
                HDREngine.GetColor(buffer, x, y, p.WhiteBalanceR / max, p.WhiteBalanceG / max, p.WhiteBalanceB / max,
                    p.LightsWhiteBalanceR / lmax, p.LightsWhiteBalanceG / lmax, p.LightsWhiteBalanceB / lmax,
                    p.ColorHue, p.ColorLightsHue, &r, &g, &b);
            return new ColorRGB(r, g, b);
        }

        /// <summary>
        /// The colour at a pixel of the view buffer before white balance; null outside it.
        /// </summary>
        public ColorRGB? GetWhiteColor(int x, int y)
        {
            if (!Contains(x, y))
                return null;
            float r, g, b;
            fixed (BufferHDR** buffer = &this.Buffer)
                HDREngine.GetWhiteColor(buffer, x, y, &r, &g, &b);
            return new ColorRGB(r, g, b);
        }

        /// <summary>
        /// The rendered colour at a pixel of the full image, the reference of intelligent selection.
        /// </summary>
        public ColorRGB GetMaskColor(int x, int y)
        {
            x = Math.Max(0, Math.Min(x, this.State->Width - 1));
            y = Math.Max(0, Math.Min(y, this.State->Height - 1));
            float r, g, b;
            fixed (StructHDR** state = &this.State)
                HDREngine.GetMaskColor(state, x, y, Parameters.Current.ImageParameters, &r, &g, &b);
            return new ColorRGB(r, g, b);
        }

        /// <summary>
        /// Paints a brush stroke from (x1, y1) to (x2, y2) in image pixels on a mask layer; avers
        /// false erases.
        /// </summary>
        public void SetMask(int x1, int y1, int x2, int y2, float r, float g, float b, int radius, int layer, bool intelligent, bool avers)
        {
            ImageParameters[] m = Layers();
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.SetMask(state, this.Buffer, this.ThumbnailBuffer, x1, y1, x2, y2,
                    m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], r, g, b, radius, layer, intelligent, avers);
        }

        public void FillMask(float r, float g, float b, int layer, bool intelligent, bool avers)
        {
            ImageParameters[] m = Layers();
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.FillMask(state, this.Buffer, this.ThumbnailBuffer,
                    m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], m[8], m[9], r, g, b, layer, intelligent, avers);
        }

        public void UpdateMask(int layer)
        {
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.UpdateMask(state, this.Buffer, this.ThumbnailBuffer, layer);
        }

        public void InvertMask(int layer)
        {
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.InvertMask(state, this.Buffer, this.ThumbnailBuffer, layer);
        }

        public void CopyMask(int srcLayer, int dstLayer)
        {
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.CopyMask(state, this.Buffer, this.ThumbnailBuffer, srcLayer, dstLayer);
        }

        public void ClearMask(int layer)
        {
            this.MaskChanges++;
            fixed (StructHDR** state = &this.State)
                HDREngine.ClearMask(state, this.Buffer, this.ThumbnailBuffer, layer);
        }

        public void Dispose()
        {
            fixed (BufferHDR** buffer = &this.Buffer)
                HDREngine.DeleteBufferHDR(buffer);
            fixed (BufferHDR** thumbnail = &this.ThumbnailBuffer)
                HDREngine.DeleteBufferHDR(thumbnail);
            if (this._ThumbnailBitmap != null)
                this._ThumbnailBitmap.Dispose();
        }

        /// <summary>
        /// Writes a buffer's rendered colours into a 24-bit bitmap of the buffer's size.
        /// </summary>
        internal static void WriteBitmap(BufferHDR** buffer, Bitmap bitmap)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            HDREngine.UpdateBitmap(buffer, (byte*)data.Scan0, data.Stride, Cores);
            bitmap.UnlockBits(data);
        }

        /// <summary>
        /// The current parameters followed by the nine mask layers, as the mask calls take them.
        /// </summary>
        static ImageParameters[] Layers()
        {
            ImageParameters[] m = new ImageParameters[10];
            m[0] = Parameters.Current.ImageParameters;
            for (int i = 1; i < 10; i++)
                m[i] = Parameters.MaskImageParameters(i);
            return m;
        }

        bool Contains(int x, int y)
        {
            return this.Buffer != null && x >= 0 && y >= 0 && x < this.Buffer->Width && y < this.Buffer->Height;
        }

        /// <summary>
        /// Scales a size down so its longer side is at most max, never up.
        /// </summary>
        static Size Fit(Size size, int max)
        {
            float scale = Math.Min(1f, (float)max / Math.Max(size.Width, size.Height));
            return new Size(Math.Max(1, (int)(size.Width * scale + 0.5f)), Math.Max(1, (int)(size.Height * scale + 0.5f)));
        }
    }
}
