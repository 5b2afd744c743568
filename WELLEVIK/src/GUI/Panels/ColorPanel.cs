/*
 * Builds a scrolling column of colour controls in code and binds them all through one
 * BindingSource to a Parameters object: a slider pair per name in a list, two hue charts and two
 * clickable white balance labels. The source event rebinds that BindingSource and decides whether
 * the charts are active. The parameters event re-reads bound values and reloads chart points. The
 * constructor subscribes the handlers and runs two of them once to fill the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// The Color panel: hue charts for hue and lights hue, sliders for saturation, the colour
	/// channels and warmth with their lights twins, and the two white balance pickers, bound to the
	/// parameters being edited. It scrolls where its dock is lower than its controls.
	/// </summary>
	public class ColorPanel : DevExpress.XtraEditors.XtraUserControl
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Starts bound to Parameters.Current, then to whatever object the source event supplies;
		/// the white balance double click resets that object.
		/// </summary>
		private BindingSource _ParametersDataBind;
		private BindingSource _LanguageDataBind;
		private ToolTip _ToolTip;
		private Label _WhiteBalance;
		private Label _LightsWhiteBalance;
		private HueControl _Hue;
		private HueControl _LightsHue;

		public ColorPanel()
		{
			this.components = new System.ComponentModel.Container();
			this._ParametersDataBind = new BindingSource(this.components);
			this._LanguageDataBind = new BindingSource(this.components);
			this._ToolTip = new ToolTip(this.components);
			this._ParametersDataBind.DataSource = Parameters.Current;
			this._LanguageDataBind.DataSource = Language.CurrentDataBind;
			this.SuspendLayout();
			string[] names = { "Saturation", "Hue", "Red", "Green", "Blue", "Warmth" };
			foreach (string name in names)
			{
				// Hue gets HueControls instead of sliders, kept in fields so their charts and
				// points can be set later.
				if (name == "Hue")
				{
					this._Hue = ParameterControl.Add(this, new HueControl(), this._ParametersDataBind, this._LanguageDataBind, "ColorHue", "HueLabel", -100);
					this._LightsHue = ParameterControl.Add(this, new HueControl() { Lights = true }, this._ParametersDataBind, this._LanguageDataBind, "ColorLightsHue", "LightsHueLabel", -100);
					continue;
				}
				// For example, "Red" binds ColorRed with RedLabel and ColorLightsRed with
				// LightsRedLabel, so each slider is added just before its lights twin.
				ParameterControl.Add(this, new ParameterControl() { Height = 25 }, this._ParametersDataBind, this._LanguageDataBind, "Color" + name, name + "Label", -100);
				ParameterControl.Add(this, new ParameterControl() { Height = 25 }, this._ParametersDataBind, this._LanguageDataBind, "ColorLights" + name, "Lights" + name + "Label", -100);
			}
			this._WhiteBalance = this.AddWhiteBalance("WhiteBalanceLabel", false);
			this._LightsWhiteBalance = this.AddWhiteBalance("LightsWhiteBalanceLabel", true);
			// Charts start enabled; the source event may turn them off.
			this._Hue.ChartEnabled = this._LightsHue.ChartEnabled = true;
			this.AutoScroll = true;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CausesValidation = false;
			this.DoubleBuffered = true;
			this.Size = new Size(200, 351);
			this.ResumeLayout(false);

			Parameters.ParametersChangedEvent += new EventHandler(this.ParametersChangedEvent);
			Static.SourceParametersChangedEvent += new Parameters.ParameterEventHandler(this.Static_SourceParametersChangedEvent);
			Language.LanguageChangedEvent += new EventHandler(this.Language_LanguageChangedEvent);
			// Called once with nulls to set the tooltips and load values; neither handler uses its
			// arguments.
			this.Language_LanguageChangedEvent(null, null);
			this.ParametersChangedEvent(null, null);
		}

		/// <summary>
		/// A click starts the picker (the next click in the image sets the white balance), a double
		/// click resets the white balance.
		/// </summary>
		private Label AddWhiteBalance(string label, bool lights)
		{
			Label control = new Label();
			control.DataBindings.Add(new Binding("Text", this._LanguageDataBind, label, true));
			control.Cursor = Cursors.Hand;
			control.Dock = DockStyle.Top;
			control.Font = new Font("Tahoma", 7.5F);
			control.Height = 25;
			control.Padding = new Padding(2, 0, 0, 0);
			control.TextAlign = ContentAlignment.MiddleLeft;
			control.Click += delegate
			{
				Static.Lights = lights;
				Static.WBCheck = true;
			};
			control.DoubleClick += delegate
			{
				Parameters parameters = (Parameters)this._ParametersDataBind.DataSource;
				// The main label resets both the main and the lights balance to 1; the lights
				// label resets only the lights one.
				if (!lights)
					parameters.WhiteBalanceR = parameters.WhiteBalanceG = parameters.WhiteBalanceB = 1f;
				parameters.LightsWhiteBalanceR = parameters.LightsWhiteBalanceG = parameters.LightsWhiteBalanceB = 1f;
				// A double click raises Click first, which set WBCheck; clearing it here drops
				// that pending pick.
				Static.WBCheck = false;
				parameters.Changed();
				Static.ParameterChanged(control.Text + ": reset");
			};
			this.Controls.Add(control);
			// BringToFront makes this label dock after the controls added before it, so among
			// top-docked controls it sits below them.
			control.BringToFront();
			return control;
		}

		private void Language_LanguageChangedEvent(object sender, EventArgs e)
		{
			this._ToolTip.SetToolTip(this._WhiteBalance, Language.Current.WhiteBalanceTip);
			this._ToolTip.SetToolTip(this._LightsWhiteBalance, Language.Current.LightsWhiteBalanceTip);
		}

		/// <summary>
		/// The sliders edit the new source; the charts only the base image's values.
		/// </summary>
		private void Static_SourceParametersChangedEvent(Parameters parameters)
		{
			this._ParametersDataBind.DataSource = parameters;
			// Only a MaskNumber of 0 leaves the charts editable.
			this._Hue.ChartEnabled = this._LightsHue.ChartEnabled = (parameters.MaskNumber == 0);
		}

		private void ParametersChangedEvent(object sender, EventArgs e)
		{
			// ResetBindings(true) makes every bound control re-read its value.
			this._ParametersDataBind.ResetBindings(true);
			// The points come from Parameters.Current, not from the bound object, so the charts
			// keep the base image's values.
			this._Hue.Points = Parameters.Current.HuePoints;
			this._LightsHue.Points = Parameters.Current.LightsHuePoints;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
