/*
 * Offers four preset JPEG qualities or a free value from 1 to 100, plus an sRGB conversion box,
 * and keeps the result in two static fields that outlive the dialog. The combo box and the number
 * box are kept in step, so the number box always holds the quality that ShowDialog stores on OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// JPEG save options: quality (Best, High, Medium, Low or another value) and conversion to sRGB.
	/// The choice is kept for the next quick save.
	/// </summary>
	public class SaveJpegImage : XtraForm
	{
		/// <summary>
		/// Set only by ShowDialog on OK, so each opening starts from the last accepted choice; 90
		/// matches the High preset.
		/// </summary>
		public static int Quality = 90;
		public static bool ConvertProfile;

		/// <summary>
		/// In the same order as the first four combo entries; index 4 (Other) has no entry here.
		/// </summary>
		private static readonly int[] _Qualities = { 100, 90, 75, 50 };

		private readonly ComboBox _Quality = new ComboBox();
		private readonly NumericUpDown _Other = new NumericUpDown();
		private readonly CheckBox _Convert = new CheckBox();

		private SaveJpegImage()
		{
			Text = "JPEG";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(280, 130);

			Label label = new Label();
			label.SetBounds(12, 15, 256, 20);
			label.Text = Language.Current.ImageQualityLabel;
			_Quality.SetBounds(12, 36, 180, 21);
			_Quality.DropDownStyle = ComboBoxStyle.DropDownList;
			_Quality.Items.AddRange(new object[] { Language.Current.BestQualityLabel, Language.Current.HighQualityLabel, Language.Current.MediumQualityLabel, Language.Current.LowQualityLabel, Language.Current.OtherQualityLabel });
			_Other.SetBounds(200, 36, 68, 21);
			_Other.Minimum = 1;
			_Other.Maximum = 100;
			// Clamped because NumericUpDown rejects values outside Minimum..Maximum; e.g. a stored
			// 0 shows as 1.
			_Other.Value = Math.Max(1, Math.Min(100, Quality));
			int index = Array.IndexOf(_Qualities, Quality);
			// A stored value that is not a preset selects Other: e.g. 85 gives IndexOf -1, so
			// index 4 is selected with 85 in the enabled number box; 75 gives index 2, Medium.
			_Quality.SelectedIndex = index >= 0 ? index : 4;
			_Other.Enabled = index < 0;
			_Quality.SelectedIndexChanged += (s, e) =>
			{
				_Other.Enabled = _Quality.SelectedIndex == 4;
				// Picking a preset copies its value into the number box, which is what ShowDialog
				// reads, so the preset replaces any value typed earlier.
				if (_Quality.SelectedIndex < 4)
					_Other.Value = _Qualities[_Quality.SelectedIndex];
			};
			_Convert.SetBounds(12, 66, 256, 20);
			_Convert.Text = Language.Current.ConvertToSRGBLabel;
			_Convert.Checked = ConvertProfile;

			Button ok = new Button();
			ok.SetBounds(112, 96, 75, 26);
			ok.Text = Language.Current.OKLabel;
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.SetBounds(193, 96, 75, 26);
			cancel.Text = Language.Current.CancelLabel;
			cancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { label, _Quality, _Other, _Convert, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Asks for the options; false on Cancel, which keeps the previous ones.
		/// </summary>
		public static new bool ShowDialog()
		{
			using (SaveJpegImage dialog = new SaveJpegImage())
			{
				if (dialog.ShowDialog(Static.MainForm) != DialogResult.OK)
					return false;
				Quality = (int)dialog._Other.Value;
				ConvertProfile = dialog._Convert.Checked;
				return true;
			}
		}
	}
}
