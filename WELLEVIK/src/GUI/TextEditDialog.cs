/*
 * A small modal dialog with one caption and one text box. Show opens it over the main form and
 * returns null on Cancel or when the entry is blank.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Asks for one line of text (a preset name).
	/// </summary>
	public class TextEditDialog : XtraForm
	{
		private readonly TextBox _Text = new TextBox();

		private TextEditDialog(string title, string label)
		{
			Text = title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 100);

			Label caption = new Label();
			caption.SetBounds(12, 12, 276, 18);
			caption.Text = label;
			_Text.SetBounds(12, 32, 276, 20);

			Button ok = new Button();
			ok.SetBounds(132, 64, 75, 26);
			ok.Text = Language.Current.OKLabel;
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.SetBounds(213, 64, 75, 26);
			cancel.Text = Language.Current.CancelLabel;
			cancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { caption, _Text, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Returns the text typed, trimmed, or null on Cancel or when it is empty.
		/// </summary>
		public static string Show(string title, string label)
		{
			using (TextEditDialog dialog = new TextEditDialog(title, label))
			{
				// Whitespace-only text counts as empty: e.g. "   " trims to length 0 and gives
				// null, just like Cancel.
				if (dialog.ShowDialog(Static.MainForm) != DialogResult.OK || dialog._Text.Text.Trim().Length == 0)
					return null;
				// The text is read before the using block disposes the dialog.
				return dialog._Text.Text.Trim();
			}
		}
	}
}
