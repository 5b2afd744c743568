using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace WELLEVIK
{
	public class ResamplingService
	{
		// contributor entry for a given destination pixel
		internal struct Contributor
		{
			public int pixel;
			public double weight;
		}

		// list of source pixels that contribute to a given destination pixel
		internal struct ContributorEntry
		{
			public int n;
			public Contributor[] p;
			public double wsum;
		}

		/// <summary>
		/// Размер buffer должен  быть не  меньше  360  + 5*Parameters.DefaultParameters.VignetteMax.
		/// </summary>

		static float[]				_Buffer = new float[1024];
		static float[]				_Input = new float[1024];
		static System.Drawing.PointF[]	_Points = new System.Drawing.PointF[1024];
		static System.Drawing.PointF[]	_TmpBuffer = new System.Drawing.PointF[1024];

		/// <summary>
		/// Горизонтальное  масштабирование  от  iWidth  к  nWidth,  результат  записывается в buffer.
		/// </summary>
		/// <param name="iWidth">Исходная  ширина.</param>
		/// <param name="nWidth">Конечная  ширина.</param>

		private static void _Resample(int iWidth, int nWidth)
		{
			// Turns the n control values into nWidth output samples with a raised-cosine weight;
			// indices wrap around, because the hue range is circular.
			if (_Input == null || _Input.Length == 0 || nWidth <= 1)
				return;

			int srcWidth = iWidth;

			double cScale = (double)nWidth / (double)srcWidth;

			ContributorEntry[] contrib = new ContributorEntry[nWidth];      // new out_width-element array
			double center, left, right;                           // filter calculation variables
			double weight;                                          // filter calculation variables

			double fscale;
			double wsum;

			double center_offset;

			// loop through destination columns, row by row (for each row)
			for (int x = 0; x < nWidth; x++)
			{
				contrib[x].n = 0;
				// Four slots are enough: the window floor(c-1)..ceil(c+1) with |offset|<=1 admits
				// at most four taps.
				contrib[x].p = new Contributor[4];
				contrib[x].wsum = 0.0;

				center = ((double)x + 0.5) / cScale; // calc center location of destination pixel

				left = Math.Floor(center - 1.0);
				right = Math.Ceiling(center + 1.0);

				// loop source pixels that are within contribution range	
				for (int j = (int) left; j <= right; j++)
				{
					center_offset = center - j - 0.5;

					if (center_offset < -1.0 || center_offset > 1.0)
						continue;

					// calc weight of contribution
					weight = (Math.Cos(center_offset * Math.PI) + 1.0) / 2.0;

					int pixel = j;

					if (j < 0)
						pixel = srcWidth - 1;
					else if (j >= srcWidth)
						pixel = 0;

					contrib[x].p[contrib[x].n].pixel = pixel;
					contrib[x].p[contrib[x].n].weight = weight;
					contrib[x].wsum += weight;	//сумма весов вкладчиков (желательно, чтобы было 1)
					//текущее число вкладчиков для х-го пикселя результата
					contrib[x].n++;
				}
			}
		
			// normalize & clip output buffer
			for (int x = 0; x < nWidth; x++)			// loop through destination row (all columns)
			{
				wsum = 0.0;

				for (int j = 0; j < contrib[x].n; j++)
				{
					wsum += _Input[contrib[x].p[j].pixel] * contrib[x].p[j].weight;
				}				

				fscale = contrib[x].wsum == 0 ? 0 : wsum / contrib[x].wsum;

				// Shifts the output left by about half an input step so that samples line up with
				// the centres of the input points.
				int index = x - nWidth / (srcWidth * 2);
				if (index < 0)
					index += nWidth;

				_Buffer[index] = (float)fscale;
			}
		}

		/// <summary>
		/// Аппроксимация контура конечным количеством точек.
		/// </summary>
		/// <param name="points">Точки из LCH.</param>
		private static int UpdateTmpBuffer(List<PointLCH> points)
		{
			// Turns each curve point into a triangle: zero at X-radius, its Y at X, zero at
			// X+radius. A Y of 0 is stored as 0.1 so the peak is not treated as a base point.
			int count = 0;

			if (points.Count == 0
				|| points[points.Count - 1].X <= 359)
				_TmpBuffer[count++] = new System.Drawing.Point(0, 0);

			for (int i = 0; i < points.Count; i++)
			{
				int radius = points[i].Radius + 1;
				// Maps the radius from 0..100 (+1) onto half-widths of up to 180 degrees; example:
				// radius 50 gives 51*180/101 = 90.
				radius = radius * 180 / 101;

				int x1 = points[i].X - radius;
				// When the first triangle begins below zero, it overwrites the leading (0,0)
				// point, if there is one.
				if (i == 0 && x1 < 0 && count > 0) 
					count--;

				int x2 = points[i].X;
				int x3 = points[i].X + radius;

				_TmpBuffer[count++] = new System.Drawing.PointF(x1, 0);

				_TmpBuffer[count++] = new System.Drawing.PointF(x2, points[i].Y == 0 ? 0.1f : points[i].Y);
				_TmpBuffer[count++] = new System.Drawing.PointF(x3, 0);
			}

			return count;
		}

		/// <summary>
		/// Ресемплинг.
		/// </summary>
		public static void Resample(List<PointLCH> points, float[] output)
		{
			// Produces 360 hue values from the curve points and writes them to output.
			int nInput = UpdateTmpBuffer(points);
			const int nOutput = 360;

			int i, j, n;


			// копируем все точки трижды по разным интервалам
			for (i = 1; i < 3; i++)
			{
				for (j = 0; j < nInput; j++)
				{
					_TmpBuffer[i * nInput + j] = new System.Drawing.PointF(
						_TmpBuffer[j].X + i * nOutput, _TmpBuffer[j].Y);
				}
			}

			if (nInput > 4)
			{
				n = 0;

				for (i = 0; i < nInput * 3; i++)
				{
					// Where the X values overlap, out-of-order points are merged or skipped so the
					// point sequence increases.
					if (_TmpBuffer[i].X > _TmpBuffer[i + 1].X)
					{
						if (_TmpBuffer[i + 1].Y == 0 && _TmpBuffer[i + 2].Y == 0 &&
							(_TmpBuffer[i + 0].X % nOutput) >(_TmpBuffer[i + 1].X % nOutput))
							_TmpBuffer[i + 1].X = _TmpBuffer[i + 0].X;
						else i++;					
					}
					else if (_TmpBuffer[i].X < _TmpBuffer[i + 1].X)
						_Points[n++] = _TmpBuffer[i];
				}

				nInput = n;
			}
			else
			{
				for (n = 0; n < nInput; n++)
					_Points[n] = _TmpBuffer[n];
			}

			// Подготовка буфера для ресемплинга
			for (j = 0; j < nInput; j++)
			{
				_Input[j] = _Points[j].Y;
			}

			// ресэмплинг границ 
			_Resample(nInput, nOutput);

			// Заполнение конечного массива
			for (i = 0; i < nOutput; i++)
			{
				// Int32.MinValue marks an entry that has not been written, so the first writer of
				// an in-range cell is not overwritten.
				output[i] = Int32.MinValue;
			}

			float ascale = (float)nOutput / (float)nInput;

			for (i = 0; i < nInput; i++)
			{
				int xBeg = (int)_Points[i].X;
				int xEnd = (i + 1 < nInput) ? (int)_Points[i + 1].X : nOutput;

				float lascale = ascale / (xEnd - xBeg);

				for (j = xBeg; j < xEnd; j++)
				{
					float a = lascale * (j - xBeg) + ascale * i;
					int xPosi = (int)a;
					int xPosi1 = (xPosi + 1 < nOutput) ? xPosi + 1 : 0;

					float lxPosi1 = a - xPosi;
					float lxPosi = 1f - lxPosi1;

					if (nInput > 4)
					{
						// Only the middle copy (360..719) is written, shifted back to 0..359.
						if (j < nOutput || j >= nOutput * 2)
							continue;

						output[j - nOutput] = lxPosi * _Buffer[xPosi] + lxPosi1 * _Buffer[xPosi1];
					}
					else
					{
						int n1 = j;
						
						if (n1 < 0)
						{
							n1 += nOutput;
							output[n1] = lxPosi * _Buffer[xPosi] + lxPosi1 * _Buffer[xPosi1];
						}
						else if (n1 >= nOutput)
						{
							n1 -= nOutput;
							output[n1] = lxPosi * _Buffer[xPosi] + lxPosi1 * _Buffer[xPosi1];
						}
						else if (output[n1] == Int32.MinValue)
						{
							output[n1] = lxPosi * _Buffer[xPosi] + lxPosi1 * _Buffer[xPosi1];
						}
					}
				}
			}
		}
	}
}
