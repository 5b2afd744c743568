/*
 * Builds a fixed-size, centred about dialog in code. It has one label and one OK button that
 * serves as both the accept and the cancel button, so Enter and Escape both close it with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// About box: program name, version, registered user and copyright.
	/// </summary>
	public class About : XtraForm
	{
		public About()
		{
			Text = Language.Current.AboutLabel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 150);

			Label label = new Label();
			label.SetBounds(12, 12, 296, 90);
			label.Text = Program.Name + " " + GetType().Assembly.GetName().Version.ToString(3) + Environment.NewLine + Environment.NewLine
				+ (String.IsNullOrEmpty(Program.User) ? "" : Language.Current.RegisteredToText + " " + Program.User + Environment.NewLine)
				+ "Copyright © 2012 Jan Kowalczyk";

			Button ok = new Button();
			ok.SetBounds(233, 114, 75, 26);
			ok.Text = Language.Current.OKLabel;
			ok.DialogResult = DialogResult.OK;
			Controls.AddRange(new Control[] { label, ok });
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
