using System.Drawing;
using System.Drawing.Imaging;

namespace WELLEVIK
{
	public static partial class ImageEx
	{
		/// <summary>
		/// Writes one channel (0..2, the byte order of 24-bit pixels: blue, green, red) of the part
		/// rect of src into dst, resized to dst's size and sharpened with strength when asked. Where
		/// watermark is given, its pixels (same channel, 0..255 = coverage) blend the output inside
		/// wmRect towards the watermark colour wmRed, wmGreen, wmBlue.
		/// </summary>
		static unsafe void Convert(BitmapData src, BitmapData dst, Rectangle rect, int channel, float strength, BitmapData watermark, Rectangle wmRect, int wmRed, int wmGreen, int wmBlue, bool sharpen)
		{
			byte[,] plane = new byte[rect.Height, rect.Width];
			byte* s = (byte*)src.Scan0;
			for (int y = 0; y < rect.Height; y++)
			{
				byte* row = s + (rect.Y + y) * src.Stride + rect.X * 3 + channel;
				for (int x = 0; x < rect.Width; x++)
					plane[y, x] = row[x * 3];
			}

			if (dst.Width != rect.Width || dst.Height != rect.Height)
			{
				if ((long)dst.Width * dst.Height < (long)rect.Width * rect.Height)
					plane = Pomniejszenie(plane, rect.Width, rect.Height, dst.Width, dst.Height);
				else
					plane = Powiekszenie(plane, rect.Width, rect.Height, dst.Width, dst.Height);
			}

			if (sharpen)
				plane = Sharpen(plane, dst.Width, dst.Height, strength);

			int wmColor = channel == 0 ? wmBlue : channel == 1 ? wmGreen : wmRed;
			byte* d = (byte*)dst.Scan0;
			for (int y = 0; y < dst.Height; y++)
			{
				byte* row = d + y * dst.Stride + channel;
				for (int x = 0; x < dst.Width; x++)
				{
					float v = plane[y, x];
					if (watermark != null && wmRect.Contains(x, y))
					{
						float a = ((byte*)watermark.Scan0)[(y - wmRect.Y) * watermark.Stride + (x - wmRect.X) * 3 + channel] / 255f;
						v = v * (1 - a) + wmColor * a;
					}
					row[x * 3] = (byte)(v + 0.5f);
				}
			}
		}
	}
}
