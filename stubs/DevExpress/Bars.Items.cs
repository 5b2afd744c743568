// Stands in for DevExpress.XtraBars (DevExpress WinForms), part 2: the bar items. An item can be linked into
// several bars and menus; each link gets its own ToolStripItem ("view"), and every change of Caption, Glyph,
// Enabled, Visibility, Checked or the super tip is applied to all of its views at once.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	/// <summary>Base of the bar items: what every button, check item, label, editor and sub-menu shares.</summary>
	public abstract class BarItem : Component
	{
		private readonly List<ToolStripItem> views = new List<ToolStripItem>();
		private readonly Dictionary<ToolStripItem, ToolStripSeparator> separators = new Dictionary<ToolStripItem, ToolStripSeparator>();
		private string caption = "";
		private Image glyph;
		private bool enabled = true;
		private BarItemVisibility visibility;
		private SuperToolTip superTip;
		private BarItemPaintStyle paintStyle;

		/// <summary>The manager whose Items hold this item.</summary>
		internal BarManager Manager;

		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value ?? ""; this.Refresh(); }
		}

		public string Name { get; set; }

		public Image Glyph
		{
			get { return this.glyph; }
			set { this.glyph = value; this.Refresh(); }
		}

		/// <summary>Kept only.</summary>
		public int Id { get; set; }

		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; this.Refresh(); }
		}

		/// <summary>Never hides the item (and the separator before it) everywhere it is linked.</summary>
		public BarItemVisibility Visibility
		{
			get { return this.visibility; }
			set { this.visibility = value; this.Refresh(); }
		}

		public object Tag { get; set; }

		/// <summary>The tool tip; its text follows later calls of its Setup.</summary>
		public SuperToolTip SuperTip
		{
			get { return this.superTip; }
			set
			{
				if(this.superTip != value)
				{
					if(this.superTip != null)
					{
						this.superTip.Changed -= this.OnSuperTipChanged;
					}
					this.superTip = value;
					if(this.superTip != null)
					{
						this.superTip.Changed += this.OnSuperTipChanged;
					}
					this.Refresh();
				}
			}
		}

		/// <summary>Left or Right: the side of the bar the link sits on (Default follows the link before it).</summary>
		public BarItemLinkAlignment Alignment { get; set; }

		/// <summary>The key that clicks the item while its manager's form has the keyboard.</summary>
		public BarShortcut ItemShortcut { get; set; }

		/// <summary>Caption shows the caption on bars too; CaptionInMenu and Standard show only the glyph there when there is one.</summary>
		public BarItemPaintStyle PaintStyle
		{
			get { return this.paintStyle; }
			set { this.paintStyle = value; this.Refresh(); }
		}

		public event ItemClickEventHandler ItemClick;

		/// <summary>Makes a view of this item for a bar (menu false) or a menu; width is the link's own width or 0.</summary>
		internal ToolStripItem CreateView(bool menu, int width)
		{
			ToolStripItem view = this.NewView(menu, width);
			view.ImageScaling = ToolStripItemImageScaling.None;
			view.AutoToolTip = false;
			this.views.Add(view);
			view.Disposed += delegate
			{
				this.views.Remove(view);
				this.separators.Remove(view);
			};
			this.UpdateView(view);
			return view;
		}

		/// <summary>The separator that goes and hides with a view.</summary>
		internal void SetSeparator(ToolStripItem view, ToolStripSeparator separator)
		{
			this.separators[view] = separator;
			separator.Available = view.Available;
		}

		internal abstract ToolStripItem NewView(bool menu, int width);

		/// <summary>Shows the item's current state in a view.</summary>
		internal virtual void UpdateView(ToolStripItem view)
		{
			bool menu = view is ToolStripMenuItem;
			if(!(view is ToolStripControlHost))
			{
				bool showGlyph = this.glyph != null && (menu || this.paintStyle != BarItemPaintStyle.Caption);
				bool showCaption = menu || this.glyph == null || this.paintStyle == BarItemPaintStyle.Caption;
				view.Image = showGlyph ? this.glyph : null;
				view.Text = showCaption ? this.caption : "";
				view.DisplayStyle = showGlyph && showCaption ? ToolStripItemDisplayStyle.ImageAndText
					: showGlyph ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
			}
			view.Enabled = this.enabled;
			view.Available = this.visibility != BarItemVisibility.Never;
			string tip = this.superTip != null ? this.superTip.ToString() : "";
			view.ToolTipText = tip.Length > 0 ? tip : view.Text.Length == 0 ? this.caption : null;
			if(menu && this.ItemShortcut != null)
			{
				((ToolStripMenuItem)view).ShortcutKeyDisplayString = this.ItemShortcut.ToString();
			}
			ToolStripSeparator separator;
			if(this.separators.TryGetValue(view, out separator))
			{
				separator.Available = view.Available;
			}
		}

		/// <summary>Applies the current state to every view.</summary>
		protected void Refresh()
		{
			foreach(ToolStripItem view in this.views.ToArray())
			{
				this.UpdateView(view);
			}
		}

		/// <summary>What a click on the item does.</summary>
		internal virtual void PerformClick()
		{
			this.RaiseItemClick();
		}

		protected void RaiseItemClick()
		{
			ItemClickEventHandler handler = this.ItemClick;
			if(handler != null)
			{
				handler(this.Manager != null ? (object)this.Manager : this, new ItemClickEventArgs(this));
			}
		}

		private void OnSuperTipChanged(object sender, EventArgs e)
		{
			this.Refresh();
		}
	}

	/// <summary>A button; with ButtonStyle DropDown and a DropDownControl it is a split button whose arrow opens that menu.</summary>
	public class BarButtonItem : BarItem
	{
		public BarButtonStyle ButtonStyle { get; set; }

		public PopupMenu DropDownControl { get; set; }

		internal override ToolStripItem NewView(bool menu, int width)
		{
			if(menu)
			{
				ToolStripMenuItem item = new ToolStripMenuItem();
				item.Click += delegate { this.PerformClick(); };
				return item;
			}
			if(this.ButtonStyle == BarButtonStyle.DropDown && this.DropDownControl != null)
			{
				PopupMenu popup = this.DropDownControl;
				ToolStripSplitButton split = new ToolStripSplitButton();
				split.DropDown = popup.Menu;
				split.DropDownOpening += delegate { popup.Rebuild(); };
				split.ButtonClick += delegate { this.PerformClick(); };
				return split;
			}
			ToolStripButton button = new ToolStripButton();
			button.Click += delegate { this.PerformClick(); };
			return button;
		}
	}

	/// <summary>A check button or check menu item. Items with a GroupIndex other than 0 act as radio buttons
	/// among the items of their manager with the same GroupIndex.</summary>
	public class BarCheckItem : BarItem
	{
		private bool isChecked;

		/// <summary>Setting it raises CheckedChanged when it really changes; checking clears the rest of the group.</summary>
		public bool Checked
		{
			get { return this.isChecked; }
			set
			{
				if(this.isChecked == value)
				{
					return;
				}
				this.isChecked = value;
				if(value && this.GroupIndex != 0 && this.Manager != null)
				{
					foreach(BarItem item in this.Manager.Items)
					{
						BarCheckItem other = item as BarCheckItem;
						if(other != null && other != this && other.GroupIndex == this.GroupIndex)
						{
							other.Checked = false;
						}
					}
				}
				this.Refresh();
				ItemClickEventHandler handler = this.CheckedChanged;
				if(handler != null)
				{
					handler(this.Manager != null ? (object)this.Manager : this, new ItemClickEventArgs(this));
				}
			}
		}

		public int GroupIndex { get; set; }

		public event ItemClickEventHandler CheckedChanged;

		/// <summary>A click toggles the item (a checked grouped item stays checked), then raises ItemClick.</summary>
		internal override void PerformClick()
		{
			if(!(this.GroupIndex != 0 && this.isChecked))
			{
				this.Checked = !this.isChecked;
			}
			this.RaiseItemClick();
		}

		internal override ToolStripItem NewView(bool menu, int width)
		{
			ToolStripItem view = menu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			view.Click += delegate { this.PerformClick(); };
			return view;
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			if(view is ToolStripMenuItem)
			{
				((ToolStripMenuItem)view).Checked = this.isChecked;
			}
			else
			{
				((ToolStripButton)view).Checked = this.isChecked;
			}
		}
	}

	/// <summary>A text label in a bar.</summary>
	public class BarStaticItem : BarItem
	{
		private BarStaticItemSize autoSize = BarStaticItemSize.Content;
		private StringAlignment textAlignment;
		private int width;

		/// <summary>None gives the label the fixed Width; otherwise it fits its text.</summary>
		public BarStaticItemSize AutoSize
		{
			get { return this.autoSize; }
			set { this.autoSize = value; this.Refresh(); }
		}

		/// <summary>Kept only.</summary>
		public BorderStyles Border { get; set; }

		public StringAlignment TextAlignment
		{
			get { return this.textAlignment; }
			set { this.textAlignment = value; this.Refresh(); }
		}

		public int Width
		{
			get { return this.width; }
			set { this.width = value; this.Refresh(); }
		}

		internal override ToolStripItem NewView(bool menu, int width)
		{
			ToolStripLabel label = new ToolStripLabel();
			label.Click += delegate { this.PerformClick(); };
			return label;
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			view.AutoSize = this.autoSize != BarStaticItemSize.None;
			if(!view.AutoSize)
			{
				// Never narrower than the text, so that a caption like "100%" is not cut.
				view.Width = Math.Max(this.width, TextRenderer.MeasureText(view.Text, view.Font).Width + view.Padding.Horizontal + 2);
			}
			view.TextAlign = this.textAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight
				: this.textAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;
		}
	}

	/// <summary>An editor in a bar, made from its repository item: a track bar (RepositoryItemTrackBar and the zoom
	/// track bar) or a progress bar (RepositoryItemProgressBar). EditValue is kept as an int for both.</summary>
	public class BarEditItem : BarItem
	{
		private RepositoryItem edit;
		private object editValue;

		public RepositoryItem Edit
		{
			get { return this.edit; }
			set
			{
				if(this.edit != null)
				{
					this.edit.PropertiesChanged -= this.OnEditChanged;
				}
				this.edit = value;
				if(this.edit != null)
				{
					this.edit.PropertiesChanged += this.OnEditChanged;
				}
				this.editValue = this.Normalize(this.editValue);
				this.Refresh();
			}
		}

		/// <summary>The value; setting it in code moves the editor without raising EditValueChanging.</summary>
		public object EditValue
		{
			get { return this.editValue; }
			set { this.editValue = this.Normalize(value); this.Refresh(); }
		}

		/// <summary>Kept only.</summary>
		public bool CanOpenEdit { get; set; }

		/// <summary>The editor's height in pixels (0: its default).</summary>
		public int EditHeight { get; set; }

		/// <summary>The editor's width in pixels, unless the link sets one.</summary>
		public int Width { get; set; }

		internal override ToolStripItem NewView(bool menu, int width)
		{
			Control editor;
			if(this.edit is RepositoryItemTrackBar)
			{
				editor = new EditTrackBar(this);
			}
			else
			{
				editor = new EditProgressBar(this);
			}
			editor.Width = width > 0 ? width : this.Width > 0 ? this.Width : 100;
			editor.Height = this.EditHeight > 0 ? this.EditHeight : 22;
			ToolStripControlHost host = new ToolStripControlHost(editor);
			host.AutoSize = false;
			host.Size = editor.Size;
			return host;
		}

		internal override void UpdateView(ToolStripItem view)
		{
			base.UpdateView(view);
			Control editor = ((ToolStripControlHost)view).Control;
			if(editor is EditTrackBar)
			{
				((EditTrackBar)editor).ShowValue();
			}
			else
			{
				editor.Invalidate();
			}
		}

		/// <summary>The value as an int for track and progress bars (the designer may give a string).</summary>
		private object Normalize(object value)
		{
			if(this.edit is RepositoryItemTrackBar || this.edit is RepositoryItemProgressBar)
			{
				return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}
			return value;
		}

		private void OnEditChanged(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>The hosted track bar: user moves go through EditValueChanging; code only moves the thumb.</summary>
		private class EditTrackBar : TrackBar
		{
			private readonly BarEditItem item;
			private bool pressed;
			private bool showing;

			internal EditTrackBar(BarEditItem item)
			{
				this.item = item;
				this.AutoSize = false;
				this.TickStyle = TickStyle.None;
			}

			/// <summary>Shows the item's range and value.</summary>
			internal void ShowValue()
			{
				RepositoryItemTrackBar settings = (RepositoryItemTrackBar)this.item.edit;
				this.showing = true;
				this.SetRange(settings.Minimum, Math.Max(settings.Minimum, settings.Maximum));
				this.LargeChange = Math.Max(1, settings.LargeChange);
				this.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, this.Current));
				this.showing = false;
			}

			private int Current
			{
				get { return this.item.editValue == null ? 0 : (int)this.item.editValue; }
			}

			protected override void OnScroll(EventArgs e)
			{
				base.OnScroll(e);
				if(this.showing)
				{
					return;
				}
				int old = Math.Max(this.Minimum, Math.Min(this.Maximum, this.Current));
				int value = this.Value;
				if(value == old)
				{
					return;
				}
				// Stored first, so that a handler which sets EditValue itself has the last word.
				this.item.editValue = value;
				if(!this.item.edit.RaiseEditValueChanging(this, new ChangingEventArgs(old, value)))
				{
					this.item.editValue = old;
					this.ShowValue();
				}
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				this.pressed = true;
				base.OnMouseDown(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				if(this.pressed)
				{
					this.pressed = false;
					this.item.edit.RaiseMouseLeave(this, e);
				}
			}
		}

		/// <summary>The hosted progress bar: a frame filled to EditValue of Maximum, with the caption and percentage.</summary>
		private class EditProgressBar : Control
		{
			private readonly BarEditItem item;

			internal EditProgressBar(BarEditItem item)
			{
				this.item = item;
				this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				this.item.PerformClick();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				RepositoryItemProgressBar settings = this.item.edit as RepositoryItemProgressBar;
				int maximum = settings != null ? Math.Max(0, settings.Maximum) : 100;
				int value = Math.Max(0, Math.Min(maximum, this.item.editValue is int ? (int)this.item.editValue : 0));
				Rectangle frame = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				e.Graphics.Clear(this.BackColor);
				if(maximum > 0)
				{
					using(SolidBrush fill = new SolidBrush(this.Enabled ? Color.FromArgb(90, 140, 210) : SystemColors.ControlDark))
					{
						e.Graphics.FillRectangle(fill, 1, 1, (int)((long)(this.Width - 2) * value / maximum), this.Height - 2);
					}
				}
				e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
				string text = this.item.PaintStyle == BarItemPaintStyle.Caption ? this.item.Caption : "";
				if(settings != null && settings.ShowTitle)
				{
					int percent = maximum > 0 ? (int)((long)value * 100 / maximum) : 0;
					text = (text + " " + percent.ToString(CultureInfo.InvariantCulture) + "%").Trim();
				}
				TextRenderer.DrawText(e.Graphics, text, this.Font, frame, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}

	/// <summary>A sub-menu: a drop-down button on a bar or a menu item in a menu. Popup is raised just before it opens.</summary>
	public class BarSubItem : BarItem
	{
		private readonly BarItemLinkCollection itemLinks = new BarItemLinkCollection();
		private readonly LinkPersistInfoCollection linksPersistInfo;

		public BarSubItem()
		{
			this.linksPersistInfo = new LinkPersistInfoCollection(this.itemLinks);
		}

		/// <summary>The designer's links; the same list as ItemLinks.</summary>
		public LinkPersistInfoCollection LinksPersistInfo
		{
			get { return this.linksPersistInfo; }
		}

		/// <summary>A heading shown at the top of the menu when ShowMenuCaption is set.</summary>
		public string MenuCaption { get; set; }

		public bool ShowMenuCaption { get; set; }

		public BarItemLinkCollection ItemLinks
		{
			get { return this.itemLinks; }
		}

		public event EventHandler Popup;

		internal override ToolStripItem NewView(bool menu, int width)
		{
			ToolStripDropDownItem view = menu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			this.Fill(view);
			view.DropDownOpening += delegate
			{
				EventHandler handler = this.Popup;
				if(handler != null)
				{
					handler(this, EventArgs.Empty);
				}
				this.Fill(view);
			};
			EventHandler refill = delegate { this.Fill(view); };
			this.itemLinks.Changed += refill;
			view.Disposed += delegate { this.itemLinks.Changed -= refill; };
			return view;
		}

		private void Fill(ToolStripDropDownItem view)
		{
			this.itemLinks.FillMenu(view.DropDownItems);
			if(this.ShowMenuCaption && !String.IsNullOrEmpty(this.MenuCaption))
			{
				ToolStripLabel heading = new ToolStripLabel(this.MenuCaption);
				heading.Font = new Font(view.Font, FontStyle.Bold);
				view.DropDownItems.Insert(0, heading);
				view.DropDownItems.Insert(1, new ToolStripSeparator());
			}
		}
	}
}
