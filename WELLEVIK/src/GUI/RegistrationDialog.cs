/*
 * A fixed, topmost dialog with two text boxes whose OK button stays disabled until both hold
 * something other than spaces. Show opens it over the main form and returns the two trimmed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Asks for the user name and the licence key.
	/// </summary>
	public class RegistrationDialog : XtraForm
	{
		private readonly TextBox _UserName = new TextBox();
		private readonly TextBox _LicenseKey = new TextBox();

		private RegistrationDialog()
		{
			Text = Language.Current.RegistrationLabel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
			ClientSize = new Size(340, 150);

			Label userName = new Label();
			userName.SetBounds(12, 12, 316, 18);
			userName.Text = Language.Current.UserNameLabel;
			_UserName.SetBounds(12, 32, 316, 20);
			Label licenseKey = new Label();
			licenseKey.SetBounds(12, 60, 316, 18);
			licenseKey.Text = Language.Current.LicenseKeyLabel;
			_LicenseKey.SetBounds(12, 80, 316, 20);

			Button ok = new Button();
			ok.SetBounds(172, 114, 75, 26);
			ok.Text = Language.Current.OKLabel;
			ok.DialogResult = DialogResult.OK;
			ok.Enabled = false;
			// Runs on every edit of either box; e.g. a user name of "  " keeps OK disabled because
			// it trims to nothing.
			EventHandler changed = (s, e) => ok.Enabled = _UserName.Text.Trim().Length > 0 && _LicenseKey.Text.Trim().Length > 0;
			_UserName.TextChanged += changed;
			_LicenseKey.TextChanged += changed;
			Button cancel = new Button();
			cancel.SetBounds(253, 114, 75, 26);
			cancel.Text = Language.Current.CancelLabel;
			cancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { userName, _UserName, licenseKey, _LicenseKey, ok, cancel });
			// Enter and Escape map to OK and Cancel; while OK is disabled, Enter does not close
			// the dialog.
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Returns the user name (Key) and the licence key as typed (Value), or null on Cancel.
		/// </summary>
		public static new KeyValuePair<string, string>? Show()
		{
			// The text is read before the using block disposes the dialog.
			using (RegistrationDialog dialog = new RegistrationDialog())
			{
				if (dialog.ShowDialog(Static.MainForm) != DialogResult.OK)
					return null;
				return new KeyValuePair<string, string>(dialog._UserName.Text.Trim(), dialog._LicenseKey.Text.Trim());
			}
		}
	}
}
