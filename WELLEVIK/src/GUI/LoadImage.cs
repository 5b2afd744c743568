/*
 * Shows the options for loading images and keeps them between openings of the dialog. The static
 * fields hold the last confirmed choices: the constructor copies them into the controls, and
 * FormClosed writes them back only when the dialog ends with OK. For HDR input the color-profile
 * list holds three built-in profiles followed by the entries of ICC.Profiles, so a list index
 * minus 3 is the position in ICC.Profiles and Settings.Default.ColorProfiles. The language handler
 * is subscribed in the constructor and unsubscribed on close.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
    /// <summary>
    /// Load images dialog.
    /// </summary>
    public partial class LoadImage : DevExpress.XtraEditors.XtraForm
    {
		#region Fields

		/// <summary>
		/// Save size reduction.
		/// </summary>
		private static int _Resize = 1;

		/// <summary>
		/// Save aligment value.
		/// </summary>
		private static bool _Alignment = true;

		/// <summary>
		/// Save deghosting value.
		/// </summary>
		private static bool _Deghosting = true;

		/// <summary>
		/// Save panorama value.
		/// </summary>
		private static bool _Panorama = false;

		/// <summary>
		/// Image is HDR.
		/// </summary>
		private bool _HDR = false;

		/// <summary>
		/// Icc profile.
		/// </summary>
		public byte[] ColorProfile;

		#endregion


		#region Public

		/// <summary>
		/// Constructor.
		/// </summary>
		public LoadImage(bool hdr, bool raw)
        {
            // The controls are created here, so every later line in the constructor depends on
            // this call running first.
            InitializeComponent();
			_HDR = hdr;

			Resize.Value = _Resize;
			NoiseReduction.Value = Settings.Default.NoiseReduction;
			// FormClosed uses the same Enabled test, so while the boxes are disabled the saved
			// alignment and deghosting values are neither shown nor overwritten.
			if (Alignment.Enabled)
			{
				Alignment.Checked = _Alignment;
				Deghosting.Checked = _Deghosting;
			}
			Panorama.Checked = _Panorama;

			if (_HDR)
			{
				_ColorProfile.Properties.Items.Add(ICC.sRGB_IEC61966_2_1);
				_ColorProfile.Properties.Items.Add(ICC.AdobeRGB);
				_ColorProfile.Properties.Items.Add(ICC.ProPhoto);
				foreach (ICCProfile icc in ICC.Profiles)
				{
					_ColorProfile.Properties.Items.Add(icc);
				}
				// A saved index past the end falls back to the first built-in profile. For
				// example, a saved 4 with only four items (indexes 0 to 3) selects 0.
				_ColorProfile.SelectedIndex = Settings.Default.LoadHDRProfile < _ColorProfile.Properties.Items.Count ? Settings.Default.LoadHDRProfile : 0;
				// Both panels sit at the same location, so at most one of them may be visible.
				_NoisePanel.Visible = false;
			}
			else
			{
				_ColorProfilePanel.Visible = false;
				if (!raw)
				{
					_NoisePanel.Visible = false;
					// When the input is neither HDR nor RAW, both panels are hidden and the dialog
					// is made shorter.
					Size = new System.Drawing.Size(Size.Width, 138);
				}
			}

			//Language
			_LanguageDataBind.DataSource = Language.CurrentDataBind;
			Language.LanguageChangedEvent += Language_LanguageChangedEvent;
			// Calling the handler once here sets up the tooltips in the current language before
			// any change event arrives.
			Language_LanguageChangedEvent(null, null);
        }

		/// <summary>
		/// Language.
		/// </summary>
		private void Language_LanguageChangedEvent(object sender, EventArgs e)
		{
			DevExpress.Utils.SuperToolTipSetupArgs superTooltip = new DevExpress.Utils.SuperToolTipSetupArgs();
			superTooltip.Contents.Text = Language.Current.SizeReductionTip;
			// The first call creates the tooltip and later calls reuse it.
			Resize.SuperTip = Resize.SuperTip ?? new DevExpress.Utils.SuperToolTip();
			Resize.SuperTip.Setup(superTooltip);

			superTooltip = new DevExpress.Utils.SuperToolTipSetupArgs();
			superTooltip.Contents.Text = Language.Current.NoiseReductionInRawTip;
			NoiseReduction.SuperTip = NoiseReduction.SuperTip ?? new DevExpress.Utils.SuperToolTip();
			NoiseReduction.SuperTip.Setup(superTooltip);

			superTooltip = new DevExpress.Utils.SuperToolTipSetupArgs();
			superTooltip.Contents.Text = Language.Current.AlignmentImagesTip;
			Alignment.SuperTip = Alignment.SuperTip ?? new DevExpress.Utils.SuperToolTip();
			Alignment.SuperTip.Setup(superTooltip);

			superTooltip = new DevExpress.Utils.SuperToolTipSetupArgs();
			superTooltip.Contents.Text = Language.Current.DeghostingAndNoiseReductionTip;
			Deghosting.SuperTip = Deghosting.SuperTip ?? new DevExpress.Utils.SuperToolTip();
			Deghosting.SuperTip.Setup(superTooltip);

			superTooltip = new DevExpress.Utils.SuperToolTipSetupArgs();
			superTooltip.Contents.Text = Language.Current.PanoramaModeTip;
			Panorama.SuperTip = Panorama.SuperTip ?? new DevExpress.Utils.SuperToolTip();
			Panorama.SuperTip.Setup(superTooltip);
		}


		#endregion


		#region Private

		private void LoadImage_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview is set, so these keys reach the form even while a child control has
			// focus.
			if(e.KeyCode == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
				Close();
				return;
			}

			if(e.KeyCode == Keys.Return)
			{
				DialogResult = DialogResult.OK;
				Close();
			}
			return;
		}

		private void Resize_EditValueChanging(object sender, ChangingEventArgs e)
		{
		}

		/// <summary>
		/// Dialog closing.
		/// </summary>
		private void LoadImage_FormClosed(object sender, FormClosedEventArgs e)
		{
			// On cancel the stored choices and ColorProfile stay as they were.
			if (DialogResult == DialogResult.OK)
			{
				_Resize = (int)Resize.Value;
				if (Alignment.Enabled)
				{
					_Alignment = Alignment.Checked;
					_Deghosting = Deghosting.Checked;
				}
				_Panorama = Panorama.Checked;
				if (_HDR)
				{
					ColorProfile = ((ICCProfile)_ColorProfile.SelectedItem).Data;
				}
			}

			// The noise-reduction value is saved whatever the dialog result.
			Settings.Default.NoiseReduction = (int)NoiseReduction.Value;

			//Language
			Language.LanguageChangedEvent -= Language_LanguageChangedEvent;
		}

		/// <summary>
		/// Color profile combobox changed index.
		/// </summary>
		private void _ColorProfile_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_HDR)
			{
				Settings.Default.LoadHDRProfile = _ColorProfile.SelectedIndex;
			}
			// The remove button is offered only for profiles the user added, which sit past the
			// three built-ins.
			_ColorProfile.Properties.Buttons[1].Visible = _ColorProfile.SelectedIndex > 2;
		}

		/// <summary>
		/// Add or remove color profile.
		/// </summary>
		private void _ColorProfile_Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// Button 0 is the Up button, used to add profiles, and button 1 is the Down button,
			// used to remove one.
			if (e.Button.Index == 0)
			{
				//Add profile.
				if (_OpenFileDialog.ShowDialog() == DialogResult.OK)
				{
					foreach (string fileName in _OpenFileDialog.FileNames)
					{
						//Add to settings.
						System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
						Settings.Default.ColorProfiles.Add(fileName);
						// The display name is the file name without its extension, so "photo.icm"
						// becomes "photo".
						ICCProfile iccProfile = new ICCProfile(fileName, fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length));
						ICC.Profiles.Add(iccProfile);
						_ColorProfile.Properties.Items.Add(iccProfile);
						Settings.Save();
						Static.AddHdrProfile(iccProfile);
					}
					return;
				}
			}
			else if (e.Button.Index == 1)
			{
				//Remove profile.
				int index = _ColorProfile.SelectedIndex;
				// With the three built-ins ahead of them, selection 4 removes entry 1 from both
				// lists. The selected index is copied first because it is reset to 0 below.
				ICC.Profiles.RemoveAt(_ColorProfile.SelectedIndex - 3);
				Settings.Default.ColorProfiles.RemoveAt(_ColorProfile.SelectedIndex - 3);
				_ColorProfile.Properties.Items.RemoveAt(_ColorProfile.SelectedIndex);
				_ColorProfile.SelectedIndex = 0;
				Settings.Save();
				Static.RemoveHdrProfile(index);
			}
		}

		#endregion
	}
}
