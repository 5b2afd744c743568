// Stands in for DevExpress.Utils (DevExpress WinForms): super tool tips as plain tool-tip text, appearance objects
// that pass their colours, font and alignment on to the control that owns them, and the format descriptors.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
	/// <summary>A tool tip made of a title and contents; shown as plain tool-tip text.</summary>
	public class SuperToolTip
	{
		private readonly ToolTipItemCollection items;

		public SuperToolTip()
		{
			this.items = new ToolTipItemCollection(this);
		}

		/// <summary>The title and content items, in display order.</summary>
		public ToolTipItemCollection Items
		{
			get { return this.items; }
		}

		/// <summary>Kept; HTML is never rendered.</summary>
		public bool OwnerAllowHtmlText { get; set; }

		/// <summary>Raised when the text changes, so that owners can refresh their tool tips.</summary>
		internal event EventHandler Changed;

		/// <summary>Replaces the content with the title and contents of the given arguments.</summary>
		public void Setup(SuperToolTipSetupArgs args)
		{
			this.items.Clear();
			if(args != null)
			{
				if(!String.IsNullOrEmpty(args.Title.Text))
				{
					this.items.Add(new ToolTipTitleItem() { Text = args.Title.Text });
				}
				if(!String.IsNullOrEmpty(args.Contents.Text))
				{
					this.items.Add(new ToolTipItem() { Text = args.Contents.Text, LeftIndent = args.Contents.LeftIndent });
				}
			}
			this.OnChanged();
		}

		/// <summary>The text shown as tool tip: the items' texts, one per line.</summary>
		public override string ToString()
		{
			List<string> lines = new List<string>();
			foreach(BaseToolTipItem item in this.items)
			{
				ToolTipItem text = item as ToolTipItem;
				if(text != null && !String.IsNullOrEmpty(text.Text))
				{
					lines.Add(text.Text);
				}
			}
			return String.Join(Environment.NewLine, lines);
		}

		internal void OnChanged()
		{
			EventHandler handler = this.Changed;
			if(handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>The items of a super tool tip.</summary>
	public class ToolTipItemCollection : List<BaseToolTipItem>
	{
		private readonly SuperToolTip owner;

		internal ToolTipItemCollection(SuperToolTip owner)
		{
			this.owner = owner;
		}

		/// <summary>Appends an item and refreshes the owner's tool tip.</summary>
		public new void Add(BaseToolTipItem item)
		{
			base.Add(item);
			this.owner.OnChanged();
		}
	}

	/// <summary>Base of the tool-tip items.</summary>
	public class BaseToolTipItem
	{
	}

	/// <summary>A line of tool-tip text.</summary>
	public class ToolTipItem : BaseToolTipItem
	{
		public string Text { get; set; }

		/// <summary>Kept; plain tool tips have no indent.</summary>
		public int LeftIndent { get; set; }
	}

	/// <summary>The title line of a tool tip.</summary>
	public class ToolTipTitleItem : ToolTipItem
	{
	}

	/// <summary>Title and contents handed to <see cref="SuperToolTip.Setup"/>.</summary>
	public class SuperToolTipSetupArgs
	{
		private readonly ToolTipTitleItem title = new ToolTipTitleItem();
		private readonly ToolTipItem contents = new ToolTipItem();

		public ToolTipTitleItem Title
		{
			get { return this.title; }
		}

		public ToolTipItem Contents
		{
			get { return this.contents; }
		}
	}

	/// <summary>Colours, font and text alignment of a control; setting a value applies it to the owner.</summary>
	public class AppearanceObject
	{
		private Color backColor = Color.Empty;
		private Color foreColor = Color.Empty;
		private Font font;
		private readonly AppearanceOptions options = new AppearanceOptions();
		private readonly TextOptions textOptions;

		public AppearanceObject()
		{
			this.textOptions = new TextOptions(this);
		}

		/// <summary>Called after every change, to apply the values to the owning control.</summary>
		internal Action<AppearanceObject> Apply;

		public Color BackColor
		{
			get { return this.backColor; }
			set { this.backColor = value; this.OnChanged(); }
		}

		public Color ForeColor
		{
			get { return this.foreColor; }
			set { this.foreColor = value; this.OnChanged(); }
		}

		public Font Font
		{
			get { return this.font; }
			set { this.font = value; this.OnChanged(); }
		}

		/// <summary>Kept; a value that was set counts as enabled.</summary>
		public AppearanceOptions Options
		{
			get { return this.options; }
		}

		public TextOptions TextOptions
		{
			get { return this.textOptions; }
		}

		internal void OnChanged()
		{
			if(this.Apply != null)
			{
				this.Apply(this);
			}
		}
	}

	/// <summary>Which appearance values are in use (kept only).</summary>
	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseFont { get; set; }
		public bool UseTextOptions { get; set; }
	}

	/// <summary>Text alignment of an appearance.</summary>
	public class TextOptions
	{
		private readonly AppearanceObject owner;
		private HorzAlignment hAlignment;

		internal TextOptions(AppearanceObject owner)
		{
			this.owner = owner;
		}

		public HorzAlignment HAlignment
		{
			get { return this.hAlignment; }
			set { this.hAlignment = value; this.owner.OnChanged(); }
		}
	}

	public enum HorzAlignment
	{
		Default,
		Center,
		Far
	}

	public enum FormatType
	{
		None,
		Numeric
	}

	/// <summary>A display or edit format: a composite format string such as "{0}x".</summary>
	public class FormatInfo
	{
		public string FormatString { get; set; }
		public FormatType FormatType { get; set; }

		/// <summary>Formats a value with <see cref="FormatString"/>, or plainly when none is set.</summary>
		internal string Format(object value)
		{
			if(String.IsNullOrEmpty(this.FormatString))
			{
				return Convert.ToString(value);
			}
			return String.Format(this.FormatString, value);
		}
	}
}

namespace DevExpress.Utils
{
	/// <summary>Shows a super tool tip's text as the ordinary tool tip of a control, and follows later changes.</summary>
	internal static class SuperTipBinding
	{
		private static System.Windows.Forms.ToolTip toolTip;

		internal static void Set(System.Windows.Forms.Control control, SuperToolTip old, SuperToolTip tip)
		{
			if(toolTip == null)
			{
				toolTip = new System.Windows.Forms.ToolTip();
			}
			EventHandler update = null;
			update = delegate
			{
				if(control.IsDisposed)
				{
					tip.Changed -= update;
					return;
				}
				toolTip.SetToolTip(control, tip.ToString());
			};
			if(tip != null && tip != old)
			{
				tip.Changed += update;
				update(tip, EventArgs.Empty);
			}
			else if(tip == null)
			{
				toolTip.SetToolTip(control, null);
			}
		}
	}
}
