using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// Slider and number box for one parameter: a ParameterChartControl without its hue chart, so
	/// it keeps the chart control's gestures (set default, reset) and history entries.
	/// </summary>
	public class ParameterControl : ParameterChartControl
	{
		/// <summary>
		/// Takes the hue table that the base class resamples on a reset; a slider has no chart to use it.
		/// </summary>
		private readonly float[] _Table = new float[360];

		public ParameterControl()
		{
			this.Controls["_Panel"].Visible = false;
			this.Size = new System.Drawing.Size(200, 24);
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Tables
		{
			get { return this._Table; }
		}

		/// <summary>
		/// Binds the control's value to a property of the parameters and its label to a Language
		/// label, and docks it below the controls the owner got before.
		/// </summary>
		internal static T Add<T>(Control owner, T control, BindingSource parameters, BindingSource language, string parameter, string label, int minValue) where T : ParameterChartControl
		{
			control.CausesValidation = false;
			control.DataBindings.Add(new Binding("EditValue", parameters, parameter, true, DataSourceUpdateMode.OnPropertyChanged));
			control.DataBindings.Add(new Binding("Label", language, label, true, DataSourceUpdateMode.OnPropertyChanged));
			control.MinValue = minValue;
			control.MaxValue = 100;
			control.Dock = DockStyle.Top;
			owner.Controls.Add(control);
			control.BringToFront();
			return control;
		}
	}
}
