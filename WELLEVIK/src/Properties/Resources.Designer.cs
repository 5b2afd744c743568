using System.Drawing;
using System.Globalization;
using System.Resources;

namespace WELLEVIK.Properties
{
	/// <summary>
	/// Images and cursors of the program, read from Resources.resx (embedded as
	/// WELLEVIK.Properties.Resources.resources), in the form the ResX designer generates.
	/// </summary>
	internal static class Resources
	{
		private static ResourceManager _ResourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (_ResourceManager == null)
					_ResourceManager = new ResourceManager("WELLEVIK.Properties.Resources", typeof(Resources).Assembly);
				return _ResourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		private static Bitmap GetBitmap(string name)
		{
			return (Bitmap)ResourceManager.GetObject(name, Culture);
		}

		private static byte[] GetBytes(string name)
		{
			return (byte[])ResourceManager.GetObject(name, Culture);
		}

		internal static Bitmap BatchG_22 { get { return GetBitmap("BatchG_22"); } }
		internal static Bitmap Batch_22 { get { return GetBitmap("Batch_22"); } }
		internal static Bitmap Copy_16 { get { return GetBitmap("Copy_16"); } }
		internal static Bitmap Crop_22 { get { return GetBitmap("Crop_22"); } }
		internal static Bitmap Delete_16 { get { return GetBitmap("Delete_16"); } }
		internal static Bitmap DockPanels_22 { get { return GetBitmap("DockPanels_22"); } }
		internal static Bitmap Export_22 { get { return GetBitmap("Export_22"); } }
		internal static Bitmap FlipH_22 { get { return GetBitmap("FlipH_22"); } }
		internal static Bitmap FlipV_22 { get { return GetBitmap("FlipV_22"); } }
		internal static Bitmap ICC_22 { get { return GetBitmap("ICC_22"); } }
		internal static Bitmap Image_16 { get { return GetBitmap("Image_16"); } }
		internal static Bitmap Info_22 { get { return GetBitmap("Info_22"); } }
		internal static Bitmap Invert_16 { get { return GetBitmap("Invert_16"); } }
		internal static Bitmap Language_22 { get { return GetBitmap("Language_22"); } }
		internal static Bitmap Mail_16 { get { return GetBitmap("Mail_16"); } }
		internal static Bitmap MonitorOff_22 { get { return GetBitmap("MonitorOff_22"); } }
		internal static Bitmap MonitorOn_22 { get { return GetBitmap("MonitorOn_22"); } }
		internal static Bitmap New_16 { get { return GetBitmap("New_16"); } }
		internal static Bitmap Next_22 { get { return GetBitmap("Next_22"); } }
		internal static Bitmap Open_22 { get { return GetBitmap("Open_22"); } }
		internal static Bitmap PaintBrush_16 { get { return GetBitmap("PaintBrush_16"); } }
		internal static Bitmap PaintBucket_16 { get { return GetBitmap("PaintBucket_16"); } }
		internal static Bitmap Reload_16 { get { return GetBitmap("Reload_16"); } }
		internal static Bitmap RotateLeft_22 { get { return GetBitmap("RotateLeft_22"); } }
		internal static Bitmap RotateRight_22 { get { return GetBitmap("RotateRight_22"); } }
		internal static Bitmap Save_16 { get { return GetBitmap("Save_16"); } }
		internal static Bitmap Save_22 { get { return GetBitmap("Save_22"); } }
		internal static Bitmap Select_16 { get { return GetBitmap("Select_16"); } }
		internal static Bitmap Star_16 { get { return GetBitmap("Star_16"); } }
		internal static Bitmap Start_22 { get { return GetBitmap("Start_22"); } }
		internal static Bitmap Stop_22 { get { return GetBitmap("Stop_22"); } }
		internal static Bitmap Straighten_22 { get { return GetBitmap("Straighten_22"); } }

		/// <summary>
		/// Cursor files (.cur).
		/// </summary>
		internal static byte[] ColorPicker { get { return GetBytes("ColorPicker"); } }
		internal static byte[] FillToolCursor { get { return GetBytes("FillToolCursor"); } }
		internal static byte[] GenericToolCursor { get { return GetBytes("GenericToolCursor"); } }
	}
}
