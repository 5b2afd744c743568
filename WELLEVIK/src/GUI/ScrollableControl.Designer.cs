namespace WELLEVIK.GUI
{
    partial class ScrollableControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.g_WarstwaFormatujaca = new System.Windows.Forms.TableLayoutPanel();
            this._ScrollY = new DevExpress.XtraEditors.VScrollBar();
            this._EmptyPanel = new System.Windows.Forms.Panel();
            this._ScrollX = new DevExpress.XtraEditors.HScrollBar();
            this._Timer = new System.Windows.Forms.Timer(this.components);
            this.g_WarstwaFormatujaca.SuspendLayout();
            this.SuspendLayout();
            // 
            // g_WarstwaFormatujaca
            // 
            this.g_WarstwaFormatujaca.AutoSize = true;
            this.g_WarstwaFormatujaca.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.g_WarstwaFormatujaca.ColumnCount = 1;
            this.g_WarstwaFormatujaca.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.g_WarstwaFormatujaca.Controls.Add(this._ScrollY, 0, 0);
            this.g_WarstwaFormatujaca.Controls.Add(this._EmptyPanel, 0, 1);
            this.g_WarstwaFormatujaca.Dock = System.Windows.Forms.DockStyle.Right;
            this.g_WarstwaFormatujaca.Location = new System.Drawing.Point(85, 0);
            this.g_WarstwaFormatujaca.Name = "g_WarstwaFormatujaca";
            this.g_WarstwaFormatujaca.RowCount = 2;
            this.g_WarstwaFormatujaca.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.g_WarstwaFormatujaca.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.g_WarstwaFormatujaca.Size = new System.Drawing.Size(17, 102);
            this.g_WarstwaFormatujaca.TabIndex = 0;
            // 
            // _ScrollY
            // 
            this._ScrollY.Cursor = System.Windows.Forms.Cursors.Arrow;
            this._ScrollY.Dock = System.Windows.Forms.DockStyle.Right;
            this._ScrollY.Enabled = false;
            this._ScrollY.LargeChange = 1;
            this._ScrollY.Location = new System.Drawing.Point(0, 0);
            this._ScrollY.Margin = new System.Windows.Forms.Padding(0);
            this._ScrollY.Name = "_ScrollY";
            this._ScrollY.Size = new System.Drawing.Size(17, 85);
            this._ScrollY.TabIndex = 0;
            this._ScrollY.Visible = false;
            this._ScrollY.VisibleChanged += new System.EventHandler(this._Scroll_VisibleChanged);
            this._ScrollY.Scroll += new System.Windows.Forms.ScrollEventHandler(this._ScrollY_Scroll);
            // 
            // _EmptyPanel
            // 
            this._EmptyPanel.Location = new System.Drawing.Point(0, 85);
            this._EmptyPanel.Margin = new System.Windows.Forms.Padding(0);
            this._EmptyPanel.Name = "_EmptyPanel";
            this._EmptyPanel.Size = new System.Drawing.Size(17, 17);
            this._EmptyPanel.TabIndex = 1;
            this._EmptyPanel.Visible = false;
            // 
            // _ScrollX
            // 
            this._ScrollX.Cursor = System.Windows.Forms.Cursors.Arrow;
            this._ScrollX.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._ScrollX.Enabled = false;
            this._ScrollX.LargeChange = 1;
            this._ScrollX.Location = new System.Drawing.Point(0, 85);
            this._ScrollX.Name = "_ScrollX";
            this._ScrollX.Size = new System.Drawing.Size(85, 17);
            this._ScrollX.TabIndex = 1;
            this._ScrollX.Visible = false;
            this._ScrollX.VisibleChanged += new System.EventHandler(this._Scroll_VisibleChanged);
            this._ScrollX.Scroll += new System.Windows.Forms.ScrollEventHandler(this._ScrollX_Scroll);
            // 
            // _Timer
            // 
            this._Timer.Interval = 300;
            this._Timer.Tick += new System.EventHandler(this._Timer_Tick);
            // 
            // ScrollableControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.Controls.Add(this._ScrollX);
            this.Controls.Add(this.g_WarstwaFormatujaca);
            this.Name = "ScrollableControl";
            this.Size = new System.Drawing.Size(102, 102);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ScrollableControl_PreviewKeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ScrollableControl_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScrollableControl_KeyDown);
            this.g_WarstwaFormatujaca.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel g_WarstwaFormatujaca;
        private DevExpress.XtraEditors.VScrollBar _ScrollY;
        private System.Windows.Forms.Panel _EmptyPanel;
        private DevExpress.XtraEditors.HScrollBar _ScrollX;
        private System.Windows.Forms.Timer _Timer;
    }
}
