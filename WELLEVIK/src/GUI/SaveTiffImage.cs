using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// TIFF save options: 8 or 16 bits per channel and conversion to sRGB. The choice is kept for the
	/// next quick save.
	/// </summary>
	public class SaveTiffImage : XtraForm
	{
		public static bool Tiff16 = true;
		public static bool ConvertProfile;

		private readonly RadioButton _Tiff8 = new RadioButton();
		private readonly RadioButton _Tiff16 = new RadioButton();
		private readonly CheckBox _Convert = new CheckBox();

		private SaveTiffImage()
		{
			Text = "TIFF";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 130);

			_Tiff8.SetBounds(12, 12, 236, 20);
			_Tiff8.Text = "TIFF 8 bit";
			_Tiff16.SetBounds(12, 36, 236, 20);
			_Tiff16.Text = "TIFF 16 bit";
			_Convert.SetBounds(12, 64, 236, 20);
			_Convert.Text = Language.Current.ConvertToSRGBLabel;
			_Tiff16.Checked = Tiff16;
			_Tiff8.Checked = !Tiff16;
			_Convert.Checked = ConvertProfile;

			Button ok = new Button();
			ok.SetBounds(92, 96, 75, 26);
			ok.Text = Language.Current.OKLabel;
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.SetBounds(173, 96, 75, 26);
			cancel.Text = Language.Current.CancelLabel;
			cancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { _Tiff8, _Tiff16, _Convert, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Asks for the options; false on Cancel, which keeps the previous ones.
		/// </summary>
		public static new bool ShowDialog()
		{
			using (SaveTiffImage dialog = new SaveTiffImage())
			{
				if (dialog.ShowDialog(Static.MainForm) != DialogResult.OK)
					return false;
				Tiff16 = dialog._Tiff16.Checked;
				ConvertProfile = dialog._Convert.Checked;
				return true;
			}
		}
	}
}
