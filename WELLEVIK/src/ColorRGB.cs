/*
 * Holds a colour as three float channels and converts it to and from hue, saturation and value,
 * plus a weighted brightness. Nothing here clamps the channels, but the HSV maths treats them as 0
 * to 1 and hue as degrees. GetHsv returns its three results through ref parameters, while FromHsv
 * builds a new struct from an integer hue using a six-sector switch.
 */
using System;
using System.Linq;

namespace WELLEVIK
{
    public struct ColorRGB
    {
        public float R;
        public float G;
        public float B;

        public ColorRGB(float r, float g, float b)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Two nulls count as equal and one null against a value does not; otherwise each channel
        /// must match exactly, with no tolerance.
        /// </summary>
        public static bool Equals(ColorRGB? a, ColorRGB? b)
        {
            if (a.HasValue != b.HasValue) return false;
            if (a.HasValue)
            {
                if (a.Value.R != b.Value.R) return false;
                if (a.Value.G != b.Value.G) return false;
                if (a.Value.B != b.Value.B) return false;
            }
            return true;
        }
        public float GetY() { return GetY(R, G, B); }
        /// <summary>
        /// Weighted sum with green heaviest; the weights add to 1, so a grey such as (0.5, 0.5,
        /// 0.5) gives 0.5.
        /// </summary>
        public static float GetY(float r, float g, float b)
        {
            return 0.299f * r + 0.587f * g + 0.114f * b;
        }
        public static void GetHsv(float r, float g, float b, ref float h, ref float s, ref float v)
        {
            float min = Math.Min(Math.Min(r, g), b);
            float max = Math.Max(Math.Max(r, g), b);
            v = max;
            float delta = max - min;
            // Grey or black input has no defined hue, so hue and saturation are zeroed rather than
            // dividing by a zero delta.
            if (max == 0 || delta == 0)
            {
                h = 0;
                s = 0;
            }
            else
            {
                s = Math.Min(delta / max, 1);

                // Hue is found in sixths of a turn from whichever channel is largest, then scaled
                // to degrees; e.g. (1, 0.5, 0) gives 0.5, so 30 degrees, with s 1 and v 1.
                if (r == max)
                    h = (g - b) / delta;
                else if (g == max)
                    h = 2 + (b - r) / delta;
                else
                    h = 4 + (r - g) / delta;
            }
            h *= 60;
            // Only the red branch can go negative, down to -60, which wraps into 300 to 360.
            if (h < 0)
                h += 360;

            h = h % 360;
        }

        public static ColorRGB FromHsv(int Hue, float Saturation, float Value)
        {
            var R = 0f; var G = 0f; var B = 0f;
            float H = Hue % 360;
            float S = Saturation;
            var V = Value;

            if (S == 0)
            {
                R = V;
                G = V;
                B = V;
            }
            else
            {
                float up;
                float middle;
                float down;

                // i picks the switch case and diff is the position inside that sector; e.g. Hue
                // 90, S 1, V 1 gives i 1 and diff 0.5, so R 0.5, G 1, B 0.
                float scale = H / 60.0f;
                int i = (int)Math.Floor(scale);
                float diff = scale - i;
                up = V * (1 - S);
                middle = V * (1 - S * diff);
                down = V * (1 - S * (1 - diff));
                switch (i)
                {
                    case 0:
                        R = V;
                        G = down;
                        B = up;
                        break;
                    case 1:
                        R = middle;
                        G = V;
                        B = up;
                        break;
                    case 2:
                        R = up;
                        G = V;
                        B = down;
                        break;
                    case 3:
                        R = up;
                        G = middle;
                        B = V;
                        break;
                    case 4:
                        R = down;
                        G = up;
                        B = V;
                        break;
                    case 5:
                        R = V;
                        G = up;
                        B = middle;
                        break;
                }
            }
            return new ColorRGB(R, G, B);
        }
    }
}
