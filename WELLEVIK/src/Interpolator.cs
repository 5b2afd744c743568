using System;
using System.Collections.Generic;
using System.Drawing;

namespace WELLEVIK
{
    /// <summary>
    /// Tone-curve interpolation: a natural cubic spline through curve points given on the unit square,
    /// evaluated on a target rectangle (0..65535 for the 16-bit curve tables). The output is clamped to the
    /// rectangle, and inputs left of the first or right of the last point take that point's value.
    /// </summary>
    public class Interpolator
    {
        private readonly double[] _X;
        private readonly double[] _Y;
        private readonly double[] _M;
        private readonly Rectangle _Rect;
        private readonly bool _Linear;

        /// <summary>
        /// With linear set, the points are joined by straight lines instead of the spline.
        /// </summary>
        public Interpolator(List<PointC> points, Rectangle rect, bool linear)
        {
            List<PointC> sorted = new List<PointC>(points);
            sorted.Sort((a, b) => a.X.CompareTo(b.X));
            int n = sorted.Count;
            _X = new double[n];
            _Y = new double[n];
            for (int i = 0; i < n; i++)
            {
                _X[i] = rect.X + sorted[i].X * rect.Width;
                _Y[i] = rect.Y + sorted[i].Y * rect.Height;
            }
            _Rect = rect;
            _Linear = linear;
            _M = new double[n];

            if (n < 3 || linear)
                return;

            // Second derivatives of the natural spline (zero at both ends), by the tridiagonal algorithm.
            double[] u = new double[n];
            for (int i = 1; i < n - 1; i++)
            {
                double sig = (_X[i] - _X[i - 1]) / (_X[i + 1] - _X[i - 1]);
                double p = sig * _M[i - 1] + 2;
                _M[i] = (sig - 1) / p;
                u[i] = (_Y[i + 1] - _Y[i]) / (_X[i + 1] - _X[i]) - (_Y[i] - _Y[i - 1]) / (_X[i] - _X[i - 1]);
                u[i] = (6 * u[i] / (_X[i + 1] - _X[i - 1]) - sig * u[i - 1]) / p;
            }
            for (int k = n - 2; k >= 0; k--)
                _M[k] = _M[k] * _M[k + 1] + u[k];
        }

        /// <summary>
        /// The point of the curve at x, in the rectangle's coordinates.
        /// </summary>
        public PointF Interpolate(int x)
        {
            int n = _X.Length;
            double y;
            if (n == 0)
                y = x;
            else if (x <= _X[0])
                y = _Y[0];
            else if (x >= _X[n - 1])
                y = _Y[n - 1];
            else
            {
                int hi = 1;
                while (_X[hi] < x)
                    hi++;
                int lo = hi - 1;
                double h = _X[hi] - _X[lo];
                double a = (_X[hi] - x) / h;
                double b = 1 - a;
                y = a * _Y[lo] + b * _Y[hi];
                if (!_Linear)
                    y += ((a * a * a - a) * _M[lo] + (b * b * b - b) * _M[hi]) * h * h / 6;
            }
            y = Math.Max(_Rect.Top, Math.Min(_Rect.Bottom, y));
            return new PointF(x, (float)y);
        }
    }
}
