namespace WELLEVIK.GUI
{
	/// <summary>
	/// Last point of a mask brush stroke, in image pixels, with the image colour picked there.
	/// </summary>
	public class MaskPoint
	{
		public int X;
		public int Y;
		public readonly ColorRGB Color;

		public MaskPoint(int x, int y, ColorRGB color)
		{
			X = x;
			Y = y;
			Color = color;
		}
	}
}
