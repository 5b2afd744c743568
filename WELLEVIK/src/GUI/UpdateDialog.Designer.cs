namespace WELLEVIK.GUI
{
  partial class UpdateDialog
  {
    private System.ComponentModel.IContainer components = null;
    private DevExpress.XtraEditors.SimpleButton _SkipButton;
    private DevExpress.XtraEditors.SimpleButton _RemindButton;
    private System.Windows.Forms.BindingSource _LanguageDataBind;
    private DevExpress.XtraEditors.SimpleButton _DownloadButton;
    private DevExpress.XtraEditors.MemoEdit _TextBox;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._SkipButton = new DevExpress.XtraEditors.SimpleButton();
      this._LanguageDataBind = new System.Windows.Forms.BindingSource(this.components);
      this._RemindButton = new DevExpress.XtraEditors.SimpleButton();
      this._DownloadButton = new DevExpress.XtraEditors.SimpleButton();
      this._TextBox = new DevExpress.XtraEditors.MemoEdit();
      ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this._TextBox.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // _SkipButton
      // 
      this._SkipButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this._SkipButton.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "SkipLabel", true));
      this._SkipButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
      this._SkipButton.Location = new System.Drawing.Point(328, 209);
      this._SkipButton.Name = "_SkipButton";
      this._SkipButton.Size = new System.Drawing.Size(115, 23);
      this._SkipButton.TabIndex = 2;
      this._SkipButton.Text = "Skip";
      // 
      // _LanguageDataBind
      // 
      this._LanguageDataBind.DataSource = typeof(Language);
      // 
      // _RemindButton
      // 
      this._RemindButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this._RemindButton.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "RemindLaterLabel", true));
      this._RemindButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
      this._RemindButton.Location = new System.Drawing.Point(133, 209);
      this._RemindButton.Name = "_RemindButton";
      this._RemindButton.Size = new System.Drawing.Size(115, 23);
      this._RemindButton.TabIndex = 1;
      this._RemindButton.Text = "Remind later";
      // 
      // _DownloadButton
      // 
      this._DownloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this._DownloadButton.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "DownloadLabel", true));
      this._DownloadButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._DownloadButton.Location = new System.Drawing.Point(12, 209);
      this._DownloadButton.Name = "_DownloadButton";
      this._DownloadButton.Size = new System.Drawing.Size(115, 23);
      this._DownloadButton.TabIndex = 0;
      this._DownloadButton.Text = "Download";
      // 
      // _TextBox
      // 
      this._TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this._TextBox.Location = new System.Drawing.Point(13, 13);
      this._TextBox.Name = "_TextBox";
      this._TextBox.Properties.ReadOnly = true;
      this._TextBox.Size = new System.Drawing.Size(429, 184);
      this._TextBox.TabIndex = 3;
      // 
      // UpdateDialog
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(455, 244);
      this.Controls.Add(this._TextBox);
      this.Controls.Add(this._DownloadButton);
      this.Controls.Add(this._RemindButton);
      this.Controls.Add(this._SkipButton);
      this.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "SoftwareUpdateLabel", true));
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UpdateDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Software update";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UpdateDialog_KeyDown);
      ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this._TextBox.Properties)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
