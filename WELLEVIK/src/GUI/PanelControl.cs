using System.ComponentModel;
using System.Windows.Forms;

namespace WELLEVIK.GUI
{
	/// <summary>
	/// Chart surface of ParameterChartControl: a double-buffered panel that takes the focus and reports
	/// the mouse wheel as MouseWheel2 without letting the scrollable parent scroll.
	/// </summary>
	public class PanelControl : Panel
	{
		public event MouseEventHandler MouseWheel2;

		public PanelControl(IContainer container)
		{
			container.Add(this);
			DoubleBuffered = true;
			ResizeRedraw = true;
			SetStyle(ControlStyles.Selectable, true);
			TabStop = true;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (MouseWheel2 != null)
				MouseWheel2(this, e);
			HandledMouseEventArgs handled = e as HandledMouseEventArgs;
			if (handled != null)
				handled.Handled = true;
			else
				base.OnMouseWheel(e);
		}
	}
}
