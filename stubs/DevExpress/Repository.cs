// Stands in for DevExpress.XtraEditors.Repository (DevExpress WinForms): the editors' settings objects. Each one
// tells its owner (a stand-in editor control or a bar edit item) when a value changes, so the value reaches it.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>Settings shared by every editor.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		private readonly AppearanceObject appearance = new AppearanceObject();
		private readonly AppearanceObject appearanceReadOnly = new AppearanceObject();
		private readonly AppearanceObject appearanceFocused = new AppearanceObject();
		private bool readOnly;
		private BorderStyles borderStyle;
		private int initCount;

		public RepositoryItem()
		{
			this.appearance.Apply = this.OnAppearanceChanged;
			this.appearanceReadOnly.Apply = this.OnAppearanceChanged;
			this.appearanceFocused.Apply = this.OnAppearanceChanged;
		}

		public string Name { get; set; }

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; this.OnPropertiesChanged(); }
		}

		/// <summary>Kept only.</summary>
		public bool AllowFocused { get; set; }

		/// <summary>Kept only.</summary>
		public bool AutoHeight { get; set; }

		public BorderStyles BorderStyle
		{
			get { return this.borderStyle; }
			set { this.borderStyle = value; this.OnPropertiesChanged(); }
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}

		public AppearanceObject AppearanceReadOnly
		{
			get { return this.appearanceReadOnly; }
		}

		public AppearanceObject AppearanceFocused
		{
			get { return this.appearanceFocused; }
		}

		/// <summary>Raised by the editor before the user changes its value.</summary>
		public event ChangingEventHandler EditValueChanging;

		/// <summary>Raised by the editor when the mouse leaves it after the user has pressed it.</summary>
		public event EventHandler MouseLeave;

		/// <summary>Raised when a setting changes, outside BeginInit/EndInit; the owner re-reads its settings.</summary>
		internal event EventHandler PropertiesChanged;

		public virtual void BeginInit()
		{
			this.initCount++;
		}

		public virtual void EndInit()
		{
			if(this.initCount > 0)
			{
				this.initCount--;
			}
			this.OnPropertiesChanged();
		}

		/// <summary>Raises EditValueChanging; returns false when a handler cancelled the change.</summary>
		internal bool RaiseEditValueChanging(object sender, ChangingEventArgs e)
		{
			ChangingEventHandler handler = this.EditValueChanging;
			if(handler != null)
			{
				handler(sender, e);
			}
			return !e.Cancel;
		}

		internal void RaiseMouseLeave(object sender, EventArgs e)
		{
			EventHandler handler = this.MouseLeave;
			if(handler != null)
			{
				handler(sender, e);
			}
		}

		protected void OnPropertiesChanged()
		{
			if(this.initCount == 0 && this.PropertiesChanged != null)
			{
				this.PropertiesChanged(this, EventArgs.Empty);
			}
		}

		private void OnAppearanceChanged(AppearanceObject appearance)
		{
			this.OnPropertiesChanged();
		}
	}

	/// <summary>Settings of an editor with side buttons and formatted text.</summary>
	public class RepositoryItemButtonEdit : RepositoryItem
	{
		private readonly EditorButtonCollection buttons = new EditorButtonCollection();
		private readonly FormatInfo displayFormat = new FormatInfo();
		private readonly FormatInfo editFormat = new FormatInfo();
		private readonly DevExpress.XtraEditors.Mask.MaskProperties mask = new DevExpress.XtraEditors.Mask.MaskProperties();
		private TextEditStyles textEditStyle;
		private int maxLength;

		public RepositoryItemButtonEdit()
		{
			this.buttons.Changed += delegate { this.OnPropertiesChanged(); };
		}

		public EditorButtonCollection Buttons
		{
			get { return this.buttons; }
		}

		public TextEditStyles TextEditStyle
		{
			get { return this.textEditStyle; }
			set { this.textEditStyle = value; this.OnPropertiesChanged(); }
		}

		/// <summary>Raised by the editor when one of its side buttons is clicked.</summary>
		public event ButtonPressedEventHandler ButtonClick;

		/// <summary>Kept only: the drop-down button is always the editor's own.</summary>
		public int ActionButtonIndex { get; set; }

		public FormatInfo DisplayFormat
		{
			get { return this.displayFormat; }
		}

		/// <summary>Kept only.</summary>
		public FormatInfo EditFormat
		{
			get { return this.editFormat; }
		}

		/// <summary>Kept only.</summary>
		public DevExpress.XtraEditors.Mask.MaskProperties Mask
		{
			get { return this.mask; }
		}

		public int MaxLength
		{
			get { return this.maxLength; }
			set { this.maxLength = value; this.OnPropertiesChanged(); }
		}

		/// <summary>Kept only.</summary>
		public BorderStyles ButtonsStyle { get; set; }

		internal void RaiseButtonClick(object sender, EditorButton button)
		{
			ButtonPressedEventHandler handler = this.ButtonClick;
			if(handler != null)
			{
				handler(sender, new ButtonPressedEventArgs(button));
			}
		}
	}

	/// <summary>Settings of a spin editor. MinValue and MaxValue both 0 mean no limit.</summary>
	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		private decimal minValue;
		private decimal maxValue;

		public decimal MinValue
		{
			get { return this.minValue; }
			set { this.minValue = value; this.OnPropertiesChanged(); }
		}

		public decimal MaxValue
		{
			get { return this.maxValue; }
			set { this.maxValue = value; this.OnPropertiesChanged(); }
		}

		/// <summary>Kept only: values are whole numbers unless DecimalPlaces says otherwise.</summary>
		public bool IsFloatValue { get; set; }
	}

	/// <summary>Settings of a combo box editor; the items live in the editor's list.</summary>
	public class RepositoryItemComboBox : RepositoryItemButtonEdit
	{
		internal ComboBoxItemCollection items;

		public ComboBoxItemCollection Items
		{
			get { return this.items; }
		}
	}

	/// <summary>Settings of a check editor.</summary>
	public class RepositoryItemCheckEdit : RepositoryItem
	{
		internal Control owner;

		/// <summary>The check box's text.</summary>
		public string Caption
		{
			get { return this.owner.Text; }
			set { this.owner.Text = value; }
		}
	}

	/// <summary>Settings of a multi-line text editor.</summary>
	public class RepositoryItemMemoEdit : RepositoryItem
	{
	}

	/// <summary>Settings of a track bar.</summary>
	public class RepositoryItemTrackBar : RepositoryItem
	{
		private int minimum;
		private int maximum = 10;
		private int largeChange = 5;
		private bool autoSize = true;
		private TickStyle tickStyle = TickStyle.BottomRight;

		public int Minimum
		{
			get { return this.minimum; }
			set { this.minimum = value; this.OnPropertiesChanged(); }
		}

		public int Maximum
		{
			get { return this.maximum; }
			set { this.maximum = value; this.OnPropertiesChanged(); }
		}

		public int LargeChange
		{
			get { return this.largeChange; }
			set { this.largeChange = value; this.OnPropertiesChanged(); }
		}

		public bool AutoSize
		{
			get { return this.autoSize; }
			set { this.autoSize = value; this.OnPropertiesChanged(); }
		}

		public TickStyle TickStyle
		{
			get { return this.tickStyle; }
			set { this.tickStyle = value; this.OnPropertiesChanged(); }
		}
	}

	/// <summary>Settings of the zoom slider in a bar.</summary>
	public class RepositoryItemZoomTrackBar : RepositoryItemTrackBar
	{
		/// <summary>Kept only.</summary>
		public ScrollThumbStyle ScrollThumbStyle { get; set; }
	}

	public enum ScrollThumbStyle
	{
		Rectangle,
		ArrowDownRight
	}

	/// <summary>Settings of a progress bar.</summary>
	public class RepositoryItemProgressBar : RepositoryItem
	{
		private int maximum = 100;
		private bool showTitle;

		/// <summary>Shows the position as a percentage.</summary>
		public bool ShowTitle
		{
			get { return this.showTitle; }
			set { this.showTitle = value; this.OnPropertiesChanged(); }
		}

		/// <summary>Kept only.</summary>
		public int Step { get; set; }

		public int Maximum
		{
			get { return this.maximum; }
			set { this.maximum = value; this.OnPropertiesChanged(); }
		}
	}

	/// <summary>Settings of a hyperlink editor (registered by the program, used by no editor).</summary>
	public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
	{
		public bool SingleClick { get; set; }
	}
}
