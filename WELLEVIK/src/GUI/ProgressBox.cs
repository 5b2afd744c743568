using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Progress window of a long task (building an image). The task calls every member on the UI
	/// thread: Show opens the window without blocking, SetValue and Increase move the bar, Close ends
	/// it. The Cancel button raises Cancel; the task then stops and calls Close(false).
	/// </summary>
	public class ProgressBox : XtraForm, IProgress
	{
		private readonly Label _Label = new Label();
		private readonly ProgressBar _ProgressBar = new ProgressBar();
		private readonly Button _CancelButton = new Button();
		private bool _Closing;

		public event EventHandler Cancel;

		/// <summary>
		/// The window's own Cancel button (hides Form.CancelButton so that callers can disable it).
		/// </summary>
		public new Button CancelButton
		{
			get { return _CancelButton; }
		}

		public ProgressBox(string caption)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 104);

			_Label.SetBounds(12, 12, 336, 20);
			_Label.Text = Language.Current.InitializingLabel;
			_ProgressBar.SetBounds(12, 36, 336, 20);
			_CancelButton.SetBounds(273, 68, 75, 26);
			_CancelButton.Text = Language.Current.CancelLabel;
			_CancelButton.Click += new EventHandler(_CancelButton_Click);
			Controls.AddRange(new Control[] { _Label, _ProgressBar, _CancelButton });
		}

		private void _CancelButton_Click(object sender, EventArgs e)
		{
			_CancelButton.Enabled = false;
			if (Cancel != null)
				Cancel(this, EventArgs.Empty);
		}

		public void Init(string label, int max)
		{
			SetValue(label, max, 0);
		}

		public void SetValue(int value)
		{
			_ProgressBar.Value = Math.Max(0, Math.Min(_ProgressBar.Maximum, value));
		}

		public void SetValue(string label, int maxValue, int value)
		{
			_Label.Text = label;
			_ProgressBar.Maximum = Math.Max(1, maxValue);
			SetValue(value);
		}

		public void Increase()
		{
			SetValue(_ProgressBar.Value + 1);
		}

		/// <summary>
		/// Opens the window over its owner without blocking.
		/// </summary>
		public new bool Show()
		{
			base.Show(Owner);
			return true;
		}

		/// <summary>
		/// Closes the window with the task's result (true = done, false = cancelled or failed).
		/// </summary>
		public void Close(bool result)
		{
			_Closing = true;
			DialogResult = result ? DialogResult.OK : DialogResult.Cancel;
			Close();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Closing by the user (Esc, Alt+F4) counts as Cancel; only the task closes the window.
			if (!_Closing && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				if (_CancelButton.Enabled)
					_CancelButton_Click(this, EventArgs.Empty);
			}
			base.OnFormClosing(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
