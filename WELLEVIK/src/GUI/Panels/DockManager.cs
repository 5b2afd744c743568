using System;
using System.Drawing;
using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// The dock manager of the main window, which also keeps every panel within its MaxSize.
	/// </summary>
	public class DockManager : DevExpress.XtraBars.Docking.DockManager
	{
		public DockManager(System.ComponentModel.IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// Shrinks each panel, docked or floating, that is larger than its MaxSize (the last panel of a
		/// stack still takes the rest of it). Runs on every resize of the main window, also before the
		/// panels are added.
		/// </summary>
		public void UpdatePanels()
		{
			foreach (DevExpress.XtraBars.Docking.DockPanel panel in this.RootPanels)
				UpdatePanel(panel);
		}

		private static void UpdatePanel(Control control)
		{
			DockPanel panel = control as DockPanel;
			if (panel != null)
			{
				// A floating panel fills its float form, so the form is the one to shrink.
				Size size = panel.FloatForm != null ? panel.FloatForm.ClientSize : panel.Size;
				Size limited = new Size(panel.MaxSize.Width > 0 ? Math.Min(size.Width, panel.MaxSize.Width) : size.Width, panel.MaxSize.Height > 0 ? Math.Min(size.Height, panel.MaxSize.Height) : size.Height);
				if (limited != size && panel.FloatForm != null)
					panel.FloatForm.ClientSize = limited;
				else if (limited != size)
					panel.Size = limited;
			}
			foreach (Control child in control.Controls)
				if (child is DevExpress.XtraBars.Docking.DockPanel)
					UpdatePanel(child);
		}
	}
}
