using System.Drawing;

namespace WELLEVIK
{
	/// <summary>
	/// Output geometry for ImageEx.GetImage: the part of the image to keep.
	/// </summary>
	public class Configuration
	{
		/// <summary>
		/// Part to keep, in source pixels; null keeps the whole image.
		/// </summary>
		public Rectangle? Crop;

		/// <summary>
		/// The crop limited to a width x height image (the whole image when there is no crop), or
		/// null when nothing of the crop lies inside it.
		/// </summary>
		public Rectangle? GetRectangle(int width, int height)
		{
			Rectangle image = new Rectangle(0, 0, width, height);
			if (Crop == null)
				return image;
			Rectangle rect = Rectangle.Intersect(image, Crop.Value);
			if (rect.Width <= 0 || rect.Height <= 0)
				return null;
			return rect;
		}
	}
}
