namespace WELLEVIK.GUI
{
    partial class ParameterChartControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this._TrackBar = new DevExpress.XtraEditors.TrackBarControl();
            this._Label = new DevExpress.XtraEditors.LabelControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._TextEdit = new DevExpress.XtraEditors.SpinEdit();
            this._Panel = new PanelControl(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._TextEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // _TrackBar
            // 
            this._TrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._TrackBar.CausesValidation = false;
            this._TrackBar.EditValue = null;
            this._TrackBar.Location = new System.Drawing.Point(0, -4);
            this._TrackBar.Margin = new System.Windows.Forms.Padding(0);
            this._TrackBar.Name = "_TrackBar";
            this._TrackBar.Properties.AllowFocused = false;
            this._TrackBar.Properties.AutoSize = false;
            this._TrackBar.Properties.LargeChange = 10;
            this._TrackBar.Properties.Maximum = 100;
            this._TrackBar.Properties.Minimum = -100;
            this._TrackBar.Properties.TickStyle = System.Windows.Forms.TickStyle.Both;
            this._TrackBar.Size = new System.Drawing.Size(206, 17);
            this._TrackBar.TabIndex = 1;
            this._TrackBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this._TrackBar_MouseUp);
            this._TrackBar.EditValueChanged += new System.EventHandler(this.TrackBar_EditValueChanged);
            this._TrackBar.MouseEnter += new System.EventHandler(this._TrackBar_MouseEnter);
            this._TrackBar.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ParameterControl_PreviewKeyDown);
            this._TrackBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this._TrackBar_MouseDown);
            this._TrackBar.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._TrackBar_KeyPress);
            this._TrackBar.MouseLeave += new System.EventHandler(this._TrackBar_MouseLeave);
            // 
            // _Label
            // 
            this._Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._Label.Appearance.BackColor = System.Drawing.Color.Transparent;
            this._Label.Appearance.Font = new System.Drawing.Font("Tahoma", 7.5F);
            this._Label.Appearance.Options.UseBackColor = true;
            this._Label.Appearance.Options.UseFont = true;
            this._Label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this._Label.CausesValidation = false;
            this._Label.Location = new System.Drawing.Point(2, 1);
            this._Label.Margin = new System.Windows.Forms.Padding(18, 0, 3, 0);
            this._Label.MaximumSize = new System.Drawing.Size(200, 12);
            this._Label.Name = "_Label";
            this._Label.Size = new System.Drawing.Size(146, 12);
            this._Label.TabIndex = 3;
            this._Label.Text = "Control Name";
            this._Label.MouseDown += new System.Windows.Forms.MouseEventHandler(this._TrackBar_MouseDown);
            this._Label.MouseUp += new System.Windows.Forms.MouseEventHandler(this._TrackBar_MouseUp);
            this._Label.MouseEnter += new System.EventHandler(this.Parameter_MouseEnter);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this._TrackBar);
            this.panel1.Location = new System.Drawing.Point(-3, 13);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(206, 9);
            this.panel1.TabIndex = 6;
            this.panel1.MouseEnter += new System.EventHandler(this.Parameter_MouseEnter);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this._TextEdit);
            this.panel2.Location = new System.Drawing.Point(172, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(28, 11);
            this.panel2.TabIndex = 8;
            // 
            // _TextEdit
            // 
            this._TextEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._TextEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this._TextEdit.Location = new System.Drawing.Point(1, -3);
            this._TextEdit.Name = "_TextEdit";
            this._TextEdit.Properties.AllowFocused = false;
            this._TextEdit.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this._TextEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.5F);
            this._TextEdit.Properties.Appearance.Options.UseBackColor = true;
            this._TextEdit.Properties.Appearance.Options.UseFont = true;
            this._TextEdit.Properties.AppearanceFocused.BackColor = System.Drawing.Color.White;
            this._TextEdit.Properties.AppearanceFocused.Options.UseBackColor = true;
            this._TextEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this._TextEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null)});
            this._TextEdit.Properties.IsFloatValue = false;
            this._TextEdit.Properties.Mask.EditMask = "N00";
            this._TextEdit.Properties.MaxLength = 4;
            this._TextEdit.Size = new System.Drawing.Size(26, 17);
            this._TextEdit.TabIndex = 6;
            this._TextEdit.TabStop = false;
            this._TextEdit.ValueChanged += new System.EventHandler(this._TextEdit_ValueChanged);
            this._TextEdit.Leave += new System.EventHandler(this._TextEdit_Leave);
            this._TextEdit.Enter += new System.EventHandler(this._TextEdit_Enter);
            this._TextEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this._TextEdit_KeyDown);
            this._TextEdit.Click += new System.EventHandler(this._TextEdit_Enter);
            // 
            // _Panel
            // 
            this._Panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._Panel.Location = new System.Drawing.Point(1, 26);
            this._Panel.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this._Panel.Name = "_Panel";
            this._Panel.Size = new System.Drawing.Size(198, 110);
            this._Panel.TabIndex = 4;
            this._Panel.MouseWheel2 += new System.Windows.Forms.MouseEventHandler(this._Panel_MouseWheel2);
            this._Panel.MouseLeave += new System.EventHandler(this._Panel_MouseLeave);
            this._Panel.Paint += new System.Windows.Forms.PaintEventHandler(this._Panel_Paint);
            this._Panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._Panel_MouseMove);
            this._Panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._Panel_MouseDown);
            this._Panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._Panel_MouseUp);
            this._Panel.SizeChanged += new System.EventHandler(this._Panel_SizeChanged);
            this._Panel.MouseEnter += new System.EventHandler(this._Panel_MouseEnter);
            // 
            // ParameterChartControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._Label);
            this.Controls.Add(this._Panel);
            this.Name = "ParameterChartControl";
            this.Size = new System.Drawing.Size(200, 136);
            this.Enter += new System.EventHandler(this.Parameter_MouseEnter);
            this.MouseEnter += new System.EventHandler(this.Parameter_MouseEnter);
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._TrackBar)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._TextEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.TrackBarControl _TrackBar;
        protected DevExpress.XtraEditors.LabelControl _Label;
        private PanelControl _Panel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.SpinEdit _TextEdit;
    }
}
