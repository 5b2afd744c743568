/*
 * Shows update text in a modal dialog and returns the chosen DialogResult: Download OK, Remind
 * later Retry, Skip Ignore; Escape gives Cancel.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
  public partial class UpdateDialog : XtraForm
  {
    private UpdateDialog()
    {
      InitializeComponent();

      // Button and title labels follow the current language.
      _LanguageDataBind.DataSource = Language.CurrentDataBind;
    }

    public static DialogResult Show(string text)
    {
      using (UpdateDialog dialog = new UpdateDialog())
      {
        dialog._TextBox.Text = text;

        return dialog.ShowDialog(Static.MainForm);
      }
    }

    private void UpdateDialog_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape)
      {
        DialogResult = DialogResult.Cancel;
        Close();
      }
    }
  }
}
