namespace WELLEVIK.GUI
{
    partial class LoadImage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._Cancel = new DevExpress.XtraEditors.SimpleButton();
            this._LanguageDataBind = new System.Windows.Forms.BindingSource(this.components);
            this._OK = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.Resize = new DevExpress.XtraEditors.SpinEdit();
            this.Alignment = new DevExpress.XtraEditors.CheckEdit();
            this.Deghosting = new DevExpress.XtraEditors.CheckEdit();
            this.Panorama = new DevExpress.XtraEditors.CheckEdit();
            this._ColorProfileLabel = new DevExpress.XtraEditors.LabelControl();
            this._ColorProfile = new DevExpress.XtraEditors.ComboBoxEdit();
            this._OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._ColorProfilePanel = new System.Windows.Forms.Panel();
            this._NoisePanel = new System.Windows.Forms.Panel();
            this.NoiseReduction = new DevExpress.XtraEditors.SpinEdit();
            this._NoiseReductionLabel = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Resize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Alignment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Deghosting.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panorama.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._ColorProfile.Properties)).BeginInit();
            this._ColorProfilePanel.SuspendLayout();
            this._NoisePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.NoiseReduction.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _Cancel
            // 
            this._Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._Cancel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "CancelLabel", true));
            this._Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._Cancel.Location = new System.Drawing.Point(271, 106);
            this._Cancel.Name = "_Cancel";
            this._Cancel.Size = new System.Drawing.Size(75, 23);
            this._Cancel.TabIndex = 3;
            this._Cancel.Text = "Cancel";
            // 
            // _LanguageDataBind
            // 
            this._LanguageDataBind.DataSource = typeof(WELLEVIK.Language);
            // 
            // _OK
            // 
            this._OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._OK.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "OKLabel", true));
            this._OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OK.Location = new System.Drawing.Point(192, 106);
            this._OK.Name = "_OK";
            this._OK.Size = new System.Drawing.Size(75, 23);
            this._OK.TabIndex = 2;
            this._OK.Text = "OK";
            // 
            // labelControl1
            // 
            this.labelControl1.AutoEllipsis = true;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "SizeReductionLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.labelControl1.Location = new System.Drawing.Point(12, 13);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(77, 13);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Size reduction";
            // 
            // Resize
            // 
            this.Resize.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Resize.Location = new System.Drawing.Point(90, 10);
            this.Resize.Name = "Resize";
            this.Resize.Properties.Appearance.Options.UseTextOptions = true;
            this.Resize.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Resize.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.Resize.Properties.DisplayFormat.FormatString = "{0}x";
            this.Resize.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.Resize.Properties.EditFormat.FormatString = "{0}x";
            this.Resize.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.Resize.Properties.IsFloatValue = false;
            this.Resize.Properties.Mask.EditMask = "N00";
            this.Resize.Properties.MaxValue = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.Resize.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Resize.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.Resize.Size = new System.Drawing.Size(39, 20);
            this.Resize.TabIndex = 5;
            this.Resize.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.Resize_EditValueChanging);
            // 
            // Alignment
            // 
            this.Alignment.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "AlignmentImagesLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Alignment.EditValue = true;
            this.Alignment.Location = new System.Drawing.Point(151, 11);
            this.Alignment.Name = "Alignment";
            this.Alignment.Properties.Caption = "Auto alignment";
            this.Alignment.Size = new System.Drawing.Size(162, 19);
            this.Alignment.TabIndex = 6;
            // 
            // Deghosting
            // 
            this.Deghosting.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "DeghostingAndNoiseReductionLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Deghosting.EditValue = true;
            this.Deghosting.Location = new System.Drawing.Point(151, 30);
            this.Deghosting.Name = "Deghosting";
            this.Deghosting.Properties.Caption = "Deghosting and noise reduction";
            this.Deghosting.Size = new System.Drawing.Size(195, 19);
            this.Deghosting.TabIndex = 7;
            // 
            // Panorama
            // 
            this.Panorama.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "PanoramaModeLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Panorama.Location = new System.Drawing.Point(151, 49);
            this.Panorama.Name = "Panorama";
            this.Panorama.Properties.Caption = "Panorama mode";
            this.Panorama.Size = new System.Drawing.Size(180, 19);
            this.Panorama.TabIndex = 8;
            // 
            // _ColorProfileLabel
            // 
            this._ColorProfileLabel.Appearance.Options.UseTextOptions = true;
            this._ColorProfileLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._ColorProfileLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this._ColorProfileLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "ColorProfileLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this._ColorProfileLabel.Location = new System.Drawing.Point(3, 4);
            this._ColorProfileLabel.Name = "_ColorProfileLabel";
            this._ColorProfileLabel.Size = new System.Drawing.Size(135, 13);
            this._ColorProfileLabel.TabIndex = 9;
            this._ColorProfileLabel.Text = "Color profile";
            // 
            // _ColorProfile
            // 
            this._ColorProfile.Location = new System.Drawing.Point(140, 1);
            this._ColorProfile.Name = "_ColorProfile";
            this._ColorProfile.Properties.ActionButtonIndex = 2;
            this._ColorProfile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Up, "", 4, true, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Down, "", 4, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this._ColorProfile.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this._ColorProfile.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this._ColorProfile_Properties_ButtonClick);
            this._ColorProfile.Size = new System.Drawing.Size(192, 20);
            this._ColorProfile.TabIndex = 10;
            this._ColorProfile.SelectedIndexChanged += new System.EventHandler(this._ColorProfile_SelectedIndexChanged);
            // 
            // _OpenFileDialog
            // 
            this._OpenFileDialog.Filter = "Color profiles (*.icc; *.icm)|*.icc;*.icm";
            this._OpenFileDialog.Multiselect = true;
            // 
            // _ColorProfilePanel
            // 
            this._ColorProfilePanel.Controls.Add(this._ColorProfile);
            this._ColorProfilePanel.Controls.Add(this._ColorProfileLabel);
            this._ColorProfilePanel.Location = new System.Drawing.Point(11, 70);
            this._ColorProfilePanel.Name = "_ColorProfilePanel";
            this._ColorProfilePanel.Size = new System.Drawing.Size(335, 29);
            this._ColorProfilePanel.TabIndex = 11;
            // 
            // _NoisePanel
            // 
            this._NoisePanel.Controls.Add(this.NoiseReduction);
            this._NoisePanel.Controls.Add(this._NoiseReductionLabel);
            this._NoisePanel.Location = new System.Drawing.Point(11, 70);
            this._NoisePanel.Name = "_NoisePanel";
            this._NoisePanel.Size = new System.Drawing.Size(335, 29);
            this._NoisePanel.TabIndex = 12;
            // 
            // NoiseReduction
            // 
            this.NoiseReduction.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.NoiseReduction.Location = new System.Drawing.Point(142, 1);
            this.NoiseReduction.Name = "NoiseReduction";
            this.NoiseReduction.Properties.Appearance.Options.UseTextOptions = true;
            this.NoiseReduction.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.NoiseReduction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.NoiseReduction.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.NoiseReduction.Properties.EditFormat.FormatString = "{0}x";
            this.NoiseReduction.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.NoiseReduction.Properties.IsFloatValue = false;
            this.NoiseReduction.Properties.Mask.EditMask = "N00";
            this.NoiseReduction.Properties.MaxValue = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.NoiseReduction.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.NoiseReduction.Size = new System.Drawing.Size(37, 20);
            this.NoiseReduction.TabIndex = 11;
            // 
            // _NoiseReductionLabel
            // 
            this._NoiseReductionLabel.Appearance.Options.UseTextOptions = true;
            this._NoiseReductionLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this._NoiseReductionLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this._NoiseReductionLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "NoiseReductionInRawLabel", true));
            this._NoiseReductionLabel.Location = new System.Drawing.Point(3, 4);
            this._NoiseReductionLabel.Name = "_NoiseReductionLabel";
            this._NoiseReductionLabel.Size = new System.Drawing.Size(135, 13);
            this._NoiseReductionLabel.TabIndex = 10;
            this._NoiseReductionLabel.Text = "Noise reduction in RAW";
            // 
            // LoadImage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(352, 137);
            this.ControlBox = false;
            this.Controls.Add(this._NoisePanel);
            this.Controls.Add(this.Panorama);
            this.Controls.Add(this.Deghosting);
            this.Controls.Add(this.Alignment);
            this.Controls.Add(this.Resize);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this._OK);
            this.Controls.Add(this._Cancel);
            this.Controls.Add(this._ColorProfilePanel);
            this.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._LanguageDataBind, "OpenImageLabel", true));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Name = "LoadImage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load images";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LoadImage_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LoadImage_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Resize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Alignment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Deghosting.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Panorama.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._ColorProfile.Properties)).EndInit();
            this._ColorProfilePanel.ResumeLayout(false);
            this._NoisePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.NoiseReduction.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton _Cancel;
        private DevExpress.XtraEditors.SimpleButton _OK;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        internal DevExpress.XtraEditors.SpinEdit Resize;
        internal DevExpress.XtraEditors.CheckEdit Alignment;
        internal DevExpress.XtraEditors.CheckEdit Deghosting;
        private System.Windows.Forms.BindingSource _LanguageDataBind;
        internal DevExpress.XtraEditors.CheckEdit Panorama;
        private DevExpress.XtraEditors.LabelControl _ColorProfileLabel;
        private DevExpress.XtraEditors.ComboBoxEdit _ColorProfile;
        private System.Windows.Forms.OpenFileDialog _OpenFileDialog;
        private System.Windows.Forms.Panel _ColorProfilePanel;
        private System.Windows.Forms.Panel _NoisePanel;
        internal DevExpress.XtraEditors.SpinEdit NoiseReduction;
        private DevExpress.XtraEditors.LabelControl _NoiseReductionLabel;
    }
}
