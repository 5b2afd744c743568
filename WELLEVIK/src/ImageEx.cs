/*
 * Resizes and sharpens single-channel byte planes indexed [row, column]. The public Sharpen cuts
 * the image into 10-row strips. For each strip, the private Sharpen copies the rows plus a 2-pixel
 * clamped border into floats, doubles the size twice with Interpolation (sharpening on the second
 * pass) and applies Sharp. It then reduces each 4x4 block back to one byte by its median.
 * Powiekszenie enlarges bilinearly, Pomniejszenie reduces by area averaging, and Pomniejszenie2
 * reduces separably through the one-dimensional Resample. GetImage locks both bitmaps and runs
 * Convert on three threads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace WELLEVIK
{
	public static partial class ImageEx
	{
		/// <summary>
		/// Ascending insertion sort, in place, over the first size elements; equal values keep
		/// their order. Sharpen uses it to sort 16 floats for each output pixel.
		/// </summary>
		static unsafe void InsertionSort(float* buffer, int size)
		{
			for (int i = 1; i < size; i++)
			{
				int j = i - 1;

				float v = buffer[i];

				while (j >= 0 && v < buffer[j])
				{
					buffer[j + 1] = buffer[j];
					j--;
				}
				buffer[j + 1] = v;
			}
		}

		static unsafe void InsertionSort2(byte* buffer, int size)
		{
			for (int i = 1; i < size; i++)
			{
				int j = i - 1;

				byte v = buffer[i];

				while (j >= 0 && v < buffer[j])
				{
					buffer[j + 1] = buffer[j];
					j--;
				}
				buffer[j + 1] = v;
			}
		}

		/// <summary>
		/// Returns an array 8 rows shorter than src, where output row r comes from source row r +
		/// 2. Columns 0 and W - 1 stay 0, and the caller never reads them because its first sampled
		/// column is 8.
		/// </summary>
		static unsafe float[,] Sharp(float[,] src, float strength)
		{
			int H = src.GetLength(0);
			int W = src.GetLength(1);

			float[,] dst = new float[H - 8, W];

			// The gain grows faster than linearly; strength 1 gives s = 1.7.
			float s = (float)Math.Pow(strength, 1.3) * 1.7f;

			float[] buffer = new float[9];

			for (int y = 2; y < H - 6; y++)
				fixed (float* sp0 = &src[y - 1, 0])
				fixed (float* sp1 = &src[y + 0, 0])
				fixed (float* sp2 = &src[y + 1, 0])
				fixed (float* dp = &dst[y - 2, 0])
				fixed (float* buf = buffer)
					for (int x = 1; x < W - 1; x++)
					{
						float a00 = sp0[x - 1];
						float a01 = sp0[x + 0];
						float a02 = sp0[x + 1];
						float a10 = sp1[x - 1];
						float a11 = sp1[x + 0];
						float a12 = sp1[x + 1];
						float a20 = sp2[x - 1];
						float a21 = sp2[x + 0];
						float a22 = sp2[x + 1];

						float sa = a11;
						// Each diagonal pair adds the centre's excess over the pair's mean, scaled
						// by s. Flat areas and linear gradients add nothing.
						sa += (a11 - (a00 + a22) / 2f) * s;
						sa += (a11 - (a02 + a20) / 2f) * s;

						float mn0 = a01;
						if (a10 < mn0) mn0 = a10;
						if (a11 < mn0) mn0 = a11;
						if (a12 < mn0) mn0 = a12;
						if (a21 < mn0) mn0 = a21;

						float mx0 = a01;
						if (a10 > mx0) mx0 = a10;
						if (a11 > mx0) mx0 = a11;
						if (a12 > mx0) mx0 = a12;
						if (a21 > mx0) mx0 = a21;

						// The clamp range is the min and max of the plus-shaped five pixels,
						// pushed 5 times further from the centre. A centre of 100 with a cross
						// minimum of 90 allows values down to 50, which limits overshoot.
						mn0 = (mn0 - a11) * 5f + a11;
						mx0 = (mx0 - a11) * 5f + a11;

						if (sa < mn0) sa = mn0;
						if (sa > mx0) sa = mx0;
						
						dp[x - 0] = sa;
					}

			return dst;
		}

		/// <summary>
		/// Doubles one row. Each pixel of src2, with src1 above it and src3 below, becomes a 2x2
		/// block: the top pair goes to dst0 and the bottom pair to dst1. Neighbours past either end
		/// of the row reuse the edge pixel.
		/// </summary>
		static unsafe void Interpolation(float* src1, float* src2, float* src3, float* dst0, float* dst1, int sizeX, bool sharpen)
		{
			for (int x = 0; x < sizeX; x++)
			{
				int xx = x * 2;

				int xl = x > 0 ? x - 1 : 0;
				int xr = x + 1 < sizeX ? x + 1 : x;

				float top11 = src1[xl];
				float top12 = src1[x];
				float top13 = src1[xr];
				float top21 = src2[xl];
				float top22 = src2[x];
				float top23 = src2[xr];
				float top31 = src3[xl];
				float top32 = src3[x];
				float top33 = src3[xr];

				// Each sub-pixel weight is the mean of three neighbours plus 1. The +1 keeps the
				// divisions below off zero when those neighbours are 0.
				float w0 = (top21 + top12 + top33) / 3f + 1f;
				float w1 = (top12 + top23 + top31) / 3f + 1f;
				float w2 = (top23 + top32 + top11) / 3f + 1f;
				float w3 = (top32 + top21 + top13) / 3f + 1f;

				float I, I0, I1, I2, I3;

				if (sharpen)
				{
					float z0 = top22 - (top11 + top33) / 2f;
					float z1 = top22 - (top13 + top31) / 2f;

					float abs0 = z0 >= 0f ? z0 : -z0;
					float abs1 = z1 >= 0f ? z1 : -z1;
					
					if (abs1 < abs0)
					{
						float tmp = z0;
						z0 = z1;
						z1 = tmp;
					}

					float z2 = top22 - (top12 + top32) / 2f;
					float z3 = top22 - (top21 + top23) / 2f;

					float abs2 = z2 >= 0f ? z2 : -z2;
					float abs3 = z3 >= 0f ? z3 : -z3;
					
					if (abs3 < abs2)
					{
						float tmp = z2;
						z2 = z3;
						z3 = tmp;
					}

					I = (top22 - (z0 + z2 - (z1 + z3)) / 4f) * 4f;
				}
				else
					I = top22 * 4f;

				float w9 = w0 / w1;
				float w10 = w0 / w2;
				float w11 = w1 / w3;

				// These ratios make I0:I1:I2:I3 equal to w0:w1:w2:w3 while their sum stays I. The
				// block mean therefore remains the (possibly sharpened) centre value.
				float w12 = w10 + w9 * w11 + w10 * w11 + w9 * w10 * w11;

				I0 = I * w9 * w10 * w11 / w12;
				I1 = I * w10 * w11 / w12;
				I2 = I * w9 * w11 / w12;
				I3 = I * w10 / w12;

				float mid = I / 4f;

				float min = top11;
				if (top12 < min) min = top12;
				if (top13 < min) min = top13;
				if (top21 < min) min = top21;
				if (top22 < min) min = top22;
				if (top23 < min) min = top23;
				if (top31 < min) min = top31;
				if (top32 < min) min = top32;
				if (top33 < min) min = top33;

				float max = top11;
				if (top12 > max) max = top12;
				if (top13 > max) max = top13;
				if (top21 > max) max = top21;
				if (top22 > max) max = top22;
				if (top23 > max) max = top23;
				if (top31 > max) max = top31;
				if (top32 > max) max = top32;
				if (top33 > max) max = top33;

				float max1 = I0;
				if (I1 > max1) max1 = I1;
				if (I2 > max1) max1 = I2;
				if (I3 > max1) max1 = I3;

				float fraction;
				// If any sub-pixel exceeds the 3x3 maximum, the deviations from mid are scaled so
				// the largest lands exactly on it. For example, mid 100, peak 130 and max 120 give
				// fraction 2/3. The minimum side below works the same way.
				if (max1 > max)
				{
					fraction = max1 == mid ? 0f : (max - mid) / (max1 - mid);
					I0 = (I0 - mid) * fraction + mid;
					I1 = (I1 - mid) * fraction + mid;
					I2 = (I2 - mid) * fraction + mid;
					I3 = (I3 - mid) * fraction + mid;
				}

				float min1 = I0;
				if (I1 < min1) min1 = I1;
				if (I2 < min1) min1 = I2;
				if (I3 < min1) min1 = I3;

				if (min1 < min)
				{
					fraction = mid == min1 ? 0f : (min - mid) / (min1 - mid);
					I0 = (I0 - mid) * fraction + mid;
					I1 = (I1 - mid) * fraction + mid;
					I2 = (I2 - mid) * fraction + mid;
					I3 = (I3 - mid) * fraction + mid;
				}
	
				// I3 goes to the left of the lower row, so the block reads I0 I1 above I3 I2.
				dst0[xx + 0] = I0;
				dst0[xx + 1] = I1;
				dst1[xx + 1] = I2;
				dst1[xx + 0] = I3;
			}
		}

		/// <summary>
		/// Fills rows rect.Top to rect.Bottom - 1 of dst, starting at column rect.Left. It reads
		/// only those rows plus a clamped 2-row margin of src, so strips can be done independently.
		/// </summary>
		static unsafe void Sharpen(byte[,] src, int srcWidth, int srcHeight, Rectangle rect, byte[,] dst, float strength)
		{
			int top1 = rect.Top - 2;
			int bottom1 = rect.Bottom + 2;
			int left1 = rect.Left - 2;
			int right1 = rect.Right + 2;
			int width1 = rect.Width + 2;
			int height1 = rect.Height + 2;

			int x1 = srcWidth - 1;
			int y1 = srcHeight - 1;

			int width2 = width1 + 2;
			int height2 = height1 + 2;

			// buf0 holds the strip with 2 extra pixels on every side, with outside coordinates
			// clamped to the nearest edge pixel. For a 10-row strip of width W it is 14 x (W + 4).
			float[,] buf0 = new float[height2, width2];

			for (int y = top1; y < bottom1; y++)
			{
				int yy = y;
				if (yy < 0) yy = 0;
				else if (yy > y1) yy = y1;
				fixed (byte* sp = &src[yy, 0])
				fixed (float* dp = &buf0[y - top1, 0])
					for (int x = left1; x < right1; x++)
					{
						int xx = x;
						if (xx < 0) xx = 0;
						else if (xx > x1) xx = x1;
						dp[x - left1] = sp[xx];
					}
			}

			// Each Interpolation pass doubles both sizes. The first pass skips one row at each end
			// and the second skips three, hence the -4 and -8: a 10-row strip gives 24 and 48
			// rows, of which the second pass writes 44.
			float[,] buf1 = new float[height2 * 2 - 4, width2 * 2];
			float[,] buf2 = new float[height2 * 4 - 8, width2 * 4];
			
			int height3 = height2;
			for (int y = 1; y < height3 - 1; y++)
			{
				int yy = y * 2 - 2;
				fixed (float* sp0 = &buf0[y + 0, 0])
				fixed (float* sp1 = &buf0[y + 1, 0])
				fixed (float* sp2 = &buf0[y - 1, 0])
				fixed (float* dp0 = &buf1[yy + 0, 0])
				fixed (float* dp1 = &buf1[yy + 1, 0])

					Interpolation(sp2, sp0, sp1, dp0, dp1, width2, false);
			}

			height3 = height2 * 2;
			// yy = 2y - 6 maps the first centre row, buf1 row 2, to buf2 row 0. Here sp2, sp0 and
			// sp1 are the rows above, at and below that centre.
			for (int y = 3; y < height3 - 3; y++)
			{
				int yy = y * 2 - 6;
				fixed (float* sp0 = &buf1[y - 2, 0])
				fixed (float* sp1 = &buf1[y + 1 - 2, 0])
				fixed (float* sp2 = &buf1[y - 1 - 2, 0])
				fixed (float* dp0 = &buf2[yy + 0, 0])
				fixed (float* dp1 = &buf2[yy + 1, 0])

					Interpolation(sp2, sp0, sp1, dp0, dp1, width2 * 2, true);
			}


			// Sharp drops 8 rows, so buf2 row r now corresponds to row r + 2 before sharpening.
			buf2 = Sharp(buf2, strength);
			float[] buf3 = new float[16];

			// Output pixel x of strip row y takes the 4x4 block that starts at buf2 row 4y - 8 and
			// column 4x. y from 2 to height1 - 1 covers exactly rect's rows, and x from 2 to
			// width1 - 1 covers its columns.
			for (int y = 2; y < height1; y++)
			{
				int yy = y * 4 - 8;
				byte s = src[y + top1, 0];

				fixed (byte* dp = &dst[y + top1, 0])
				fixed (float* dr1 = &buf2[yy + 1, 0])
				fixed (float* dr2 = &buf2[yy + 2, 0])
				fixed (float* dr0 = &buf2[yy + 0, 0])
				fixed (float* dr3 = &buf2[yy + 3, 0])
				fixed (float* buf = buf3)
					for (int x = 2; x < width1; x++)
					{
						int xx = x * 4;

						buf[0] = dr0[xx];
						buf[1] = dr0[xx + 1];
						buf[2] = dr0[xx + 2];
						buf[3] = dr0[xx + 3];
						buf[4] = dr1[xx];
						buf[5] = dr1[xx + 1];
						buf[6] = dr1[xx + 2];
						buf[7] = dr1[xx + 3];
						buf[8] = dr2[xx];
						buf[9] = dr2[xx + 1];
						buf[10] = dr2[xx + 2];
						buf[11] = dr2[xx + 3];
						buf[12] = dr3[xx];
						buf[13] = dr3[xx + 1];
						buf[14] = dr3[xx + 2];
						buf[15] = dr3[xx + 3];

						InsertionSort(buf, 16);

						// The mean of the 8th and 9th sorted values is the block median. It is
						// clamped to 0..255 and then truncated by the byte cast.
						float d0 = (buf[7] + buf[8]) / 2f;

						if (d0 < 0f)
							d0 = 0f;
						else if (d0 > 255f)
							d0 = 255f;

						dp[x + left1] = (byte)d0;
					}
			}
		}

		/// <summary>
		/// The output is the same size as src. For example, 25 rows give strips at rows 0-9 and
		/// 10-19, then one 5-row strip for rows 20-24.
		/// </summary>
		public static byte[,] Sharpen(byte[,] src, int srcWidth, int srcHeight, float strength)
		{
			byte[,] dst = new byte[srcHeight, srcWidth];

			int height = srcHeight / 10;

			for (int i = 0; i < height; i++)
			{
				Rectangle rect = new Rectangle(0, i * 10, srcWidth, 10);
				Sharpen(src, srcWidth, srcHeight, rect, dst, strength);
			}

			if (height * 10 < srcHeight)
			{
				Rectangle rect = new Rectangle(0, height * 10, srcWidth, srcHeight - height * 10);
				Sharpen(src, srcWidth, srcHeight, rect, dst, strength);
			}

			return dst;
		}

		/// <summary>
		/// Bilinear enlargement. The step (srcWidth - 1) / dstWidth keeps every sample below the
		/// last source index, so k + 1 and l + 1 stay in range. For example, srcWidth 3 to dstWidth
		/// 4 samples x = 0, 0.5, 1 and 1.5.
		/// </summary>
		unsafe static byte[,] Powiekszenie(byte[,] src, int srcWidth, int srcHeight, int dstWidth, int dstHeight)
		{
			byte[,] dst = new byte[dstHeight, dstWidth];

			float a = (float)(srcWidth - 1) / dstWidth;
			float b = (float)(srcHeight - 1) / dstHeight;

			for (int i = 0; i < dstHeight; ++i)
			{
				float y = i * b;

				int l = (int)y;
				float v = y - l;

				fixed (byte* ptr1 = &src[l, 0], ptr2 = &src[l + 1, 0], ptr3 = &dst[i, 0])
				for (int j = 0; j < dstWidth; ++j)
				{
					float x = j * a;
	
					int k = (int)x;
					float u = x - k;

					float value = ptr1[k] * (1f - u) * (1f - v);
					value += ptr1[k + 1] * u * (1f - v);
					value += ptr2[k] * (1f - u) * v;
					value += ptr2[k + 1] * u * v;
  
					ptr3[j] = (byte)(value < 0f ? 0f : value > 255f ? 255f : value);
				}
			}

			return dst;
		}

		static unsafe void InsertionSort(byte* buffer, int size)
		{
			for (int i = 1; i < size; i++)
			{
				int j = i - 1;

				byte v = buffer[i];

				while (j >= 0 && v < buffer[j])
				{
					buffer[j + 1] = buffer[j];
					j--;
				}
				buffer[j + 1] = v;
			}
		}

		/// <summary>
		/// One-dimensional resampling with a sinc kernel cut to one lobe (|t| &lt; 1). For each
		/// output value the tap weights are normalised to sum to 1.
		/// </summary>
		static void Resample(float[] source, int src_len, float[] result, int dest_len)
		{
			float support = 1f;
			float scale = (float)dest_len / (float)src_len;

			// A shrinking kernel takes up to src_len taps, more than dest_len.
			float[] weights = new float[Math.Max(dest_len, src_len)];

			int counter, l;
			float sum;

			// When shrinking, the taps are spread over more source pixels, and 0.85 widens them
			// further. Scale 0.5 gives width 0.425 and a half-window of about 2.35 source pixels.
			float width = Math.Min(scale, 1f)*support*(0.85f);
			float width_normalizer = support/width;

			if (width_normalizer <= 0.5f)
			{
				width_normalizer = 0.5f;
				width = 1f;
			}
	

			for (int i = 0; i < dest_len; i++)
			{
				float center = (float)i / scale;

				// Calculate the starting and ending pixel in the source range that
				// contributes to the destination pixel.

				float left = Math.Max(center - width_normalizer, 0f);
				float right = Math.Min(center + width_normalizer, (float)src_len);

				// Get the total range we'll be using. This includes all source
				// intensities that will contribute to the destination pixel.

				sum = 0f;
		
				counter = (int)(right - left + 0.5f);
				// x starts at the signed distance from the rounded centre to the first tap. For
				// scale 0.5 and i = 3: centre 6, left 3.65, right 8.35, counter 5 and x = -2, so
				// the taps fall on source pixels 4 to 8 with t running from -0.85 to 0.85.
				float x = (int)(left + 0.5f) - (int)(center + 0.5f);

				// Plot out the equation for displaying this range.

				for (l = 0; l < counter; l++, x++)
				{
					float t = x * width;
					if (t == 0f)
						weights[l] = 1f;
					else if (t > -support && t < support)
					{
						float angle = t * (float)Math.PI / support;
						weights[l] = (float)(Math.Sin(angle) / angle);
					}
					else
						weights[l] = 0f;
					sum += weights[l];
				}

				// Normalize ourselves. We need to guarantee that the contribution
				// for our range totals out to about 1. Any more or less and we'll
				// have the possibility of getting darker fringing or blurring in
				// our destination image because we're not distributing the correct
				// intensities

				if (sum != 0f && sum != 1f)
				{
					for (int j = 0; j < counter; j++)
						weights[j] /= sum;
				}
  
			
				result[i] = 0;

		
				// Compute the final value
				for (int j = 0; j < counter; j++)
				{
					// Tap j reads the source pixel nearest left + j, matching the offset x used
					// for its weight.
					result[i] += source[(int)(left + j + 0.5f)] * weights[j];
				}
	
			}
		}

		/// <summary>
		/// Scales by dstWidth / sizeX in both directions, so the height follows src's aspect ratio
		/// rather than dstHeight. Rows are resampled into buf first, then each column of buf; dst
		/// keeps one spare row and column that remain 0.
		/// </summary>
		static byte[,] Pomniejszenie2(byte[,] src, int sizeX, int sizeY, int dstWidth, int dstHeight)
		{
			float c = (float)dstWidth / (float)sizeX;

			int w = (int)(sizeX * c + 0.5f);
			int h = (int)(sizeY * c + 0.5f);

			byte[,] dst = new byte[h + 1, w + 1];
			byte[,] buf = new byte[sizeY, w + 1];
			float[] tmp1 = new float[Math.Max(sizeX, sizeY)];
			float[] tmp2 = new float[Math.Max(w, h)];

			for (int i = 0; i < sizeY; i++)
			{
				for (int j = 0; j < sizeX; j++)
				{
					tmp1[j] = src[i, j];
				}

				Resample(tmp1, sizeX, tmp2, w);

				for (int j = 0; j < w; j++)
				{
					buf[i, j] = (byte)tmp2[j];
				}
			}

			for (int i = 0; i < w; i++)
			{
				for (int j = 0; j < sizeY; j++)
				{
					tmp1[j] = buf[j, i];
				}

				Resample(tmp1, sizeY, tmp2, h);

				for (int j = 0; j < h; j++)
				{
					dst[j, i] = (byte)tmp2[j];
				}
			}
		
			return dst;
		}

		/// <summary>
		/// Area-averaging reduction. Each destination pixel covers the source span [a1, a2) x [a3,
		/// a4): partly covered edge rows and columns count by their covered fraction, inner pixels
		/// count fully, and corners count by the product of both fractions.
		/// </summary>
		unsafe static byte[,] Pomniejszenie(byte[,] src, int srcWidth, int srcHeight, int dstWidth, int dstHeight)
		{
			byte[,] dst = new byte[dstHeight, dstWidth];

			for (int i = 0; i < dstHeight; ++i)
			{
				float a1 = (float)(i * srcHeight) / (float)dstHeight;
				int yBeg = (int) a1;
				float lyBeg = 1.0f - (a1 - yBeg);

				float a2 = (float) ((i + 1) * srcHeight) / (float) dstHeight;
				// The small epsilon stops an exact integer end such as 5.0 from selecting the next
				// row, which has no coverage. For srcWidth 10 to dstWidth 4 at j = 1, the span is
				// 2.5 to 5.0: column 2 weighs 0.5 and columns 3 and 4 weigh 1.
				int yEnd = (int)(a2 - 0.00001);
				float lyEnd = a2 - yEnd;

				fixed (byte* ptr = &dst[i, 0])
				for (int j = 0; j < dstWidth; ++j)
				{
					float a3 = (float)(j * srcWidth) / (float)dstWidth;
					int xBeg = (int)a3;
					float lxBeg = (1.0f - (a3 - xBeg));

					float a4 = (float) ((j + 1) * srcWidth) / (float) dstWidth;
					int xEnd = (int)(a4 - 0.00001);
					float lxEnd = a4 - xEnd;

					float value = 0f;
					float div = 0f;

					for (int y = yBeg + 1; y < yEnd; y++)
					{
						value += src[y, xBeg] * lxBeg;
						div += lxBeg;
					}

					for (int y = yBeg + 1; y < yEnd; y++)
					{
						value += src[y, xEnd] * lxEnd;
						div += lxEnd;
					}

					fixed (byte* ptr1 = &src[yBeg, 0])
					for (int x = xBeg + 1; x < xEnd; x++)
					{
						value += ptr1[x] * lyBeg;
						div += lyBeg;
					}

					fixed (byte* ptr1 = &src[yEnd, 0])
					for (int x = xBeg + 1; x < xEnd; x++)
					{
						value += ptr1[x] * lyEnd;
						div += lyEnd;
					}

					for (int y = yBeg + 1; y < yEnd; y++)
					fixed (byte* ptr1 = &src[y, 0])
					for (int x = xBeg + 1; x < xEnd; x++)
					{
						value += ptr1[x];
						div++;
					}

					value += src[yBeg, xBeg] * (lyBeg * lxBeg);
					value += src[yBeg, xEnd] * (lyBeg * lxEnd);
					value += src[yEnd, xBeg] * (lyEnd * lxBeg);
					value += src[yEnd, xEnd] * (lyEnd * lxEnd);

					div += lyBeg * lxBeg;
					div += lyBeg * lxEnd;
					div += lyEnd * lxBeg;
					div += lyEnd * lxEnd;
					
					// div is the total covered area, so the result is the weighted mean rounded to
					// the nearest value.
					ptr[j] = (byte)(value / div + 0.5f);
				}
			}

			return dst;
		}

		public static Bitmap GetImage(Bitmap srcBitmap, Configuration config, bool sharpen)
		{
			// The destination size comes from config.GetRectangle, and .Value throws if that
			// returns null.
			Rectangle rect = config.GetRectangle(srcBitmap.Width, srcBitmap.Height).Value;
			float strength = 1f;

			Rectangle wmRect = new Rectangle();

			GraphicsUnit unit = GraphicsUnit.Pixel;
			// Locking both bitmaps as 24bpp RGB gives the workers a fixed 3-byte pixel layout,
			// whatever the source's own format.
			BitmapData srcData = srcBitmap.LockBits(Rectangle.Round(srcBitmap.GetBounds(ref unit)),
				ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			Bitmap dst = new Bitmap(rect.Width, rect.Height, PixelFormat.Format24bppRgb);
			unit = GraphicsUnit.Pixel;
			BitmapData dstData = dst.LockBits(Rectangle.Round(dst.GetBounds(ref unit)),
				ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			BitmapData wmData = null;

			// Each thread calls Convert with its own index (0, 1 or 2), no watermark data and a
			// fixed strength of 1.
			Thread t1 = new Thread(new ThreadStart(() => Convert(srcData, dstData, rect, 0, strength, wmData, wmRect, 0, 0, 0, sharpen)));
			Thread t2 = new Thread(new ThreadStart(() => Convert(srcData, dstData, rect, 1, strength, wmData, wmRect, 0, 0, 0, sharpen)));
			Thread t3 = new Thread(new ThreadStart(() => Convert(srcData, dstData, rect, 2, strength, wmData, wmRect, 0, 0, 0, sharpen)));

			t1.Start();
			t2.Start();
			t3.Start();

			// All three threads must finish before UnlockBits, because the locked pixel memory is
			// valid only until then.
			t1.Join();
			t2.Join();
			t3.Join();

			srcBitmap.UnlockBits(srcData);
			dst.UnlockBits(dstData);

			return dst;
		}
	}
}
