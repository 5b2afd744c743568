/*
 * Builds a stack of bound editors for the tone settings: two hue charts and ten sliders, each
 * wired by ParameterControl.Add to one property of the bound parameters object and to one label of
 * the current language. The parameters binding starts on Parameters.Current and is pointed at a
 * new object whenever the source parameters change. A global parameters change resets every
 * binding and reloads both charts' points from Parameters.Current. The constructor runs that reset
 * once, so the panel opens in step with the current values.
 */
using System;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// The Light panel: hue charts for brightness and lights brightness, and sliders for the other
	/// tone values, bound to the parameters being edited (Parameters.Current or a local mask).
	/// </summary>
	public class LightPanel : DevExpress.XtraEditors.XtraUserControl
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Both binding sources are created inside components, so they are disposed along with the
		/// panel.
		/// </summary>
		private BindingSource _ParametersDataBind;
		private BindingSource _LanguageDataBind;
		private BrightnessControl _Brightness;
		private BrightnessControl _LightsBrightness;

		public LightPanel()
		{
			this.components = new System.ComponentModel.Container();
			this._ParametersDataBind = new BindingSource(this.components);
			this._LanguageDataBind = new BindingSource(this.components);
			this._ParametersDataBind.DataSource = Parameters.Current;
			this._LanguageDataBind.DataSource = Language.CurrentDataBind;
			this.SuspendLayout();
			// The last argument is the minValue handed to ParameterControl.Add: -100 for the two
			// charts and five of the sliders, 0 for the other five.
			this._Brightness = this.Add(new BrightnessControl(), "Brightness", "BrightnessLabel", -100);
			this._LightsBrightness = this.Add(new BrightnessControl() { Lights = true }, "LightsBrightness", "LightsBrightnessLabel", -100);
			this.Add(new ParameterControl() { Height = 26 }, "Contrast", "ContrastLabel", -100);
			this.Add(new ParameterControl() { Height = 26 }, "Highlights", "HighlightsLabel", -100);
			this.Add(new ParameterControl() { Height = 26 }, "HighlightProtection", "HighlightProtectionLabel", -100);
			this.Add(new ParameterControl() { Height = 26 }, "ShadowProtection", "ShadowsLabel", 0);
			this.Add(new ParameterControl() { Height = 26 }, "MidtoneContrast", "MidtoneContrastLabel", -100);
			this.Add(new ParameterControl() { Height = 26 }, "Microdetails", "MicrodetailsLabel", 0);
			this.Add(new ParameterControl() { Height = 26 }, "LightsMicrodetails", "LightsMicrodetailsLabel", 0);
			this.Add(new ParameterControl() { Height = 26 }, "Microcontrast", "MicrocontrastLabel", 0);
			this.Add(new ParameterControl() { Height = 26 }, "Black", "BlackLabel", 0);
			this.Add(new ParameterControl() { Height = 26 }, "Sharpening", "SharpeningLabel", 0);
			// Both charts start enabled; Static_SourceParametersChangedEvent later enables them
			// only for mask number 0.
			this._Brightness.ChartEnabled = this._LightsBrightness.ChartEnabled = true;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CausesValidation = false;
			this.DoubleBuffered = true;
			this.Size = new System.Drawing.Size(200, 534);
			this.ResumeLayout(false);

			Parameters.ParametersChangedEvent += new EventHandler(this.ParametersChangedEvent);
			Static.SourceParametersChangedEvent += new Parameters.ParameterEventHandler(this.Static_SourceParametersChangedEvent);
			// Called once with a null sender and null args, so the bindings and chart points show
			// the current values from the start.
			this.ParametersChangedEvent(null, null);
		}

		/// <summary>
		/// T is inferred from the control passed in, so the caller gets its own type back without a
		/// cast, e.g. BrightnessControl for the two charts.
		/// </summary>
		private T Add<T>(T control, string parameter, string label, int minValue) where T : ParameterChartControl
		{
			return ParameterControl.Add(this, control, this._ParametersDataBind, this._LanguageDataBind, parameter, label, minValue);
		}

		/// <summary>
		/// The sliders edit the new source; the charts only the base image's values.
		/// </summary>
		private void Static_SourceParametersChangedEvent(Parameters parameters)
		{
			this._ParametersDataBind.DataSource = parameters;
			// e.g. MaskNumber 2 disables both charts while the sliders edit the mask; switching
			// back to 0 enables them again.
			this._Brightness.ChartEnabled = this._LightsBrightness.ChartEnabled = (parameters.MaskNumber == 0);
		}

		private void ParametersChangedEvent(object sender, EventArgs e)
		{
			// The whole parameter object may have changed without per-property notifications.
			this._ParametersDataBind.ResetBindings(true);
			// The points always come from Parameters.Current, whichever object the binding
			// currently points at.
			this._Brightness.Points = Parameters.Current.BrightnessPoints;
			this._LightsBrightness.Points = Parameters.Current.LightsBrightnessPoints;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
