// Stands in for DevExpress.XtraBars (DevExpress WinForms), part 1: the bar manager, bars, dock controls, links,
// popup menus and shortcuts. Each bar becomes a ToolStrip inside its dock control; each link of a bar or menu
// becomes a ToolStripItem made by its bar item (Bars.Items.cs), which keeps it up to date.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	/// <summary>Owns the bars, items and repository items of a form or user control, and builds the bars at EndInit.</summary>
	public class BarManager : Component, ISupportInitialize
	{
		private readonly List<Bar> bars = new List<Bar>();
		private readonly List<BarDockControl> dockControls = new List<BarDockControl>();
		private readonly List<RepositoryItem> repositoryItems = new List<RepositoryItem>();
		private readonly BarManagerItems items;
		private Control form;
		private bool built;

		public BarManager(IContainer container)
		{
			this.items = new BarManagerItems(this);
			if(container != null)
			{
				container.Add(this);
			}
		}

		/// <summary>Kept only: bars are never customized.</summary>
		public bool AllowCustomization { get; set; }

		/// <summary>Kept only.</summary>
		public bool AllowMoveBarOnToolbar { get; set; }

		/// <summary>Kept only.</summary>
		public bool AllowQuickCustomization { get; set; }

		/// <summary>Kept only.</summary>
		public bool AllowShowToolbarsPopup { get; set; }

		/// <summary>Kept only.</summary>
		public int MaxItemId { get; set; }

		public List<Bar> Bars
		{
			get { return this.bars; }
		}

		/// <summary>The dock controls in the order top, bottom, left, right.</summary>
		public List<BarDockControl> DockControls
		{
			get { return this.dockControls; }
		}

		public List<RepositoryItem> RepositoryItems
		{
			get { return this.repositoryItems; }
		}

		public BarManagerItems Items
		{
			get { return this.items; }
		}

		/// <summary>The form or user control that shows the bars; its keys trigger the items' shortcuts.</summary>
		public Control Form
		{
			get { return this.form; }
			set
			{
				if(this.form != null)
				{
					this.form.KeyDown -= this.OnFormKeyDown;
				}
				this.form = value;
				if(this.form != null)
				{
					this.form.KeyDown += this.OnFormKeyDown;
				}
			}
		}

		public Bar MainMenu { get; set; }

		public Bar StatusBar { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			if(!this.built)
			{
				this.built = true;
				this.BuildBars();
			}
		}

		/// <summary>Docks the dock controls on their sides and puts each bar into the one on its side.</summary>
		private void BuildBars()
		{
			DockStyle[] sides = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };
			for(int i = 0; i < this.dockControls.Count; i++)
			{
				this.dockControls[i].Dock = sides[i % 4];
				this.dockControls[i].Size = Size.Empty;
			}
			foreach(Bar bar in this.bars)
			{
				int side = bar.DockStyle == BarDockStyle.Bottom ? 1 : 0;
				if(side < this.dockControls.Count)
				{
					this.dockControls[side].AddBar(bar.CreateStrip(bar == this.StatusBar));
				}
			}
		}

		/// <summary>Runs the item whose shortcut matches the key, when it is enabled and shown.</summary>
		private void OnFormKeyDown(object sender, KeyEventArgs e)
		{
			if(e.Handled)
			{
				return;
			}
			foreach(BarItem item in this.items)
			{
				if(item.ItemShortcut != null && item.ItemShortcut.Key == e.KeyData && item.Enabled && item.Visibility != BarItemVisibility.Never)
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
					item.PerformClick();
					return;
				}
			}
		}
	}

	/// <summary>All items of a bar manager, also those created later.</summary>
	public class BarManagerItems : IEnumerable<BarItem>
	{
		private readonly BarManager manager;
		private readonly List<BarItem> items = new List<BarItem>();

		internal BarManagerItems(BarManager manager)
		{
			this.manager = manager;
		}

		public void AddRange(BarItem[] items)
		{
			foreach(BarItem item in items)
			{
				item.Manager = this.manager;
				this.items.Add(item);
			}
		}

		/// <summary>Creates a check item with the given caption and state, and adds it to the manager.</summary>
		public BarCheckItem CreateCheckItem(string caption, bool check)
		{
			BarCheckItem item = new BarCheckItem();
			item.Caption = caption;
			item.Checked = check;
			this.AddRange(new BarItem[] { item });
			return item;
		}

		public IEnumerator<BarItem> GetEnumerator()
		{
			return ((IEnumerable<BarItem>)this.items.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	/// <summary>A tool bar or status bar: a row of links shown as a ToolStrip.</summary>
	public class Bar
	{
		private readonly LinkPersistInfoCollection linksPersistInfo = new LinkPersistInfoCollection();
		private readonly BarOptions optionsBar = new BarOptions();

		public string BarName { get; set; }

		public string Text { get; set; }

		/// <summary>Kept only: bars stay where they are docked.</summary>
		public BarCanDockStyle CanDockStyle { get; set; }

		/// <summary>Kept only.</summary>
		public int DockCol { get; set; }

		/// <summary>Kept only.</summary>
		public int DockRow { get; set; }

		/// <summary>Extra space on each side of an item, in pixels.</summary>
		public int BarItemHorzIndent { get; set; }

		/// <summary>The side of the form the bar is docked on (Top or Bottom).</summary>
		public BarDockStyle DockStyle { get; set; }

		public LinkPersistInfoCollection LinksPersistInfo
		{
			get { return this.linksPersistInfo; }
		}

		public BarOptions OptionsBar
		{
			get { return this.optionsBar; }
		}

		/// <summary>Makes the ToolStrip of this bar. Links run left to right; from the first right-aligned link on,
		/// links sit at the right end (until one says Left).</summary>
		internal ToolStrip CreateStrip(bool statusBar)
		{
			ToolStrip strip = new ToolStrip();
			strip.Text = this.Text;
			strip.GripStyle = ToolStripGripStyle.Hidden;
			strip.Dock = System.Windows.Forms.DockStyle.Top;
			strip.ShowItemToolTips = true;
			strip.Padding = new Padding(2, statusBar ? 1 : 2, 2, statusBar ? 1 : 2);
			if(this.optionsBar.MultiLine)
			{
				strip.LayoutStyle = ToolStripLayoutStyle.Flow;
			}
			BarSkin.Apply(strip);
			List<BarItemLink> right = new List<BarItemLink>();
			bool rightRun = false;
			foreach(BarItemLink link in this.linksPersistInfo.Links)
			{
				if(link.Item.Alignment != BarItemLinkAlignment.Default)
				{
					rightRun = link.Item.Alignment == BarItemLinkAlignment.Right;
				}
				if(rightRun && !this.optionsBar.MultiLine)
				{
					right.Add(link);
				}
				else
				{
					link.AddTo(strip.Items, false, ToolStripItemAlignment.Left, this.BarItemHorzIndent);
				}
			}
			// Right-aligned items are placed from the right edge inwards, so they are added in reverse.
			for(int i = right.Count - 1; i >= 0; i--)
			{
				right[i].AddTo(strip.Items, false, ToolStripItemAlignment.Right, this.BarItemHorzIndent);
			}
			return strip;
		}
	}

	/// <summary>Options of a bar; only MultiLine changes anything (the items wrap).</summary>
	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; }
		public bool DisableClose { get; set; }
		public bool DisableCustomization { get; set; }
		public bool DrawDragBorder { get; set; }
		public bool UseWholeRow { get; set; }
		public bool MultiLine { get; set; }
	}

	/// <summary>The area on one side of a form that holds that side's bars; the bar manager docks and sizes it.</summary>
	public class BarDockControl : Control
	{
		internal void AddBar(ToolStrip strip)
		{
			strip.SizeChanged += delegate { this.FitBars(); };
			this.Controls.Add(strip);
			this.FitBars();
		}

		private void FitBars()
		{
			int height = 0;
			foreach(Control bar in this.Controls)
			{
				height += bar.Height;
			}
			this.Height = height;
		}
	}

	/// <summary>Describes one link of a bar, menu or sub-menu: the item, and whether a separator goes before it.</summary>
	public class LinkPersistInfo
	{
		internal readonly BarItem Item;
		internal readonly bool BeginGroup;
		internal readonly int Width;

		public LinkPersistInfo(BarItem item) : this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			this.Item = item;
			this.BeginGroup = beginGroup;
		}

		/// <summary>A link with its own caption or width, as userDefine says; only the width is used.</summary>
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width)
			: this(item, beginGroup)
		{
			if((userDefine & BarLinkUserDefines.Width) != 0)
			{
				this.Width = width;
			}
		}
	}

	/// <summary>The links of a bar, menu or sub-menu, as the designer lists them.</summary>
	public class LinkPersistInfoCollection
	{
		internal readonly BarItemLinkCollection Links;

		public LinkPersistInfoCollection() : this(new BarItemLinkCollection())
		{
		}

		internal LinkPersistInfoCollection(BarItemLinkCollection links)
		{
			this.Links = links;
		}

		public void AddRange(LinkPersistInfo[] infos)
		{
			foreach(LinkPersistInfo info in infos)
			{
				this.Links.Add(new BarItemLink(info.Item, info.BeginGroup, info.Width));
			}
		}
	}

	/// <summary>The links of a menu; new links can be added at run time.</summary>
	public class BarItemLinkCollection : IEnumerable
	{
		private readonly List<BarItemLink> links = new List<BarItemLink>();

		internal event EventHandler Changed;

		public BarItemLink Add(BarItem item)
		{
			return this.Add(new BarItemLink(item, false, 0));
		}

		internal BarItemLink Add(BarItemLink link)
		{
			this.links.Add(link);
			if(this.Changed != null)
			{
				this.Changed(this, EventArgs.Empty);
			}
			return link;
		}

		public IEnumerator GetEnumerator()
		{
			return this.links.ToArray().GetEnumerator();
		}

		/// <summary>Fills a menu's item list with the views of these links.</summary>
		internal void FillMenu(ToolStripItemCollection target)
		{
			for(int i = target.Count - 1; i >= 0; i--)
			{
				target[i].Dispose();
			}
			target.Clear();
			foreach(BarItemLink link in this.links.ToArray())
			{
				link.AddTo(target, true, ToolStripItemAlignment.Left, 0);
			}
		}
	}

	/// <summary>One appearance of an item in a bar or menu.</summary>
	public class BarItemLink
	{
		private readonly BarItem item;
		private readonly bool beginGroup;
		private readonly int width;

		internal BarItemLink(BarItem item, bool beginGroup, int width)
		{
			this.item = item;
			this.beginGroup = beginGroup;
			this.width = width;
		}

		public BarItem Item
		{
			get { return this.item; }
		}

		/// <summary>Adds the separator (for a new group) and the item's view to a tool strip or menu.</summary>
		internal void AddTo(ToolStripItemCollection target, bool menu, ToolStripItemAlignment alignment, int indent)
		{
			ToolStripItem view = this.item.CreateView(menu, this.width);
			view.Alignment = alignment;
			if(indent > 0)
			{
				view.Padding = new Padding(indent, view.Padding.Top, indent, view.Padding.Bottom);
			}
			ToolStripSeparator separator = null;
			if(this.beginGroup && target.Count > 0)
			{
				separator = new ToolStripSeparator();
				separator.Alignment = alignment;
				this.item.SetSeparator(view, separator);
			}
			if(separator != null && alignment == ToolStripItemAlignment.Left)
			{
				target.Add(separator);
			}
			target.Add(view);
			if(separator != null && alignment == ToolStripItemAlignment.Right)
			{
				target.Add(separator);
			}
		}
	}

	/// <summary>A context menu made of links, also used as the drop-down of a split button.</summary>
	public class PopupMenu : Component, ISupportInitialize
	{
		private readonly LinkPersistInfoCollection linksPersistInfo = new LinkPersistInfoCollection();
		private ContextMenuStrip menu;

		public PopupMenu(IContainer container)
		{
			if(container != null)
			{
				container.Add(this);
			}
		}

		public LinkPersistInfoCollection LinksPersistInfo
		{
			get { return this.linksPersistInfo; }
		}

		public BarManager Manager { get; set; }

		public string Name { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>Shows the menu at a point in screen coordinates; hidden items are left out.</summary>
		public void ShowPopup(Point screenPoint)
		{
			this.Rebuild();
			this.Menu.Show(screenPoint);
		}

		/// <summary>The menu, made on first use.</summary>
		internal ContextMenuStrip Menu
		{
			get
			{
				if(this.menu == null)
				{
					this.menu = new ContextMenuStrip();
					this.menu.ShowItemToolTips = true;
					BarSkin.Apply(this.menu);
					this.Rebuild();
				}
				return this.menu;
			}
		}

		/// <summary>Makes the menu's items again from the links, with the items' current state.</summary>
		internal void Rebuild()
		{
			this.linksPersistInfo.Links.FillMenu(this.Menu.Items);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && this.menu != null)
			{
				this.menu.Dispose();
				this.menu = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A keyboard shortcut of an item.</summary>
	public class BarShortcut
	{
		private readonly Keys key;

		public BarShortcut(Keys key)
		{
			this.key = key;
		}

		internal Keys Key
		{
			get { return this.key; }
		}

		public override string ToString()
		{
			return new KeysConverter().ConvertToString(this.key);
		}
	}

	/// <summary>The item that was clicked.</summary>
	public class ItemClickEventArgs : EventArgs
	{
		private readonly BarItem item;

		public ItemClickEventArgs(BarItem item)
		{
			this.item = item;
		}

		public BarItem Item
		{
			get { return this.item; }
		}
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	public enum BarItemVisibility
	{
		Always,
		Never
	}

	public enum BarItemLinkAlignment
	{
		Default,
		Left,
		Right
	}

	public enum BarDockStyle
	{
		None,
		Top,
		Bottom
	}

	[Flags]
	public enum BarCanDockStyle
	{
		Bottom = 16
	}

	public enum BarButtonStyle
	{
		Default,
		DropDown
	}

	public enum BarItemPaintStyle
	{
		Standard,
		Caption,
		CaptionInMenu
	}

	public enum BarStaticItemSize
	{
		None,
		Content,
		Spring
	}

	[Flags]
	public enum BarLinkUserDefines
	{
		None = 0,
		Width = 8
	}

	/// <summary>Colours of bars and menus: dark when a skin is chosen.</summary>
	internal static class BarSkin
	{
		/// <summary>Colours the strip when its window is made, by which time the program has chosen its skin.</summary>
		internal static void Apply(ToolStrip strip)
		{
			strip.HandleCreated += delegate
			{
				if(DevExpress.LookAndFeel.Skin.Dark)
				{
					strip.RenderMode = ToolStripRenderMode.System;
					strip.BackColor = DevExpress.LookAndFeel.Skin.BackLight;
					strip.ForeColor = DevExpress.LookAndFeel.Skin.Fore;
				}
			};
		}
	}
}
