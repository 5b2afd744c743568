/*
 * Docks two editors for the vignette amount (-100 to 100) and midpoint (0 to 100) of the shared
 * current Parameters, with their labels bound to the current language. The constructor hooks two
 * static events and Dispose unhooks them.
 */
using System;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	public class VignettePanel : DevExpress.XtraEditors.XtraUserControl
	{
		private System.ComponentModel.IContainer components;
		private ParameterControl _Midpoint;
		private System.Windows.Forms.BindingSource _ParametersDataBind;
		private ParameterControl _Amount;
		private System.Windows.Forms.BindingSource _LanguageDataBind;

		public VignettePanel()
		{
			InitializeComponent();

			Parameters.ParametersChangedEvent += new EventHandler(ParametersChangedEvent);

			// Replaces the design-time type sources set in InitializeComponent with the live
			// objects, so the editors read and write Parameters.Current.
			_ParametersDataBind.DataSource = Parameters.Current;
			_LanguageDataBind.DataSource = Language.CurrentDataBind;

			Static.SourceParametersChangedEvent += Static_SourceParametersChangedEvent;
		}

		private void Static_SourceParametersChangedEvent(Parameters parameters)
		{
			// The panel is usable only while the source's MaskNumber is 0.
			Enabled = (parameters.MaskNumber == 0);
		}

		private void Static_ControlsEnableChangedEvent(object sender, EventArgs e)
		{
			Enabled = Static.ControlsEnable;
		}

		#region Event Handlers
		private void ParametersChangedEvent(object sender, EventArgs e)
		{
			var parameters = (Parameters)_ParametersDataBind.DataSource;
			if (parameters != null)
			{
				// ResetBindings(true) rereads every bound value, so the editors show changes made
				// elsewhere.
				_ParametersDataBind.ResetBindings(true);
			}
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			// The static events hold a reference to this panel, so both handlers must be removed.
			// The new delegate still matches, because delegate equality compares target and
			// method.
			Parameters.ParametersChangedEvent -= new EventHandler(ParametersChangedEvent);
			Static.SourceParametersChangedEvent -= Static_SourceParametersChangedEvent;
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._ParametersDataBind = new System.Windows.Forms.BindingSource(this.components);
			this._LanguageDataBind = new System.Windows.Forms.BindingSource(this.components);
			this._Midpoint = new WELLEVIK.GUI.Panels.ParameterControl();
			this._Amount = new WELLEVIK.GUI.Panels.ParameterControl();
			((System.ComponentModel.ISupportInitialize)(this._ParametersDataBind)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).BeginInit();
			this.SuspendLayout();
			// 
			// _ParametersDataBind
			// 
			this._ParametersDataBind.AllowNew = false;
			this._ParametersDataBind.DataSource = typeof(WELLEVIK.Parameters);
			// 
			// _LanguageDataBind
			// 
			this._LanguageDataBind.DataSource = typeof(WELLEVIK.Language);
			// 
			// _Midpoint
			// 
			this._Midpoint.CausesValidation = false;
			this._Midpoint.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this._ParametersDataBind, "VignetteMidpoint", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this._Midpoint.DataBindings.Add(new System.Windows.Forms.Binding("Label", this._LanguageDataBind, "VignetteMidpointLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this._Midpoint.Dock = System.Windows.Forms.DockStyle.Top;
			this._Midpoint.EditValue = 50;
			this._Midpoint.Label = "Midpoint";
			this._Midpoint.Location = new System.Drawing.Point(0, 24);
			this._Midpoint.MaximumSize = new System.Drawing.Size(300, 26);
			this._Midpoint.MaxValue = 100;
			this._Midpoint.MinimumSize = new System.Drawing.Size(150, 26);
			this._Midpoint.MinValue = 0;
			this._Midpoint.Name = "_Midpoint";
			this._Midpoint.Size = new System.Drawing.Size(200, 26);
			this._Midpoint.TabIndex = 62;
			// 
			// _Amount
			// 
			this._Amount.CausesValidation = false;
			this._Amount.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this._ParametersDataBind, "VignetteAmount", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this._Amount.DataBindings.Add(new System.Windows.Forms.Binding("Label", this._LanguageDataBind, "VignetteAmountLabel", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this._Amount.Dock = System.Windows.Forms.DockStyle.Top;
			this._Amount.Label = "Amount";
			this._Amount.Location = new System.Drawing.Point(0, 0);
			this._Amount.MaximumSize = new System.Drawing.Size(300, 24);
			this._Amount.MaxValue = 100;
			this._Amount.MinimumSize = new System.Drawing.Size(150, 24);
			this._Amount.MinValue = -100;
			this._Amount.Name = "_Amount";
			this._Amount.Size = new System.Drawing.Size(200, 24);
			this._Amount.TabIndex = 67;
			// 
			// VignettePanel
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CausesValidation = false;
			this.Controls.Add(this._Midpoint);
			this.Controls.Add(this._Amount);
			this.DoubleBuffered = true;
			this.MaximumSize = new System.Drawing.Size(300, 428);
			this.MinimumSize = new System.Drawing.Size(100, 5);
			this.Name = "VignettePanel";
			this.Size = new System.Drawing.Size(200, 55);
			((System.ComponentModel.ISupportInitialize)(this._ParametersDataBind)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._LanguageDataBind)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
