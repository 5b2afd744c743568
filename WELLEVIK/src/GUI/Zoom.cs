/*
 * Keeps an ascending ladder of zoom factors and the current Position on it. The ladder steps down
 * from Maximum by factors of 1.5 until it reaches Window/2.67, and the fit-to-window factor is
 * added when it falls between steps. UpdateSize must run before the other methods, since it builds
 * the array they index. UpdateScale, SetNativeScale and SetWindowScale then move Position and
 * raise ScaleChanged through Changed.
 */
using System;
using System.Drawing;

namespace WELLEVIK.GUI
{
	public static class Zoom
	{
		/// <summary>
		/// Maximum is 1.5 to the fourth power, so four divisions by 1.5 reach exactly 1, the native
		/// scale.
		/// </summary>
		public const float Maximum = 5.0625F;
		public static float Minimum
		{
			get
			{
				float x;

				// Uses the same division loop as UpdateSize, stopping at the first step not above
				// Window/2.67.
				for (x = Maximum; x > Window / 2.67F; x /= 1.5F) { }
				return x;
			}
		}
		public static int Position { get; private set; }
		public static int WindowPosition { get; private set; }
		public static int NativePosition { get; private set; }

		/// <summary>
		/// Largest factor that fits the whole bitmap in the client area, capped at 1; a 400x300
		/// client and an 800x1200 bitmap give min(0.5, 0.25) = 0.25.
		/// </summary>
		public static float Window
		{
			get
			{
				float e, f;

				e = _ClientSize.Width;
				f = _ClientSize.Height;
				e /= _BitmapSize.Width;
				f /= _BitmapSize.Height;
				f = ( e < f ? e : f );
				if ( f > 1 ) f = 1;
				return f;
			}
		}
		public static bool IsWindow { get { return ( Position == WindowPosition ); } }

		public static int Count { get; private set; }
		public static float Scale { get; private set; }
		private static float[] _Scales = null;
		private static Size _ClientSize = new Size(1, 1);
		private static Size _BitmapSize = new Size(1, 1);

		public static event EventHandler ScaleChanged;
		public static event EventHandler SizeChanged;

		public static void Changed()
		{
			if ( ScaleChanged != null ) ScaleChanged(null,null);
		}

		public static void UpdateSize(Size bitmapSize, Size clientSize)
		{
			if ( clientSize.Width < 0 || clientSize.Height < 0 ) clientSize = new Size(100, 100);

			// Read before the sizes change, so a view fitted to the old window is refitted to the
			// new one at the end.
			bool wasWindow = IsWindow;

			_BitmapSize = bitmapSize;
			_ClientSize = clientSize;

			float x = Maximum;
			float y = Window / 2.67F;
			// This first pass only counts steps; the 2 covers the top step plus a slot for an
			// inserted Window factor, which is dropped when Window equals a step or is 1.
			int i = 2;
			if ( Window < 1 )
			{
				if ( Math.Abs(x - Window) < 0.00001 ) i--;
				while ( x > y )
				{
					x /= 1.5F;
					i++;
					if ( Math.Abs(x - Window) < 0.00001 ) i--;
				}
			}
			else
			{
				i--;
				while ( x > y )
				{
					x /= 1.5F;
					i++;
				}
			}

			_Scales = new float[i];
			Count = i;

			x = Maximum;
			y = Window / 2.67F;
			// The array is filled from its top index down, so _Scales ends in ascending order.
			_Scales[--i] = x;
			if ( Window < 1 )
			{
				bool window = false;

				if ( Math.Abs(x - Window) < 0.00001 )
				{
					WindowPosition = i;
					window = true;
				}
				if ( Math.Abs(x - 1) < 0.00001 ) NativePosition = i;

				while ( x > y )
				{
					x /= 1.5F;
					if ( Math.Abs(x - Window) < 0.00001 )
					{
						// x goes into the next index down.
						WindowPosition = i - 1;
						window = true;
					}
					// Window lies strictly between this step and the one above, so it is inserted
					// between them and becomes WindowPosition.
					if ( !window && x * 1.5F > Window && x < Window )
					{
						_Scales[--i] = Window;
						WindowPosition = i;
					}
					_Scales[--i] = x;
					if ( Math.Abs(x - 1) < 0.00001 ) NativePosition = i;
				}
			}
			else
			{
				while ( x > y )
				{
					x /= 1.5F;
					_Scales[--i] = x;
				}
				// With Window at 1 the ladder holds only Maximum and its divisions, so 1 is four
				// steps below the top; a Count of 8 puts it at index 3.
				NativePosition = Count - 5;
				WindowPosition = Count - 5;
			}

			// A shorter ladder takes a position past its end back to its top step.
			if ( Position >= Count ) { Position = Count - 1; Scale = _Scales[Position]; }

			if ( SizeChanged != null ) SizeChanged(null,null);

			if ( wasWindow ) SetWindowScale();

			else Changed();
		}
		/// <summary>
		/// A positive delta moves one step up and any other delta one step down, and the move stops
		/// at either end of the ladder.
		/// </summary>
		public static void UpdateScale(int delta)
		{
			if ( delta > 0 )
			{
				if ( Position < Count - 1 ) Position++;
			}
			else
			{
				if ( Position > 0 ) Position--;
			}
			Scale = _Scales[Position];
			Changed();
		}
		public static void SetNativeScale()
		{
			Position = NativePosition;
			Scale = _Scales[Position];
			Changed();
		}
		public static void SetWindowScale()
		{
			Position = WindowPosition;
			Scale = _Scales[Position];
			Changed();
		}
	}
}
