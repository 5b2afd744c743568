using System.Windows.Forms;

namespace WELLEVIK.GUI.Panels
{
	/// <summary>
	/// Panel with double buffering switched on so that custom painting does not flicker.
	/// </summary>
	public class BufferedPanel : Panel
	{
		private System.ComponentModel.IContainer components;

		public BufferedPanel()
		{
			InitializeComponent();
			DoubleBuffered = true;
		}

		public BufferedPanel(System.ComponentModel.IContainer container)
		{
			// Registering with the container lets the container dispose this panel along with its
			// other components.
			container.Add(this);
			InitializeComponent();
			DoubleBuffered = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
