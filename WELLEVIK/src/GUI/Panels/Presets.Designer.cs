namespace WELLEVIK.GUI.Panels
{
	partial class Presets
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Presets));
			DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
			this._FlowLayout = new DevExpress.XtraEditors.PanelControl();
			this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this._NewPresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._DeletePresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._UpdatePresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._RestorePresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._PopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			this._LanguageDataBind = new System.Windows.Forms.BindingSource(this.components);
			this.barManager2 = new DevExpress.XtraBars.BarManager(this.components);
			this.bar2 = new DevExpress.XtraBars.Bar();
			this._NewPresetItemB = new DevExpress.XtraBars.BarButtonItem();
			this._NewPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			this._ImportPresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._UpdatePresetItemB = new DevExpress.XtraBars.BarButtonItem();
			this._SavePopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
			this._ExportPresetItem = new DevExpress.XtraBars.BarButtonItem();
			this._RestorePresetItemB = new DevExpress.XtraBars.BarButtonItem();
			this._DeletePresetItemB = new DevExpress.XtraBars.BarButtonItem();
			this._ThumbnailsItemB = new DevExpress.XtraBars.BarCheckItem();
			this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
			this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
			this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
			this._SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this._FlowLayout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._NewPopupMenu)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._SavePopupMenu)).BeginInit();
			this.xtraScrollableControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _FlowLayout
			// 
			this._FlowLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this._FlowLayout.Appearance.BackColor = System.Drawing.Color.Black;
			this._FlowLayout.Appearance.Options.UseBackColor = true;
			this._FlowLayout.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this._FlowLayout.CausesValidation = false;
			this._FlowLayout.Location = new System.Drawing.Point(0, 0);
			this._FlowLayout.Name = "_FlowLayout";
			this._FlowLayout.Size = new System.Drawing.Size(207, 492);
			this._FlowLayout.TabIndex = 0;
			this._FlowLayout.Paint += new System.Windows.Forms.PaintEventHandler(this._FlowLayout_Paint);
			this._FlowLayout.Resize += new System.EventHandler(this._FlowLayout_Resize);
			// 
			// barButtonItem2
			// 
			this.barButtonItem2.Caption = "New preset";
			this.barButtonItem2.Glyph = Properties.Resources.New_16;
			this.barButtonItem2.Id = 1;
			this.barButtonItem2.Name = "barButtonItem2";
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Caption = "Delete preset";
			this.barButtonItem1.Glyph = Properties.Resources.Delete_16;
			this.barButtonItem1.Id = 0;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// barManager1
			// 
			this.barManager1.AllowCustomization = false;
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			this.barButtonItem1,
			this.barButtonItem2,
			this._NewPresetItem,
			this._DeletePresetItem,
			this._UpdatePresetItem,
			this._RestorePresetItem});
			this.barManager1.MaxItemId = 6;
			// 
			// _NewPresetItem
			// 
			this._NewPresetItem.Caption = "Create new preset";
			this._NewPresetItem.Glyph = Properties.Resources.New_16;
			this._NewPresetItem.Id = 2;
			this._NewPresetItem.Name = "_NewPresetItem";
			this._NewPresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._NewPresetItem_ItemClick);
			// 
			// _DeletePresetItem
			// 
			this._DeletePresetItem.Caption = "Delete preset";
			this._DeletePresetItem.Glyph = Properties.Resources.Delete_16;
			this._DeletePresetItem.Id = 3;
			this._DeletePresetItem.Name = "_DeletePresetItem";
			this._DeletePresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._DeletePresetItem_ItemClick);
			// 
			// _UpdatePresetItem
			// 
			this._UpdatePresetItem.Caption = "Update preset";
			this._UpdatePresetItem.Glyph = Properties.Resources.Save_16;
			this._UpdatePresetItem.Id = 4;
			this._UpdatePresetItem.Name = "_UpdatePresetItem";
			this._UpdatePresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._UpdatePresetItem_ItemClick);
			// 
			// _RestorePresetItem
			// 
			this._RestorePresetItem.Caption = "Restore from default";
			this._RestorePresetItem.Glyph = Properties.Resources.Reload_16;
			this._RestorePresetItem.Id = 5;
			this._RestorePresetItem.Name = "_RestorePresetItem";
			this._RestorePresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._RestorePresetItem_ItemClick);
			// 
			// _PopupMenu
			// 
			this._PopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(this._NewPresetItem),
			new DevExpress.XtraBars.LinkPersistInfo(this._UpdatePresetItem, true),
			new DevExpress.XtraBars.LinkPersistInfo(this._RestorePresetItem),
			new DevExpress.XtraBars.LinkPersistInfo(this._DeletePresetItem, true)});
			this._PopupMenu.Manager = this.barManager1;
			this._PopupMenu.Name = "_PopupMenu";
			// 
			// _LanguageDataBind
			// 
			this._LanguageDataBind.DataSource = typeof(Language);
			// 
			// barManager2
			// 
			this.barManager2.AllowCustomization = false;
			this.barManager2.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
			this.bar2});
			this.barManager2.DockControls.Add(this.barDockControl1);
			this.barManager2.DockControls.Add(this.barDockControl2);
			this.barManager2.DockControls.Add(this.barDockControl3);
			this.barManager2.DockControls.Add(this.barDockControl4);
			this.barManager2.Form = this;
			this.barManager2.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
			this._NewPresetItemB,
			this._UpdatePresetItemB,
			this._RestorePresetItemB,
			this._DeletePresetItemB,
			this._ThumbnailsItemB,
			this._ImportPresetItem,
			this._ExportPresetItem});
			this.barManager2.MainMenu = this.bar2;
			this.barManager2.MaxItemId = 13;
			// 
			// bar2
			// 
			this.bar2.BarItemHorzIndent = 3;
			this.bar2.BarName = "Main menu";
			this.bar2.DockCol = 0;
			this.bar2.DockRow = 0;
			this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(this._NewPresetItemB),
			new DevExpress.XtraBars.LinkPersistInfo(this._UpdatePresetItemB, true),
			new DevExpress.XtraBars.LinkPersistInfo(this._RestorePresetItemB),
			new DevExpress.XtraBars.LinkPersistInfo(this._DeletePresetItemB, true),
			new DevExpress.XtraBars.LinkPersistInfo(this._ThumbnailsItemB)});
			this.bar2.OptionsBar.AllowQuickCustomization = false;
			this.bar2.OptionsBar.DisableClose = true;
			this.bar2.OptionsBar.DisableCustomization = true;
			this.bar2.OptionsBar.DrawDragBorder = false;
			this.bar2.OptionsBar.MultiLine = true;
			this.bar2.OptionsBar.UseWholeRow = true;
			this.bar2.Text = "Main menu";
			// 
			// _NewPresetItemB
			// 
			this._NewPresetItemB.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this._NewPresetItemB.DropDownControl = this._NewPopupMenu;
			this._NewPresetItemB.Glyph = ((System.Drawing.Image)(resources.GetObject("_NewPresetItemB.Glyph")));
			this._NewPresetItemB.Id = 0;
			this._NewPresetItemB.Name = "_NewPresetItemB";
			toolTipTitleItem1.Text = "New preset";
			superToolTip1.Items.Add(toolTipTitleItem1);
			superToolTip1.OwnerAllowHtmlText = false;
			this._NewPresetItemB.SuperTip = superToolTip1;
			this._NewPresetItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._NewPresetItem_ItemClick);
			// 
			// _NewPopupMenu
			// 
			this._NewPopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(this._ImportPresetItem)});
			this._NewPopupMenu.Manager = this.barManager2;
			this._NewPopupMenu.Name = "_NewPopupMenu";
			// 
			// _ImportPresetItem
			// 
			this._ImportPresetItem.Caption = "Import preset from file...";
			this._ImportPresetItem.Id = 11;
			this._ImportPresetItem.Name = "_ImportPresetItem";
			this._ImportPresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._ImportPresetItem_ItemClick);
			// 
			// _UpdatePresetItemB
			// 
			this._UpdatePresetItemB.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
			this._UpdatePresetItemB.Caption = "barButtonItem3";
			this._UpdatePresetItemB.DropDownControl = this._SavePopupMenu;
			this._UpdatePresetItemB.Glyph = Properties.Resources.Save_16;
			this._UpdatePresetItemB.Id = 1;
			this._UpdatePresetItemB.Name = "_UpdatePresetItemB";
			toolTipTitleItem2.Text = "Save preset";
			superToolTip2.Items.Add(toolTipTitleItem2);
			superToolTip2.OwnerAllowHtmlText = false;
			this._UpdatePresetItemB.SuperTip = superToolTip2;
			this._UpdatePresetItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._UpdatePresetItemB_ItemClick);
			// 
			// _SavePopupMenu
			// 
			this._SavePopupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
			new DevExpress.XtraBars.LinkPersistInfo(this._ExportPresetItem)});
			this._SavePopupMenu.Manager = this.barManager2;
			this._SavePopupMenu.Name = "_SavePopupMenu";
			// 
			// _ExportPresetItem
			// 
			this._ExportPresetItem.Caption = "Export preset to file...";
			this._ExportPresetItem.Id = 12;
			this._ExportPresetItem.Name = "_ExportPresetItem";
			this._ExportPresetItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._ExportPresetItem_ItemClick);
			// 
			// _RestorePresetItemB
			// 
			this._RestorePresetItemB.Glyph = Properties.Resources.Reload_16;
			this._RestorePresetItemB.Id = 2;
			this._RestorePresetItemB.Name = "_RestorePresetItemB";
			toolTipTitleItem3.Text = "Restore from default";
			superToolTip3.Items.Add(toolTipTitleItem3);
			superToolTip3.OwnerAllowHtmlText = false;
			this._RestorePresetItemB.SuperTip = superToolTip3;
			this._RestorePresetItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._RestorePresetItemB_ItemClick);
			// 
			// _DeletePresetItemB
			// 
			this._DeletePresetItemB.Glyph = Properties.Resources.Delete_16;
			this._DeletePresetItemB.Id = 3;
			this._DeletePresetItemB.Name = "_DeletePresetItemB";
			toolTipTitleItem4.Text = "Delete preset";
			superToolTip4.Items.Add(toolTipTitleItem4);
			superToolTip4.OwnerAllowHtmlText = false;
			this._DeletePresetItemB.SuperTip = superToolTip4;
			this._DeletePresetItemB.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._DeletePresetItemB_ItemClick);
			// 
			// _ThumbnailsItemB
			// 
			this._ThumbnailsItemB.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			this._ThumbnailsItemB.Glyph = Properties.Resources.Image_16;
			this._ThumbnailsItemB.Id = 6;
			this._ThumbnailsItemB.Name = "_ThumbnailsItemB";
			toolTipTitleItem5.Text = "Thumbnails";
			superToolTip5.Items.Add(toolTipTitleItem5);
			superToolTip5.OwnerAllowHtmlText = false;
			this._ThumbnailsItemB.SuperTip = superToolTip5;
			this._ThumbnailsItemB.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this._ThumbnailsItemB_CheckedChanged);
			// 
			// xtraScrollableControl1
			// 
			this.xtraScrollableControl1.Appearance.BackColor = System.Drawing.Color.Black;
			this.xtraScrollableControl1.Appearance.Options.UseBackColor = true;
			this.xtraScrollableControl1.Controls.Add(this._FlowLayout);
			this.xtraScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.xtraScrollableControl1.Location = new System.Drawing.Point(0, 26);
			this.xtraScrollableControl1.Name = "xtraScrollableControl1";
			this.xtraScrollableControl1.Size = new System.Drawing.Size(207, 492);
			this.xtraScrollableControl1.TabIndex = 8;
			this.xtraScrollableControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.xtraScrollableControl1_MouseDown);
			// 
			// _SaveFileDialog
			// 
			this._SaveFileDialog.Filter = "Preset (*.prs)|*.prs";
			// 
			// _OpenFileDialog
			// 
			this._OpenFileDialog.Filter = "Preset (*.prs)|*.prs";
			this._OpenFileDialog.Multiselect = true;
			// 
			// Presets
			// 
			this.Appearance.BackColor = System.Drawing.Color.Black;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CausesValidation = false;
			this.Controls.Add(this.xtraScrollableControl1);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Controls.Add(this.barDockControl3);
			this.Controls.Add(this.barDockControl4);
			this.Controls.Add(this.barDockControl2);
			this.Controls.Add(this.barDockControl1);
			this.Name = "Presets";
			this.Size = new System.Drawing.Size(207, 518);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this._FlowLayout_Paint);
			((System.ComponentModel.ISupportInitialize)(this._FlowLayout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._NewPopupMenu)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._SavePopupMenu)).EndInit();
			this.xtraScrollableControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private DevExpress.XtraEditors.PanelControl _FlowLayout;
		private DevExpress.XtraBars.BarManager barManager1;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarButtonItem barButtonItem2;
		private DevExpress.XtraBars.PopupMenu _PopupMenu;
		private DevExpress.XtraBars.BarButtonItem _NewPresetItem;
		private DevExpress.XtraBars.BarButtonItem _DeletePresetItem;
		private DevExpress.XtraBars.BarButtonItem _UpdatePresetItem;
		private DevExpress.XtraBars.BarButtonItem _RestorePresetItem;
		private System.Windows.Forms.BindingSource _LanguageDataBind;
		private DevExpress.XtraBars.BarDockControl barDockControl3;
		private DevExpress.XtraBars.BarDockControl barDockControl4;
		private DevExpress.XtraBars.BarDockControl barDockControl2;
		private DevExpress.XtraBars.BarDockControl barDockControl1;
		private DevExpress.XtraBars.BarManager barManager2;
		private DevExpress.XtraBars.Bar bar2;
		private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
		private DevExpress.XtraBars.BarButtonItem _NewPresetItemB;
		private DevExpress.XtraBars.BarButtonItem _UpdatePresetItemB;
		private DevExpress.XtraBars.BarButtonItem _RestorePresetItemB;
		private DevExpress.XtraBars.BarButtonItem _DeletePresetItemB;
		private DevExpress.XtraBars.BarCheckItem _ThumbnailsItemB;
		private DevExpress.XtraBars.PopupMenu _SavePopupMenu;
		private DevExpress.XtraBars.PopupMenu _NewPopupMenu;
		private DevExpress.XtraBars.BarButtonItem _ImportPresetItem;
		private DevExpress.XtraBars.BarButtonItem _ExportPresetItem;
		private System.Windows.Forms.SaveFileDialog _SaveFileDialog;
		private System.Windows.Forms.OpenFileDialog _OpenFileDialog;
	}
}
