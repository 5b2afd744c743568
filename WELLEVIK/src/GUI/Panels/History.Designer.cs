namespace WELLEVIK.GUI.Panels
{
  partial class History
  {
    private System.ComponentModel.IContainer components = null;
    private DevExpress.XtraEditors.ListBoxControl _ListBox;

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
      this._ListBox = new DevExpress.XtraEditors.ListBoxControl();
      ((System.ComponentModel.ISupportInitialize)(this._ListBox)).BeginInit();
      this.SuspendLayout();
      // 
      // _ListBox
      // 
      this._ListBox.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(133)))), ((int)(((byte)(133)))), ((int)(((byte)(133)))));
      this._ListBox.Appearance.Options.UseBackColor = true;
      this._ListBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this._ListBox.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Skinned;
      this._ListBox.HotTrackItems = true;
      this._ListBox.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
      this._ListBox.Location = new System.Drawing.Point(0, 0);
      this._ListBox.Name = "_ListBox";
      this._ListBox.Size = new System.Drawing.Size(177, 297);
      this._ListBox.TabIndex = 0;
      this._ListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this._ListBox_MouseMove);
      this._ListBox.MouseLeave += new System.EventHandler(this._ListBox_MouseLeave);
      this._ListBox.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this._ListBox_DrawItem);
      this._ListBox.SelectedIndexChanged += new System.EventHandler(this._ListBox_SelectedIndexChanged);
      // 
      // History
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CausesValidation = false;
      this.Controls.Add(this._ListBox);
      this.Name = "History";
      this.Size = new System.Drawing.Size(177, 297);
      ((System.ComponentModel.ISupportInitialize)(this._ListBox)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
