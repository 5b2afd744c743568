using System.Drawing;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// A dock panel with a size limit that DockManager.UpdatePanels keeps, and the sides it may be
	/// docked to.
	/// </summary>
	public class DockPanel : DevExpress.XtraBars.Docking.DockPanel
	{
		public DockPanel(System.ComponentModel.IContainer container)
		{
			// Registering with the container lets it dispose the panel with its other components.
			container.Add(this);
		}

		/// <summary>
		/// Largest size of the panel; -1 leaves that side unbounded.
		/// </summary>
		public Size MaxSize { get; set; } = new Size(-1, -1);

		/// <summary>
		/// Set by the designer and kept only: the panels are not dragged from one side to another.
		/// </summary>
		public bool AllowDockBottom { get; set; } = true;
		public bool AllowDockLeft { get; set; } = true;
		public bool AllowDockRight { get; set; } = true;
		public bool AllowDockTop { get; set; } = true;
		public bool AllowFill { get; set; } = true;
	}
}
