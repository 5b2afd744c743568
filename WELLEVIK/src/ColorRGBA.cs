/*
 * Byte-channel colour with hue helpers working on the 0 to 255 range. GetH computes only the hue,
 * truncated to whole degrees, while FromHsv takes saturation and value as percentages, runs a
 * six-sector formula in floats and scales each channel back by 255.
 */
using System;

namespace WELLEVIK
{
    public struct ColorRGBA
    {
        public byte R; public byte G; public byte B;

        public ColorRGBA(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public static int GetH(int r, int g, int b)
        {
            float h;

            // delta is a float so the divisions below keep their fraction; e.g. (255, 128, 0)
            // gives 128 / 255 = 0.502, times 60 is 30.1, returned as 30.
            int min = Math.Min(Math.Min(r, g), b);
            int max = Math.Max(Math.Max(r, g), b);
            float delta = max - min;

            // Greys and black have no hue and return 0.
            if (max == 0 || delta == 0)
                h = 0;
            else if (r == max)
                h = (g - b) / delta;
            else if (g == max)
                h = 2 + (b - r) / delta;
            else //b
                h = 4 + (r - g) / delta;

            h *= 60;
            // Negative results come only from the red branch and lie above -60, so after wrapping
            // the hue stays below 360.
            if (h < 0)
                h += 360;

            return (int)h;
        }

        public static ColorRGBA FromHsv(int Hue, int Saturation, int Value)
        {
            float R = 0, G = 0, B = 0;
            float H = Hue % 360;
            // Saturation and Value are percentages, so 100 means full.
            float S = Saturation / 100.0f;
            var V = Value / 100.0f;
            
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
            // The casts truncate rather than round: Hue 0, Saturation 100, Value 50 gives R 0.5
            // times 255 = 127.5, stored as 127.
            return new ColorRGBA((byte)(R * 255), (byte)(G * 255), (byte)(B * 255));
        }
    }
}
