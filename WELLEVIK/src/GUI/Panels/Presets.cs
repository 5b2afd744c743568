/*
 * Shows the stored presets as a vertical stack of Preset rows inside _FlowLayout, and lets the
 * user create, overwrite, restore, delete, import and export them from a context menu and a
 * toolbar. Each command first changes the preset list through Parameters (AddPreset, RemovePreset,
 * SetValues), and then rows here are created, updated or repositioned to match. Rows are 4 pixels
 * apart with a 4-pixel margin and copy the first row's height. The row a command acts on is passed
 * through _DeletePresetItem.Tag: a right-click stores the clicked row, and each toolbar button
 * stores Preset.Current before calling the matching menu handler.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;

namespace WELLEVIK.GUI.Panels
{
	public partial class Presets : XtraUserControl
	{
		public Presets()
		{
			InitializeComponent();

            // Keeps the current row and the toolbar's enabled states in step with the values being
            // applied.
            Parameters.ParametersChangedEvent += new EventHandler(Parameters_ParametersChangedEvent);

            Static.HDRChangedEvent += new EventHandler(HDRChangedEvent);

			foreach (Parameters parameters in Parameters.PresetsList)
			{
				Add(parameters);
			}

			_LanguageDataBind.DataSource = Language.CurrentDataBind;

            Language.LanguageChangedEvent += new EventHandler(Language_LanguageChangedEvent);
            // Called once directly so captions, tooltips and row layout use the current language
            // before any change event arrives.
            Language_LanguageChangedEvent(null, null);

            // Storing the opposite value first makes the setter below see a change, so thumbnail
            // mode, row sizes and the toolbar check state are all applied at startup whatever the
            // saved setting is.
            _Thumbnails = !Settings.Default.Thumbnails;
            Thumbnails = Settings.Default.Thumbnails;
        }

		bool _Thumbnails;
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public bool Thumbnails
		{
            get
            {
				return _Thumbnails;
            }
            set
            {
				// This guard also ends the round trip: setting _ThumbnailsItemB.Checked raises
				// CheckedChanged, which assigns the same value here again and does nothing.
				if (_Thumbnails != value)
				{
					_Thumbnails = value;

					Preset.Thumbnails = value;
					Settings.Default.Thumbnails = value;
					// Every row is resized for the new mode before the layout pass recomputes
					// positions from row heights.
					foreach (Preset preset in _FlowLayout.Controls)
						preset.ImageResize();

					_FlowLayout_Resize(null, null);
					_FlowLayout.Refresh();

					if (_ThumbnailsItemB.Checked != value)
					{
						_ThumbnailsItemB.Checked = value;
					}
				}
            }
		}

		void Language_LanguageChangedEvent(object sender, EventArgs e)
		{
            _NewPresetItem.Caption = Language.Current.NewPresetLabel;
            _UpdatePresetItem.Caption = Language.Current.UpdatePresetLabel;
            _RestorePresetItem.Caption = Language.Current.RestoreFromDefaultLabel;
            _DeletePresetItem.Caption = Language.Current.DeletePresetLabel;
			_ImportPresetItem.Caption = Language.Current.ImportPresetFromFileLabel;
			_ExportPresetItem.Caption = Language.Current.ExportPresetToFileLabel;

            DevExpress.Utils.SuperToolTipSetupArgs tip = new DevExpress.Utils.SuperToolTipSetupArgs();
            
            tip.Title.Text = Language.Current.NewPresetLabel;
            tip.Contents.Text = Language.Current.NewPresetTip;
            // A fresh SuperToolTip is created when none is set, so Setup always has a target.
            _NewPresetItemB.SuperTip = _NewPresetItemB.SuperTip ?? new DevExpress.Utils.SuperToolTip();
            _NewPresetItemB.SuperTip.Setup(tip);
            
            tip = new DevExpress.Utils.SuperToolTipSetupArgs();
            tip.Title.Text = Language.Current.UpdatePresetLabel;
            tip.Contents.Text = Language.Current.UpdatePresetTip;
            _UpdatePresetItemB.SuperTip = _UpdatePresetItemB.SuperTip ?? new DevExpress.Utils.SuperToolTip();
            _UpdatePresetItemB.SuperTip.Setup(tip);

            tip = new DevExpress.Utils.SuperToolTipSetupArgs();
            tip.Title.Text = Language.Current.RestoreFromDefaultLabel;
            tip.Contents.Text = Language.Current.RestoreFromDefaultTip;
            _RestorePresetItemB.SuperTip = _RestorePresetItemB.SuperTip ?? new DevExpress.Utils.SuperToolTip();
            _RestorePresetItemB.SuperTip.Setup(tip);

            tip = new DevExpress.Utils.SuperToolTipSetupArgs();
            tip.Title.Text = Language.Current.DeletePresetLabel;
            tip.Contents.Text = Language.Current.DeletePresetTip;
            _DeletePresetItemB.SuperTip = _DeletePresetItemB.SuperTip ?? new DevExpress.Utils.SuperToolTip();
            _DeletePresetItemB.SuperTip.Setup(tip);

            tip = new DevExpress.Utils.SuperToolTipSetupArgs();
            tip.Title.Text = Language.Current.ThumbnailsLabel;
            tip.Contents.Text = Language.Current.ThumbnailsTip;
            _ThumbnailsItemB.SuperTip = _ThumbnailsItemB.SuperTip ?? new DevExpress.Utils.SuperToolTip();
            _ThumbnailsItemB.SuperTip.Setup(tip);
			
			// Re-places rows in PresetsList order and repaints them.
			UpdatePresets();
		}

		void Parameters_ParametersChangedEvent(object sender, EventArgs e)
        {
            // Changes flagged by Parameters.History are ignored, leaving the current row and
            // button states untouched.
            if (Parameters.History)
                return;
            
            // When the applied values match no stored preset, the current row and buttons stay as
            // they were.
            Preset preset = GetPreset(Parameters.Current);

            if (preset != null)
            {
                Preset.Current = preset;

                _UpdatePresetItemB.Enabled = true;
                // Delete is offered only for user presets, Restore only for built-in presets that
                // were modified.
                _DeletePresetItemB.Enabled = preset.Parameters.User;
                _RestorePresetItemB.Enabled = (!preset.Parameters.User && preset.Parameters.Modify);
            }
        }

        void HDRChangedEvent(object sender, EventArgs e)
        {
			// Each row gets a picture rendered from the loaded HDR image with its own parameters,
			// or loses its picture when none is loaded; rows are then repositioned and repainted.
			foreach (Preset preset in _FlowLayout.Controls)
            {
                if (Static.HDR != null)
                {
                    preset.UpdateImage(Static.HDR.GetPresetBitmap(preset.Parameters), true);
                }
                else
                {
                    preset.UpdateImage(null, true);
                }
            }

			_FlowLayout_Resize(null, null);
			_FlowLayout.Refresh();
		}

		public void Add(Parameters parameters)
		{
			Preset preset = new Preset(parameters);
			preset.MouseDown += new MouseEventHandler(Preset_MouseDown);

			// Being 8 pixels narrower than the panel leaves a 4-pixel margin on each side; the
			// anchors keep it when the panel is resized.
			preset.Width = _FlowLayout.ClientSize.Width - 8;
			preset.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			if (_FlowLayout.Controls.Count > 0)
				preset.Height = _FlowLayout.Controls[0].Height;
			// Example: with two rows of height 60 present, the new row goes to y = 2 * 64 + 4 =
			// 132 and the panel becomes 3 * 64 + 4 = 196 high, so the scrollable parent can reach
			// it.
			preset.Location = new System.Drawing.Point(4, _FlowLayout.Controls.Count * (preset.Height + 4) + 4);
			_FlowLayout.Controls.Add(preset);
			_FlowLayout.Height = _FlowLayout.Controls.Count * (preset.Height + 4) + 4;
		}

		void UpdatePresets()
		{
			// Reuses the row whose Parameters equal each list entry and creates, with picture and
			// menu hook, any that are missing; all are then placed in list order.
			int index = 0;
			Preset preset = null;
			foreach (Parameters parameters in Parameters.PresetsList)
			{
				preset = GetPreset(parameters);
				if (preset == null)
				{
					preset = new Preset(parameters);
					if (Static.HDR != null)
					{
						preset.UpdateImage(Static.HDR.GetPresetBitmap(parameters), false);
					}
					preset.MouseDown += new MouseEventHandler(Preset_MouseDown);
					
					preset.Width = _FlowLayout.ClientSize.Width - 8;
					preset.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
					if (_FlowLayout.Controls.Count > 0)
						preset.Height = _FlowLayout.Controls[0].Height;
					_FlowLayout.Controls.Add(preset);
				}
				preset.Location = new Point(4, (index++) * (preset.Height + 4) + 4);
				// A row that only moves keeps its old picture, and its name may be in another language now.
				preset.Invalidate();
			}
			// Uses the last row placed, which has the same height as the others because new rows
			// copy the first row's height.
			_FlowLayout.Height = index * (preset.Height + 4) + 4;
		}

		public Preset GetPreset(Parameters parameters)
		{
			// Linear search by Parameters.Equals; the first matching row wins, and null means no
			// row matches.
			foreach (Preset preset in _FlowLayout.Controls)
			{
				if (preset.Parameters.Equals(parameters))
					return preset;
			}

			return null;
		}

		void _FlowLayout_Resize(object sender, EventArgs e)
		{
			int index = 0;
			// Rows are copied into a list and sorted by their preset's display text with a
			// culture-aware string comparison, so this pass orders by name while UpdatePresets
			// orders by PresetsList.
			List<Preset> items = new List<Preset>();
			foreach (Preset item in _FlowLayout.Controls)
			{
				items.Add(item);
			}
			items.Sort( delegate (Preset p1, Preset p2) {
				return p1.Parameters.ToString().CompareTo(p2.Parameters.ToString() );
			}); 
			foreach (Preset preset in items)
			{
				preset.Width = _FlowLayout.ClientSize.Width - 8;
				preset.Location = new Point(4, (index++) * (preset.Height + 4) + 4);
			}
			// An empty panel keeps a height of 4, its top margin only.
			if (_FlowLayout.Controls.Count > 0)
				_FlowLayout.Height = _FlowLayout.Controls.Count * (_FlowLayout.Controls[0].Height + 4) + 4;
			else
				_FlowLayout.Height = 4;
		}

		private void _FlowLayout_Paint(object sender, PaintEventArgs e)
		{
			// The designer also wires this to the user control's own Paint, so both surfaces are
			// cleared to opaque black.
			e.Graphics.Clear(System.Drawing.Color.FromArgb(0xff, 0x00, 0x00, 0x00));
		}

		private void xtraScrollableControl1_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click on empty space targets no row, so only the create command remains
			// visible.
			if (e.Button == MouseButtons.Right)
			{
				_UpdatePresetItem.Visibility = BarItemVisibility.Never;
				_DeletePresetItem.Visibility = BarItemVisibility.Never;
				_RestorePresetItem.Visibility = BarItemVisibility.Never;
				_PopupMenu.ShowPopup(xtraScrollableControl1.PointToScreen(e.Location));
			}
		}

		private void Preset_MouseDown(object sender, MouseEventArgs e)
		{
            if (e.Button == MouseButtons.Right)
            {
                Preset preset = (Preset)sender;
                // The update, delete and restore handlers all read their target row back from this
                // Tag.
                _DeletePresetItem.Tag = preset;
                // User presets can be overwritten or deleted; built-in ones can be overwritten
                // and, once modified, restored, but not deleted.
                if (preset.Parameters.User)
                {
                    _UpdatePresetItem.Visibility = BarItemVisibility.Always;
                    _DeletePresetItem.Visibility = BarItemVisibility.Always;
                    _RestorePresetItem.Visibility = BarItemVisibility.Never;
                }
                else
                {
                    _UpdatePresetItem.Visibility = BarItemVisibility.Always;
                    _DeletePresetItem.Visibility = BarItemVisibility.Never; 
                    if (preset.Parameters.Modify)
                    {
                        _RestorePresetItem.Visibility = BarItemVisibility.Always;
                    }
                    else
                    {
                        _RestorePresetItem.Visibility = BarItemVisibility.Never;
                    }
                }
				_PopupMenu.ShowPopup(preset.PointToScreen(e.Location));
            }
		}

		private void _NewPresetItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			string name = null;
			Parameters parameters = null;
			// Loops until the dialog is cancelled (name null) or the name is unused. A name
			// matches case-insensitively against each preset's Name or ToString(): with "Night"
			// stored, typing "NIGHT" shows the error and, since parameters is reset to null, asks
			// again.
			while (true)
			{
				bool found = false;
				if (parameters == null)
				{
					name = TextEditDialog.Show(Language.Current.NewPresetLabel, Language.Current.PresetNameLabel);
				}
				if (name == null)
				{
					break;
				}
				foreach (Parameters p in Parameters.PresetsList)
				{
					if (p.Name.ToLower() == name.ToLower() || p.ToString().ToLower() == name.ToLower())
					{
						found = true;
						parameters = p;
						break;
					}
				}
				if (!found)
				{
					// The new preset copies the current values, is marked as a user preset, gets a
					// row, and is then applied.
					parameters = Parameters.Current.Clone();
					parameters.Name = name;
					parameters.User = true;
					Parameters.AddPreset(parameters);
					UpdatePresets();
					Parameters.SetValues(parameters);

					break;
				}
				else
				{
					XtraMessageBox.Show(Language.Current.PresetNameAlredyExistsMessage, Language.Current.NewPresetLabel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					parameters = null;
				}
			}
		}

        private void _UpdatePresetItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Preset preset = (Preset)(_DeletePresetItem.Tag);

            Parameters parameters = Parameters.Current.Clone();
            parameters.Name = preset.Parameters.Name;
            parameters.User = preset.Parameters.User;
            // Name and User come from the old preset so the row stays the same preset; Modify true
            // is what makes Restore available for a built-in one afterwards.
            parameters.Modify = true;

            // The old entry is swapped for the new one; the row keeps its position but now points
            // at the new object.
            Parameters.RemovePreset(preset.Parameters);
            Parameters.AddPreset(parameters);

            preset.Parameters = parameters;

			if (Static.HDR != null)
			{
				preset.UpdateImage(Static.HDR.GetPresetBitmap(parameters), false);
			}
			
			Parameters.SetValues(parameters);
        }
        private void _UpdatePresetItemB_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Toolbar buttons act on Preset.Current by placing it where the menu handler reads its
            // target.
            _DeletePresetItem.Tag = Preset.Current;
            _UpdatePresetItem_ItemClick(null, null);
        }

        private void _DeletePresetItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Preset preset = (Preset)(_DeletePresetItem.Tag);
            Parameters.RemovePreset(preset.Parameters);
            // The row leaves the panel and is then cleared, unhooked and disposed, so this control
            // keeps no reference to it.
            _FlowLayout.Controls.Remove(preset);
            preset.Clear();
            preset.MouseDown -= new MouseEventHandler(Preset_MouseDown);
            preset.Dispose();

			if (_FlowLayout.Controls.Count > 0)
				_FlowLayout.Height = _FlowLayout.Controls.Count * (_FlowLayout.Controls[0].Height + 4) + 4;
			else
				_FlowLayout.Height = 4;

            // No row is current after a deletion, so the toolbar row commands stay disabled until
            // a parameter change matches a row again.
            _UpdatePresetItemB.Enabled = false;
            _RestorePresetItemB.Enabled = false;
            _DeletePresetItemB.Enabled = false;
        }
        private void _DeletePresetItemB_ItemClick(object sender, ItemClickEventArgs e)
        {
            _DeletePresetItem.Tag = Preset.Current;
            _DeletePresetItem_ItemClick(null, null);
        }

        private void _RestorePresetItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Preset preset = (Preset)(_DeletePresetItem.Tag);

            // The preset's default values replace the stored ones; the copy gets Modify false, so
            // Restore is hidden for it again.
            Parameters parameters = Parameters.GetDefault(preset.Parameters);

            Parameters newparameters = parameters.Clone();
            newparameters.Modify = false;

            Parameters.RemovePreset(preset.Parameters);
            Parameters.AddPreset(newparameters);

            preset.Parameters = newparameters;

            if (Static.HDR != null)
			{
				preset.UpdateImage(Static.HDR.GetPresetBitmap(newparameters), false);
			}
			
			Parameters.SetValues(newparameters);
        }
		private void _RestorePresetItemB_ItemClick(object sender, ItemClickEventArgs e)
		{
			_DeletePresetItem.Tag = Preset.Current;
			_RestorePresetItem_ItemClick(null, null);
		}
        private void _ThumbnailsItemB_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // The property persists the choice to settings and re-lays out the rows.
            Thumbnails = _ThumbnailsItemB.Checked;
        }

        private void _ExportPresetItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Preset preset = Preset.Current;
			
			// The dialog suggests the current row's name, but the file receives a copy of the
			// current values named after the chosen file: saving as "Warm.prs" stores Name "Warm",
			// flagged as user and modified.
			_SaveFileDialog.FileName = preset.Parameters.Name;
			
            if (_SaveFileDialog.ShowDialog() == DialogResult.OK)
            {
                FileInfo fi = new FileInfo(_SaveFileDialog.FileName);
                Parameters parameters = Parameters.Current.Clone();
                parameters.Name = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);
                parameters.User = true;
                parameters.Modify = true;
                try
                {
                    parameters.Serialize(_SaveFileDialog.FileName);
                }
                catch (Exception exception)
                {
					XtraMessageBox.Show(exception.Message, Language.Current.ExportPresetLabel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
		private void _ImportPresetItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (_OpenFileDialog.ShowDialog() == DialogResult.OK)
			{
				// Each file is handled on its own: a failure shows its message and the loop
				// continues with the next file.
				foreach (string fileName in _OpenFileDialog.FileNames)
				{
					int index = 0;
					try
					{
						Parameters parameters = Parameters.Deserialize(fileName);
						while (true)
						{
							// Suffixes make imported names unique: if "Warm" exists, "Warm 1" is
							// tried, then "Warm 2", using the same case-insensitive test as new
							// presets; index restarts at 0 for every file.
							string name = index > 0 ? parameters.Name + " " + index.ToString() : parameters.Name;
							
							bool found = false;
							foreach (Parameters p in Parameters.PresetsList)
							{
								if (p.Name.ToLower() == name.ToLower() || p.ToString().ToLower() == name.ToLower())
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								parameters.Name = name;
								Parameters.AddPreset(parameters);
								UpdatePresets();
								// Each imported preset is applied in turn, so with several files
								// the last one imported ends up active.
								Parameters.SetValues(parameters);

								break;
							}
							else
							{
								index++;
							}
						}
					}
					catch (Exception exception)
					{
						XtraMessageBox.Show(exception.Message, Language.Current.ImportPresetLabel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
	}
}
