// Stands in for DevExpress.XtraBars.Docking (DevExpress WinForms). Dock panels are plain panels: a root panel is
// docked to its side of the form; a panel holding other dock panels stacks them (split) or shows one at a time
// with tabs below (Tabbed); a panel without dock-panel children draws its Text as a caption above its content.
// Floating panels live in borderless float forms moved by their caption. Auto-hidden panels become tabs on the
// form's edge and slide out while the mouse is on them.
// Layouts are saved and restored in this stand-in's own XML format (element DockLayout).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraBars.Docking
{
	/// <summary>Docks the root panels on the form, owns the float forms and the auto-hide strips, and saves and
	/// restores the layout.</summary>
	public class DockManager : Component, ISupportInitialize
	{
		private readonly DockingOptions dockingOptions = new DockingOptions();
		private readonly List<DockPanel> rootPanels = new List<DockPanel>();
		private readonly List<string> topZIndexControls = new List<string>();
		private readonly List<DockPanel> panels = new List<DockPanel>();
		private readonly Dictionary<DockStyle, AutoHideStrip> strips = new Dictionary<DockStyle, AutoHideStrip>();
		private Control form;

		public DockManager(IContainer container)
		{
			if(container != null)
			{
				container.Add(this);
			}
		}

		/// <summary>Kept only: there are no close or maximize buttons; auto-hidden panels always hide at once.</summary>
		public DockingOptions DockingOptions
		{
			get { return this.dockingOptions; }
		}

		/// <summary>The form whose sides the root panels dock to, and which owns the float forms. Its Shown event
		/// also counts as becoming visible: Mono raises no VisibleChanged for a form whose WindowState goes from
		/// Maximized to Normal in OnLoad.</summary>
		public Control Form
		{
			get { return this.form; }
			set
			{
				if(this.form != null)
				{
					this.form.VisibleChanged -= this.OnFormVisibleChanged;
				}
				if(this.form is Form)
				{
					((Form)this.form).Shown -= this.OnFormVisibleChanged;
				}
				this.form = value;
				if(this.form != null)
				{
					this.form.VisibleChanged += this.OnFormVisibleChanged;
				}
				if(this.form is Form)
				{
					((Form)this.form).Shown += this.OnFormVisibleChanged;
				}
			}
		}

		/// <summary>The top-level panels (docked to the form or floating) as the designer lists them.</summary>
		public List<DockPanel> RootPanels
		{
			get { return this.rootPanels; }
		}

		/// <summary>Kept only.</summary>
		public List<string> TopZIndexControls
		{
			get { return this.topZIndexControls; }
		}

		/// <summary>Kept only.</summary>
		public bool ValidateFloatFormChildrenOnDeactivate { get; set; }

		internal bool Initialized { get; private set; }

		internal List<DockPanel> Panels
		{
			get { return this.panels; }
		}

		public void BeginInit()
		{
		}

		/// <summary>Takes charge of the root panels and everything inside them: floats the floating ones and applies
		/// the visibility each panel was given.</summary>
		public void EndInit()
		{
			if(this.Initialized)
			{
				return;
			}
			this.Initialized = true;
			foreach(DockPanel root in this.rootPanels)
			{
				this.Register(root);
			}
			foreach(DockPanel panel in this.panels.ToArray())
			{
				if(panel.Dock == DockingStyle.Float && !(panel.Parent is DockPanel))
				{
					panel.MakeFloat();
				}
				else
				{
					panel.ApplyDock();
				}
			}
			foreach(DockPanel panel in this.panels.ToArray())
			{
				panel.ApplyVisibility(DockVisibility.Visible);
			}
		}

		/// <summary>Writes the layout to an XML file.</summary>
		public void SaveLayoutToXml(string path)
		{
			using(FileStream stream = File.Create(path))
			{
				this.SaveLayoutToStream(stream);
			}
		}

		/// <summary>Reads a layout written by SaveLayoutToXml; a file in another format throws InvalidDataException.</summary>
		public void RestoreLayoutFromXml(string path)
		{
			using(FileStream stream = File.OpenRead(path))
			{
				this.RestoreLayoutFromStream(stream);
			}
		}

		/// <summary>Writes every panel's place, size, float bounds and visibility; the stream stays open.</summary>
		public void SaveLayoutToStream(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, CloseOutput = false };
			using(XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("DockLayout");
				foreach(DockPanel panel in this.Ordered())
				{
					DockPanel parent = panel.ContainerParent;
					writer.WriteStartElement("Panel");
					writer.WriteAttributeString("ID", panel.ID.ToString());
					writer.WriteAttributeString("Parent", parent != null ? parent.ID.ToString() : "");
					writer.WriteAttributeString("Index", (parent != null ? parent.ChildPanels(true).IndexOf(panel) : 0).ToString(CultureInfo.InvariantCulture));
					writer.WriteAttributeString("Dock", panel.Dock.ToString());
					writer.WriteAttributeString("Visibility", panel.Visibility.ToString());
					writer.WriteAttributeString("Tabbed", panel.Tabbed.ToString());
					writer.WriteAttributeString("Active", panel.ActiveChild != null ? panel.ActiveChild.ID.ToString() : "");
					writer.WriteAttributeString("Size", Format(panel.RequestedSize));
					writer.WriteAttributeString("FloatLocation", Format(new Size(panel.FloatLocation)));
					writer.WriteAttributeString("FloatSize", Format(panel.FloatSize));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>Puts the panels back as a saved layout has them; panels it does not name stay as they are.</summary>
		public void RestoreLayoutFromStream(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			document.Load(stream);
			if(document.DocumentElement == null || document.DocumentElement.Name != "DockLayout")
			{
				throw new InvalidDataException("Not a layout of this dock manager.");
			}
			Dictionary<Guid, DockPanel> byId = new Dictionary<Guid, DockPanel>();
			foreach(DockPanel panel in this.panels)
			{
				byId[panel.ID] = panel;
			}
			foreach(DockPanel panel in this.panels.ToArray())
			{
				panel.Visibility = DockVisibility.Visible;
			}
			List<KeyValuePair<DockPanel, XmlElement>> restored = new List<KeyValuePair<DockPanel, XmlElement>>();
			foreach(XmlElement entry in document.DocumentElement.GetElementsByTagName("Panel"))
			{
				DockPanel panel;
				if(!byId.TryGetValue(new Guid(entry.GetAttribute("ID")), out panel))
				{
					continue;
				}
				restored.Add(new KeyValuePair<DockPanel, XmlElement>(panel, entry));
				DockingStyle dock = (DockingStyle)Enum.Parse(typeof(DockingStyle), entry.GetAttribute("Dock"));
				DockPanel parent = null;
				string parentId = entry.GetAttribute("Parent");
				if(parentId.Length > 0)
				{
					byId.TryGetValue(new Guid(parentId), out parent);
				}
				panel.RequestedSize = ParseSize(entry.GetAttribute("Size"));
				panel.FloatSize = ParseSize(entry.GetAttribute("FloatSize"));
				panel.FloatLocation = (Point)ParseSize(entry.GetAttribute("FloatLocation"));
				if(parent != null)
				{
					panel.DockInto(parent, Int32.Parse(entry.GetAttribute("Index"), CultureInfo.InvariantCulture), dock);
				}
				else
				{
					panel.Dock = dock;
					panel.Size = panel.RequestedSize;
				}
				panel.Tabbed = Boolean.Parse(entry.GetAttribute("Tabbed"));
			}
			foreach(KeyValuePair<DockPanel, XmlElement> pair in restored)
			{
				string active = pair.Value.GetAttribute("Active");
				DockPanel child;
				if(active.Length > 0 && byId.TryGetValue(new Guid(active), out child))
				{
					pair.Key.ActiveChild = child;
				}
				pair.Key.Visibility = (DockVisibility)Enum.Parse(typeof(DockVisibility), pair.Value.GetAttribute("Visibility"));
				pair.Key.PerformLayout();
			}
		}

		/// <summary>Makes the manager responsible for a panel and the panels inside it.</summary>
		internal void Register(DockPanel panel)
		{
			if(!this.panels.Contains(panel))
			{
				this.panels.Add(panel);
				panel.Manager = this;
			}
			foreach(Control child in panel.Controls)
			{
				if(child is DockPanel)
				{
					this.Register((DockPanel)child);
				}
			}
		}

		/// <summary>The panels parents first, each container's children in their order.</summary>
		private List<DockPanel> Ordered()
		{
			List<DockPanel> result = new List<DockPanel>();
			foreach(DockPanel panel in this.panels)
			{
				if(panel.ContainerParent == null)
				{
					this.AddOrdered(panel, result);
				}
			}
			return result;
		}

		private void AddOrdered(DockPanel panel, List<DockPanel> result)
		{
			result.Add(panel);
			foreach(DockPanel child in panel.ChildPanels(true))
			{
				this.AddOrdered(child, result);
			}
		}

		/// <summary>The form that owns the float forms, when it is on screen.</summary>
		internal Form VisibleOwner
		{
			get
			{
				Form owner = this.form != null ? this.form.FindForm() : null;
				return owner != null && owner.Visible ? owner : null;
			}
		}

		/// <summary>Shows a float form once the owning form is on screen, with the owner's opacity.</summary>
		internal void ShowFloat(FloatForm floatForm)
		{
			Form owner = this.VisibleOwner;
			if(owner != null && !floatForm.Visible)
			{
				floatForm.Opacity = owner.Opacity;
				floatForm.Show(owner);
				// Raised once the owner is mapped too, for displays without a window manager.
				floatForm.BeginInvoke(new MethodInvoker(floatForm.BringToFront));
			}
		}

		/// <summary>Shows the floating panels and lays out every panel once the form is on screen.</summary>
		private void OnFormVisibleChanged(object sender, EventArgs e)
		{
			if(this.form.Visible)
			{
				foreach(DockPanel panel in this.panels)
				{
					if(panel.FloatForm != null && panel.Visibility == DockVisibility.Visible)
					{
						this.ShowFloat(panel.FloatForm);
					}
					panel.PerformLayout();
				}
			}
		}

		/// <summary>Takes a panel out of its place and shows it as a tab on the form's edge at the side of its root panel.</summary>
		internal void BeginAutoHide(DockPanel panel)
		{
			DockPanel root = panel;
			while(root.Parent is DockPanel)
			{
				root = (DockPanel)root.Parent;
			}
			DockStyle side = root.Dock == DockingStyle.Left ? DockStyle.Left : root.Dock == DockingStyle.Bottom ? DockStyle.Bottom : DockStyle.Right;
			AutoHideStrip strip;
			if(!this.strips.TryGetValue(side, out strip))
			{
				strip = new AutoHideStrip(this, side);
				this.strips[side] = strip;
				this.form.Controls.Add(strip);
				// Inside the bars, outside the root panels: docked just before the outermost root panel on that side.
				int index = this.form.Controls.Count - 1;
				foreach(Control control in this.form.Controls)
				{
					if(control is DockPanel && control != panel)
					{
						index = Math.Min(index, this.form.Controls.GetChildIndex(control) + 1);
					}
				}
				this.form.Controls.SetChildIndex(strip, index);
			}
			DockPanel container = panel.Parent as DockPanel;
			panel.AutoHideParent = container;
			panel.AutoHideIndex = container != null ? container.IndexOf(panel) : 0;
			if(panel.Parent != null)
			{
				panel.Parent.Controls.Remove(panel);
			}
			panel.Visible = false;
			this.form.Controls.Add(panel);
			panel.BringToFront();
			strip.Add(panel);
			if(container != null)
			{
				container.PerformLayout();
			}
		}

		/// <summary>Puts an auto-hidden panel back where it was.</summary>
		internal void EndAutoHide(DockPanel panel)
		{
			foreach(AutoHideStrip strip in this.strips.Values)
			{
				strip.Remove(panel);
			}
			DockPanel container = panel.AutoHideParent;
			panel.AutoHideParent = null;
			if(container != null)
			{
				panel.DockInto(container, panel.AutoHideIndex, panel.Dock);
			}
			else if(panel.Parent != null)
			{
				panel.ApplyDock();
			}
		}

		private static string Format(Size size)
		{
			return size.Width.ToString(CultureInfo.InvariantCulture) + "," + size.Height.ToString(CultureInfo.InvariantCulture);
		}

		private static Size ParseSize(string text)
		{
			string[] parts = text.Split(',');
			return new Size(Int32.Parse(parts[0], CultureInfo.InvariantCulture), Int32.Parse(parts[1], CultureInfo.InvariantCulture));
		}
	}

	/// <summary>Options of the dock manager (kept only).</summary>
	public class DockingOptions
	{
		public bool HideImmediatelyOnAutoHide { get; set; }
		public bool ShowCloseButton { get; set; }
		public bool ShowMaximizeButton { get; set; }
	}

	/// <summary>Options of a panel (kept only: panels have no buttons).</summary>
	public class DockPanelOptions
	{
		public bool ShowCloseButton { get; set; }
		public bool ShowMaximizeButton { get; set; }
	}

	/// <summary>The borderless window that holds a floating panel.</summary>
	public class FloatForm : Form
	{
		internal FloatForm(DockPanel panel)
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = panel.Text;
			DevExpress.XtraEditors.Palette.ApplyDark(this);
		}
	}

	/// <summary>A dock panel: see the top of this file.</summary>
	public class DockPanel : Panel
	{
		internal const int CaptionHeight = 20;
		private const int TabHeight = 22;
		private const int Gap = 2;
		private readonly DockPanelOptions options = new DockPanelOptions();
		private DockingStyle dock = DockingStyle.Fill;
		private DockVisibility visibility;
		private DockPanel activeChild;
		private bool tabbed;
		private Point floatLocation;
		private FloatForm floatForm;
		private DockPanel lastParent;
		private int lastIndex;
		private Size requested;
		private bool fixedSize;
		private bool arranging;
		private Point captionGrab;
		private bool captionDrag;

		public DockPanel()
		{
			this.ID = Guid.NewGuid();
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			this.UpdatePadding();
		}

		internal DockManager Manager;
		internal DockPanel AutoHideParent;
		internal int AutoHideIndex;

		/// <summary>The child shown by a tabbed panel.</summary>
		public DockPanel ActiveChild
		{
			get { return this.activeChild; }
			set
			{
				this.activeChild = value;
				this.PerformLayout();
				this.Invalidate();
			}
		}

		/// <summary>Where the panel is: a side of the form or Fill for a root panel, Float for a float form. Inside a
		/// container the side is ignored; Float takes the panel out, another value puts a floating panel back.</summary>
		public new DockingStyle Dock
		{
			get { return this.dock; }
			set
			{
				this.dock = value;
				if(this.Manager == null || !this.Manager.Initialized)
				{
					this.ApplyDock();
				}
				else if(value == DockingStyle.Float)
				{
					this.MakeFloat();
				}
				else if(this.floatForm != null && this.lastParent != null)
				{
					this.DockInto(this.lastParent, this.lastIndex, value);
				}
				else if(this.floatForm != null)
				{
					this.DockToForm();
				}
				else
				{
					this.ApplyDock();
				}
			}
		}

		/// <summary>The screen position of the float form; setting it moves a floating panel.</summary>
		public Point FloatLocation
		{
			get { return this.floatLocation; }
			set
			{
				this.floatLocation = value;
				if(this.floatForm != null)
				{
					this.floatForm.Location = value;
				}
			}
		}

		/// <summary>The size the panel gets when it floats.</summary>
		public Size FloatSize { get; set; }

		/// <summary>Kept only.</summary>
		public bool FloatVertical { get; set; }

		/// <summary>Identifies the panel in saved layouts.</summary>
		public Guid ID { get; set; }

		public DockPanelOptions Options
		{
			get { return this.options; }
		}

		/// <summary>Kept only.</summary>
		public DockingStyle SavedDock { get; set; }

		/// <summary>Kept only.</summary>
		public int SavedIndex { get; set; }

		/// <summary>Kept only.</summary>
		public DockPanel SavedParent { get; set; }

		/// <summary>Kept only.</summary>
		public bool SavedTabbed { get; set; }

		/// <summary>Shows the child panels one at a time, with a tab for each below.</summary>
		public bool Tabbed
		{
			get { return this.tabbed; }
			set
			{
				this.tabbed = value;
				this.PerformLayout();
				this.Invalidate();
			}
		}

		/// <summary>The float form while the panel floats, otherwise null.</summary>
		public FloatForm FloatForm
		{
			get { return this.floatForm; }
		}

		/// <summary>Visible, or AutoHide (a tab on the form's edge that slides the panel out).</summary>
		public DockVisibility Visibility
		{
			get { return this.visibility; }
			set
			{
				DockVisibility old = this.visibility;
				this.visibility = value;
				if(this.Manager != null && this.Manager.Initialized)
				{
					this.ApplyVisibility(old);
				}
			}
		}

		/// <summary>The size asked for by the designer or code; a stacked child gets this height (or width).</summary>
		internal Size RequestedSize
		{
			get { return this.requested; }
			set { this.requested = value; }
		}

		/// <summary>The container this panel belongs to, also while it is auto-hidden.</summary>
		internal DockPanel ContainerParent
		{
			get { return this.AutoHideParent ?? this.Parent as DockPanel; }
		}

		/// <summary>The dock panels inside this one; with all, also the auto-hidden ones at their places.</summary>
		internal List<DockPanel> ChildPanels(bool all)
		{
			List<DockPanel> children = new List<DockPanel>();
			foreach(Control child in this.Controls)
			{
				DockPanel panel = child as DockPanel;
				if(panel != null && (all || panel.visibility == DockVisibility.Visible))
				{
					children.Add(panel);
				}
			}
			if(all && this.Manager != null)
			{
				foreach(DockPanel panel in this.Manager.Panels)
				{
					if(panel.AutoHideParent == this)
					{
						children.Insert(Math.Min(panel.AutoHideIndex, children.Count), panel);
					}
				}
			}
			return children;
		}

		internal int IndexOf(DockPanel child)
		{
			return child.AutoHideParent == this ? child.AutoHideIndex : this.Controls.GetChildIndex(child);
		}

		private bool IsContainer
		{
			get { return this.ChildPanels(true).Count > 0 || this.Controls.Count == 0 && this.Text.Length == 0; }
		}

		private bool IsRoot
		{
			get { return !(this.Parent is DockPanel) && this.floatForm == null && this.AutoHideParent == null; }
		}

		/// <summary>Docks a root panel to its side of the form; panels inside containers or float forms are placed by those.</summary>
		internal void ApplyDock()
		{
			DockStyle style = DockStyle.None;
			if(this.Parent is FloatForm)
			{
				style = DockStyle.Fill;
			}
			else if(!(this.Parent is DockPanel) && this.AutoHideParent == null)
			{
				switch(this.dock)
				{
					case DockingStyle.Bottom: style = DockStyle.Bottom; break;
					case DockingStyle.Left: style = DockStyle.Left; break;
					case DockingStyle.Right: style = DockStyle.Right; break;
					case DockingStyle.Fill: style = DockStyle.Fill; break;
				}
			}
			base.Dock = style;
			this.UpdatePadding();
		}

		/// <summary>Moves the panel into a float form of FloatSize at FloatLocation (or where it is now).</summary>
		internal void MakeFloat()
		{
			this.dock = DockingStyle.Float;
			if(this.visibility == DockVisibility.AutoHide && this.Manager != null)
			{
				this.visibility = DockVisibility.Visible;
				this.Manager.EndAutoHide(this);
			}
			if(this.floatForm != null && this.Parent == this.floatForm)
			{
				return;
			}
			Point location = this.floatLocation;
			if(location.IsEmpty && this.Parent != null && this.IsHandleCreated)
			{
				location = this.PointToScreen(Point.Empty);
			}
			Size size = !this.FloatSize.IsEmpty ? this.FloatSize : !this.requested.IsEmpty ? this.requested : this.Size;
			this.FloatSize = size;
			DockPanel container = this.Parent as DockPanel;
			if(container != null)
			{
				this.lastParent = container;
				this.lastIndex = container.IndexOf(this);
			}
			if(this.Parent != null)
			{
				this.Parent.Controls.Remove(this);
			}
			this.floatForm = new FloatForm(this);
			this.floatForm.ClientSize = size;
			this.floatForm.Location = location;
			this.floatLocation = location;
			this.floatForm.Controls.Add(this);
			this.ApplyDock();
			this.Visible = this.visibility == DockVisibility.Visible;
			if(this.visibility == DockVisibility.Visible && this.Manager != null)
			{
				this.Manager.ShowFloat(this.floatForm);
			}
			if(container != null)
			{
				container.PerformLayout();
			}
		}

		/// <summary>Puts the panel into a container at the given position.</summary>
		internal void DockInto(DockPanel container, int index, DockingStyle dock)
		{
			this.dock = dock;
			if(this.Parent != container)
			{
				// Leaving auto-hide may already put the panel back into this container.
				this.Detach();
				if(this.Parent != container)
				{
					container.Controls.Add(this);
				}
			}
			container.Controls.SetChildIndex(this, Math.Max(0, Math.Min(index, container.Controls.Count - 1)));
			this.ApplyDock();
			this.Visible = this.visibility == DockVisibility.Visible;
			container.PerformLayout();
		}

		/// <summary>Docks a floating root panel back to its side of the form, inside the bars and outside the Fill control.</summary>
		private void DockToForm()
		{
			Control form = this.Manager != null ? this.Manager.Form : null;
			if(form == null)
			{
				return;
			}
			this.Detach();
			form.Controls.Add(this);
			int index = form.Controls.Count - 1;
			foreach(Control control in form.Controls)
			{
				if(control.Dock == DockStyle.Fill && control != this)
				{
					index = form.Controls.GetChildIndex(control) + 1;
					break;
				}
			}
			form.Controls.SetChildIndex(this, index);
			this.ApplyDock();
			this.Visible = this.visibility == DockVisibility.Visible;
		}

		/// <summary>Takes the panel out of its float form or container.</summary>
		private void Detach()
		{
			if(this.AutoHideParent != null && this.Manager != null)
			{
				this.Manager.EndAutoHide(this);
			}
			Control parent = this.Parent;
			if(parent != null)
			{
				parent.Controls.Remove(this);
			}
			if(this.floatForm != null)
			{
				FloatForm old = this.floatForm;
				this.floatForm = null;
				old.Dispose();
			}
			if(parent is DockPanel)
			{
				parent.PerformLayout();
			}
		}

		/// <summary>Applies the visibility after a change from the old value.</summary>
		internal void ApplyVisibility(DockVisibility old)
		{
			if(old == DockVisibility.AutoHide && this.AutoHideParent != null)
			{
				this.Manager.EndAutoHide(this);
			}
			if(this.visibility == DockVisibility.AutoHide)
			{
				if(this.AutoHideParent == null && this.floatForm == null && this.Manager.Form != null)
				{
					this.Manager.BeginAutoHide(this);
				}
				return;
			}
			this.Visible = true;
			if(this.floatForm != null)
			{
				this.Manager.ShowFloat(this.floatForm);
			}
			if(this.Parent is DockPanel)
			{
				this.Parent.PerformLayout();
			}
		}

		/// <summary>Shows an auto-hidden panel next to its tab, or hides it again.</summary>
		internal void SlideOut(Rectangle bounds, bool show)
		{
			this.requested = this.requested.IsEmpty ? this.Size : this.requested;
			if(show)
			{
				this.arranging = true;
				this.Bounds = bounds;
				this.arranging = false;
				this.Visible = true;
				this.BringToFront();
			}
			else
			{
				this.Visible = false;
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			DockPanel parent = this.Parent as DockPanel;
			if(!this.arranging && (parent == null || !parent.arranging) && this.AutoHideParent == null)
			{
				// A size set by code once the manager runs is kept as it is; designer sizes are only preferences.
				this.fixedSize = this.Manager != null && this.Manager.Initialized && (specified & BoundsSpecified.Size) != 0;
				if((specified & BoundsSpecified.Width) != 0)
				{
					this.requested.Width = width;
				}
				if((specified & BoundsSpecified.Height) != 0)
				{
					this.requested.Height = height;
				}
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			this.ApplyDock();
			if(this.Manager != null && this.Parent is DockPanel)
			{
				this.Manager.Register(this);
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if(e.Control is ControlContainer)
			{
				e.Control.Dock = DockStyle.Fill;
			}
			this.UpdatePadding();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			this.Invalidate();
			if(this.Parent != null)
			{
				this.Parent.Invalidate();
			}
			if(this.floatForm != null)
			{
				this.floatForm.Text = this.Text;
			}
		}

		/// <summary>Room for the caption of a panel with content.</summary>
		private void UpdatePadding()
		{
			Padding padding = new Padding(0, this.IsContainer ? 0 : CaptionHeight, 0, 0);
			if(this.Padding != padding)
			{
				this.Padding = padding;
			}
		}

		/// <summary>Stacks or tabs the child panels.</summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if(this.arranging)
			{
				return;
			}
			List<DockPanel> children = this.ChildPanels(false);
			if(children.Count == 0)
			{
				return;
			}
			this.arranging = true;
			try
			{
				Rectangle area = this.ClientRectangle;
				if(this.tabbed)
				{
					DockPanel active = children.Contains(this.activeChild) ? this.activeChild : children[0];
					foreach(DockPanel child in children)
					{
						child.Visible = child == active;
					}
					active.SetBounds(area.X, area.Y, area.Width, Math.Max(0, area.Height - TabHeight));
				}
				else
				{
					bool horizontal = this.IsRoot && this.dock == DockingStyle.Bottom;
					int[] sizes = this.StackSizes(children, horizontal ? area.Width : area.Height, horizontal);
					int position = horizontal ? area.X : area.Y;
					for(int i = 0; i < children.Count; i++)
					{
						children[i].Visible = true;
						if(horizontal)
						{
							children[i].SetBounds(position, area.Y, sizes[i], area.Height);
						}
						else
						{
							children[i].SetBounds(area.X, position, area.Width, sizes[i]);
						}
						position += sizes[i] + Gap;
					}
				}
			}
			finally
			{
				this.arranging = false;
			}
			this.Invalidate();
		}

		/// <summary>Each child gets its requested size and the last one without a size fixed by code the rest (none:
		/// the rest stays empty); when space runs short the children give up space from the bottom up, down to a
		/// caption's height.</summary>
		private int[] StackSizes(List<DockPanel> children, int total, bool horizontal)
		{
			int count = children.Count;
			int[] sizes = new int[count];
			int fill = children.FindLastIndex(child => !child.fixedSize);
			int used = Gap * (count - 1);
			for(int i = 0; i < count; i++)
			{
				Size wanted = children[i].RequestedSize.IsEmpty ? children[i].Size : children[i].RequestedSize;
				sizes[i] = i == fill ? CaptionHeight : Math.Max(CaptionHeight, horizontal ? wanted.Width : wanted.Height);
				used += sizes[i];
			}
			if(fill >= 0 && used < total)
			{
				sizes[fill] += total - used;
			}
			for(int i = count - 1; i >= 0 && used > total; i--)
			{
				int take = Math.Min(used - total, sizes[i] - CaptionHeight);
				sizes[i] -= take;
				used -= take;
			}
			return sizes;
		}

		/// <summary>The tab of each child of a tabbed panel, along the bottom.</summary>
		private List<KeyValuePair<DockPanel, Rectangle>> Tabs()
		{
			List<KeyValuePair<DockPanel, Rectangle>> tabs = new List<KeyValuePair<DockPanel, Rectangle>>();
			List<DockPanel> children = this.ChildPanels(false);
			Rectangle area = this.ClientRectangle;
			for(int i = 0; i < children.Count; i++)
			{
				int left = area.X + area.Width * i / children.Count;
				int right = area.X + area.Width * (i + 1) / children.Count;
				tabs.Add(new KeyValuePair<DockPanel, Rectangle>(children[i], new Rectangle(left, area.Bottom - TabHeight, right - left, TabHeight)));
			}
			return tabs;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			bool dark = Skin.Dark;
			Color captionBack = dark ? Color.FromArgb(72, 72, 72) : SystemColors.ActiveCaption;
			Color captionFore = dark ? Skin.Fore : SystemColors.ActiveCaptionText;
			if(!this.IsContainer)
			{
				Rectangle caption = new Rectangle(0, 0, this.Width, CaptionHeight);
				using(SolidBrush back = new SolidBrush(captionBack))
				{
					e.Graphics.FillRectangle(back, caption);
				}
				TextRenderer.DrawText(e.Graphics, this.Text, this.Font, new Rectangle(caption.X + 4, caption.Y, caption.Width - 4, caption.Height), captionFore,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				if(this.floatForm != null)
				{
					using(Pen frame = new Pen(captionBack))
					{
						e.Graphics.DrawRectangle(frame, 0, 0, this.Width - 1, this.Height - 1);
					}
				}
			}
			if(this.tabbed)
			{
				List<DockPanel> children = this.ChildPanels(false);
				DockPanel active = children.Contains(this.activeChild) ? this.activeChild : children.Count > 0 ? children[0] : null;
				foreach(KeyValuePair<DockPanel, Rectangle> tab in this.Tabs())
				{
					using(SolidBrush back = new SolidBrush(tab.Key == active ? captionBack : this.BackColor))
					{
						e.Graphics.FillRectangle(back, tab.Value);
					}
					e.Graphics.DrawRectangle(SystemPens.ControlDark, tab.Value.X, tab.Value.Y, tab.Value.Width - 1, tab.Value.Height - 1);
					TextRenderer.DrawText(e.Graphics, tab.Key.Text, this.Font, tab.Value, tab.Key == active ? captionFore : this.ForeColor,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
				}
			}
		}

		/// <summary>A click on a tab shows that child; dragging the caption moves a floating panel.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if(e.Button != MouseButtons.Left)
			{
				return;
			}
			if(this.tabbed)
			{
				foreach(KeyValuePair<DockPanel, Rectangle> tab in this.Tabs())
				{
					if(tab.Value.Contains(e.Location))
					{
						this.ActiveChild = tab.Key;
						return;
					}
				}
			}
			this.captionDrag = this.floatForm != null && !this.IsContainer && e.Y < CaptionHeight;
			this.captionGrab = e.Location;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(this.captionDrag && this.floatForm != null)
			{
				this.FloatLocation = new Point(this.floatForm.Left + e.X - this.captionGrab.X, this.floatForm.Top + e.Y - this.captionGrab.Y);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.captionDrag = false;
		}
	}

	/// <summary>The client area of a dock panel; it fills the panel below the caption.</summary>
	public class ControlContainer : Panel
	{
	}

	/// <summary>The tabs of the auto-hidden panels on one side of the form.</summary>
	internal class AutoHideStrip : Control
	{
		private const int Thickness = 22;
		private readonly DockManager manager;
		private readonly List<DockPanel> panels = new List<DockPanel>();
		private readonly Timer timer = new Timer();
		private DockPanel shown;

		internal AutoHideStrip(DockManager manager, DockStyle side)
		{
			this.manager = manager;
			this.Dock = side;
			this.Size = new Size(Thickness, Thickness);
			this.Visible = false;
			this.timer.Interval = 200;
			this.timer.Tick += this.OnTick;
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
		}

		private bool Vertical
		{
			get { return this.Dock == DockStyle.Left || this.Dock == DockStyle.Right; }
		}

		internal void Add(DockPanel panel)
		{
			this.panels.Add(panel);
			this.Visible = true;
			this.Invalidate();
		}

		internal void Remove(DockPanel panel)
		{
			if(this.panels.Remove(panel))
			{
				if(this.shown == panel)
				{
					this.shown = null;
					this.timer.Stop();
				}
				this.Visible = this.panels.Count > 0;
				this.Invalidate();
			}
		}

		/// <summary>One tab per panel, sized to its caption.</summary>
		private List<Rectangle> Tabs()
		{
			List<Rectangle> tabs = new List<Rectangle>();
			int position = 0;
			foreach(DockPanel panel in this.panels)
			{
				int length = TextRenderer.MeasureText(panel.Text, this.Font).Width + 16;
				tabs.Add(this.Vertical ? new Rectangle(0, position, Thickness, length) : new Rectangle(position, 0, length, Thickness));
				position += length + 2;
			}
			return tabs;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			List<Rectangle> tabs = this.Tabs();
			for(int i = 0; i < tabs.Count; i++)
			{
				Rectangle tab = tabs[i];
				e.Graphics.FillRectangle(SystemBrushes.ControlDark, tab);
				if(this.Vertical)
				{
					// The caption runs top to bottom.
					e.Graphics.TranslateTransform(tab.Right, tab.Top);
					e.Graphics.RotateTransform(90);
					TextRenderer.DrawText(e.Graphics, this.panels[i].Text, this.Font, new Rectangle(0, 0, tab.Height, tab.Width), this.ForeColor,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
					e.Graphics.ResetTransform();
				}
				else
				{
					TextRenderer.DrawText(e.Graphics, this.panels[i].Text, this.Font, tab, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			List<Rectangle> tabs = this.Tabs();
			for(int i = 0; i < tabs.Count; i++)
			{
				if(tabs[i].Contains(e.Location) && this.shown != this.panels[i])
				{
					this.Show(this.panels[i], tabs[i]);
				}
			}
		}

		/// <summary>Slides a panel out beside the strip, level with its tab.</summary>
		private void Show(DockPanel panel, Rectangle tab)
		{
			if(this.shown != null)
			{
				this.shown.SlideOut(Rectangle.Empty, false);
			}
			Control form = this.Parent;
			Size size = panel.RequestedSize.IsEmpty ? panel.Size : panel.RequestedSize;
			size = new Size(Math.Max(size.Width, 100), Math.Max(size.Height, 100));
			Rectangle bounds;
			switch(this.Dock)
			{
				case DockStyle.Left: bounds = new Rectangle(this.Right, this.Top + tab.Top, size.Width, size.Height); break;
				case DockStyle.Bottom: bounds = new Rectangle(this.Left + tab.Left, this.Top - size.Height, size.Width, size.Height); break;
				default: bounds = new Rectangle(this.Left - size.Width, this.Top + tab.Top, size.Width, size.Height); break;
			}
			if(form != null)
			{
				bounds.Y = Math.Max(0, Math.Min(bounds.Y, form.ClientSize.Height - bounds.Height));
				bounds.X = Math.Max(0, Math.Min(bounds.X, form.ClientSize.Width - bounds.Width));
			}
			panel.SlideOut(bounds, true);
			this.shown = panel;
			this.timer.Start();
		}

		/// <summary>Hides the slid-out panel once the mouse is neither on it nor on the strip.</summary>
		private void OnTick(object sender, EventArgs e)
		{
			if(this.shown == null || this.shown.IsDisposed)
			{
				this.timer.Stop();
				return;
			}
			Point mouse = Control.MousePosition;
			if(!this.shown.RectangleToScreen(this.shown.ClientRectangle).Contains(mouse) && !this.RectangleToScreen(this.ClientRectangle).Contains(mouse))
			{
				this.shown.SlideOut(Rectangle.Empty, false);
				this.shown = null;
				this.timer.Stop();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	public enum DockingStyle
	{
		Float,
		Bottom,
		Left,
		Right,
		Fill
	}

	public enum DockVisibility
	{
		Visible,
		AutoHide
	}
}
