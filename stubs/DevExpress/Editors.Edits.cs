// Stands in for DevExpress.XtraEditors (DevExpress WinForms), part 2: the editors. Each is the Windows Forms control
// of the same kind, with a Properties object whose values reach it, values clamped to the range instead of
// throwing, and changed events on real changes only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>A numeric spin editor. Without limits (MinValue == MaxValue == 0) any value is accepted.</summary>
	public class SpinEdit : NumericUpDown
	{
		private const decimal Unlimited = 1000000000m;
		private readonly RepositoryItemSpinEdit properties = new RepositoryItemSpinEdit();
		private SuperToolTip superTip;

		public SpinEdit()
		{
			this.properties.PropertiesChanged += delegate { this.ApplyProperties(); };
			this.ApplyProperties();
			// Mono docks the text box first, under the spin buttons, where a centred or right-aligned number is
			// hidden; in front, it is docked after them and fills what they leave.
			this.TextBox.BringToFront();
		}

		public RepositoryItemSpinEdit Properties
		{
			get { return this.properties; }
		}

		/// <summary>The value as an object; numbers and numeric strings are accepted.</summary>
		public object EditValue
		{
			get { return this.Value; }
			set { this.Value = value == null ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
		}

		/// <summary>The value, clamped to the range.</summary>
		public new decimal Value
		{
			get { return base.Value; }
			set { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); }
		}

		/// <summary>Raised before a spin button changes the value; Cancel keeps the old one.</summary>
		public event ChangingEventHandler EditValueChanging
		{
			add { this.properties.EditValueChanging += value; }
			remove { this.properties.EditValueChanging -= value; }
		}

		public SuperToolTip SuperTip
		{
			get { return this.superTip; }
			set
			{
				SuperTipBinding.Set(this, this.superTip, value);
				this.superTip = value;
			}
		}

		/// <summary>True while the text box inside has the focus.</summary>
		public bool EditorContainsFocus
		{
			get { return this.ContainsFocus; }
		}

		/// <summary>Types a character into the editor, replacing the selection.</summary>
		public void SendKey(KeyPressEventArgs e)
		{
			TextBoxBase text = this.TextBox;
			if(text != null)
			{
				text.SelectedText = e.KeyChar.ToString();
				this.UserEdit = true;
			}
		}

		/// <summary>Selects the whole text.</summary>
		public void SelectAll()
		{
			this.Select(0, this.Text.Length);
		}

		public override void UpButton()
		{
			this.Spin(this.Increment);
		}

		public override void DownButton()
		{
			this.Spin(-this.Increment);
		}

		protected override void UpdateEditText()
		{
			if(this.ReadOnly && !String.IsNullOrEmpty(this.properties.DisplayFormat.FormatString))
			{
				this.Text = this.properties.DisplayFormat.Format(this.Value);
			}
			else
			{
				base.UpdateEditText();
			}
			// Mono marks the text as its own until its next change; an unchanged text raises none, and then the first
			// key typed did not count as an edit, so Value ignored it.
			this.ChangingText = false;
		}

		protected override void OnEnter(EventArgs e)
		{
			if(!this.properties.AppearanceFocused.BackColor.IsEmpty)
			{
				this.BackColor = this.properties.AppearanceFocused.BackColor;
			}
			base.OnEnter(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			if(!this.properties.AppearanceFocused.BackColor.IsEmpty)
			{
				Palette.Apply(this, this.properties.Appearance);
			}
			base.OnLeave(e);
		}

		private TextBoxBase TextBox
		{
			get
			{
				foreach(Control child in this.Controls)
				{
					if(child is TextBoxBase)
					{
						return (TextBoxBase)child;
					}
				}
				return null;
			}
		}

		private void Spin(decimal step)
		{
			if(this.UserEdit)
			{
				this.ValidateEditText();
			}
			decimal value = Math.Max(this.Minimum, Math.Min(this.Maximum, this.Value + step));
			if(value != this.Value && this.properties.RaiseEditValueChanging(this, new ChangingEventArgs(this.Value, value)))
			{
				this.Value = value;
			}
		}

		private void ApplyProperties()
		{
			decimal min = this.properties.MinValue;
			decimal max = this.properties.MaxValue;
			if(min == 0 && max == 0)
			{
				min = -Unlimited;
				max = Unlimited;
			}
			this.Minimum = min;
			this.Maximum = Math.Max(min, max);
			this.ReadOnly = this.properties.ReadOnly || this.properties.TextEditStyle == TextEditStyles.DisableTextEditor;
			this.BorderStyle = this.properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
			Palette.Apply(this, this.properties.Appearance);
			bool buttons = this.properties.Buttons.Count == 0 || this.properties.Buttons.Exists(b => b.Visible);
			foreach(Control child in this.Controls)
			{
				if(child is TextBoxBase)
				{
					((TextBoxBase)child).MaxLength = this.properties.MaxLength > 0 ? this.properties.MaxLength : 32767;
				}
				else
				{
					child.Visible = buttons;
				}
			}
			this.UpdateEditText();
		}
	}

	/// <summary>A check box; EditValue is its Checked state and Properties.Caption its text.</summary>
	public class CheckEdit : CheckBox
	{
		private readonly RepositoryItemCheckEdit properties = new RepositoryItemCheckEdit();
		private SuperToolTip superTip;

		public CheckEdit()
		{
			this.properties.owner = this;
		}

		public RepositoryItemCheckEdit Properties
		{
			get { return this.properties; }
		}

		public object EditValue
		{
			get { return this.Checked; }
			set { this.Checked = value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
		}

		public SuperToolTip SuperTip
		{
			get { return this.superTip; }
			set
			{
				SuperTipBinding.Set(this, this.superTip, value);
				this.superTip = value;
			}
		}
	}

	/// <summary>A drop-down list with extra side buttons (the visible non-Combo editor buttons) that raise Properties.ButtonClick.</summary>
	public class ComboBoxEdit : UserControl
	{
		private readonly RepositoryItemComboBox properties = new RepositoryItemComboBox();
		private readonly ComboBox comboBox = new ComboBox();

		public ComboBoxEdit()
		{
			this.comboBox.Dock = DockStyle.Fill;
			this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox.SelectedIndexChanged += delegate(object sender, EventArgs e)
			{
				if(this.SelectedIndexChanged != null)
				{
					this.SelectedIndexChanged(this, e);
				}
			};
			this.properties.items = new ComboBoxItemCollection(this.comboBox.Items);
			this.properties.PropertiesChanged += delegate { this.ApplyProperties(); };
			this.Controls.Add(this.comboBox);
		}

		public RepositoryItemComboBox Properties
		{
			get { return this.properties; }
		}

		public int SelectedIndex
		{
			get { return this.comboBox.SelectedIndex; }
			set { this.comboBox.SelectedIndex = Math.Max(-1, Math.Min(this.comboBox.Items.Count - 1, value)); }
		}

		public object SelectedItem
		{
			get { return this.comboBox.SelectedItem; }
		}

		/// <summary>Raised when the selection changes, by the user or in code.</summary>
		public event EventHandler SelectedIndexChanged;

		private void ApplyProperties()
		{
			this.comboBox.DropDownStyle = this.properties.TextEditStyle == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			this.SuspendLayout();
			for(int i = this.Controls.Count - 1; i >= 0; i--)
			{
				if(this.Controls[i] != this.comboBox)
				{
					this.Controls[i].Dispose();
				}
			}
			// Docking puts the control added last outermost, so the left buttons are added from the last one.
			List<EditorButton> buttons = this.properties.Buttons.FindAll(b => b.Kind != ButtonPredefines.Combo && b.Visible && !b.IsLeft);
			buttons.AddRange(this.properties.Buttons.FindAll(b => b.Kind != ButtonPredefines.Combo && b.Visible && b.IsLeft).AsEnumerable().Reverse());
			foreach(EditorButton button in buttons)
			{
				EditorButton pressed = button;
				Button side = new Button();
				side.Text = button.Kind == ButtonPredefines.Up ? "\u25B2" : "\u25BC";
				side.Font = new Font(this.Font.FontFamily, 6f);
				side.Width = 18;
				side.Dock = button.IsLeft ? DockStyle.Left : DockStyle.Right;
				side.TabStop = false;
				side.Click += delegate { this.properties.RaiseButtonClick(this, pressed); };
				this.Controls.Add(side);
			}
			// The combo box fills what the buttons leave free.
			this.comboBox.BringToFront();
			this.ResumeLayout();
		}
	}

	/// <summary>A multi-line text box with a vertical scroll bar.</summary>
	public class MemoEdit : TextBox
	{
		private readonly RepositoryItemMemoEdit properties = new RepositoryItemMemoEdit();

		public MemoEdit()
		{
			this.Multiline = true;
			this.WordWrap = true;
			this.ScrollBars = ScrollBars.Vertical;
			this.properties.PropertiesChanged += delegate { this.ReadOnly = this.properties.ReadOnly; };
		}

		public RepositoryItemMemoEdit Properties
		{
			get { return this.properties; }
		}
	}

	/// <summary>A track bar whose range and settings come from Properties; Value is clamped to the range.</summary>
	public class TrackBarControl : TrackBar
	{
		private readonly RepositoryItemTrackBar properties = new RepositoryItemTrackBar();

		public TrackBarControl()
		{
			// The event, not OnValueChanged: Mono's TrackBar raises ValueChanged without calling that method.
			base.ValueChanged += delegate(object sender, EventArgs e)
			{
				if(this.EditValueChanged != null)
				{
					this.EditValueChanged(this, e);
				}
			};
			this.properties.PropertiesChanged += delegate { this.ApplyProperties(); };
			this.ApplyProperties();
		}

		public RepositoryItemTrackBar Properties
		{
			get { return this.properties; }
		}

		/// <summary>The value as an object; null leaves the value as it is.</summary>
		public object EditValue
		{
			get { return this.Value; }
			set
			{
				if(value != null)
				{
					this.Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}
			}
		}

		public new int Value
		{
			get { return base.Value; }
			set { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); }
		}

		/// <summary>Raised on every change of the value, by the user or in code.</summary>
		public event EventHandler EditValueChanged;

		/// <summary>The x of the thumb's middle: Mono draws a 10 px wide thumb (from y 10 down) whose middle runs
		/// from 13 px to Width - 14 px.</summary>
		private int ThumbMiddle
		{
			get { return 13 + (this.Value - this.Minimum) * Math.Max(1, this.Width - 27) / Math.Max(1, this.Maximum - this.Minimum); }
		}

		/// <summary>Moves the thumb to the given x position, as a click there would (a click on the thumb leaves it),
		/// and presses the thumb there, raising MouseDown again, so that it follows the mouse until the button is up.</summary>
		public void SendMouse(Point position, MouseButtons button)
		{
			if(button == MouseButtons.Left)
			{
				if(Math.Abs(position.X - this.ThumbMiddle) > 5)
				{
					double ratio = Math.Max(0.0, Math.Min(1.0, (position.X - 13) / (double)Math.Max(1, this.Width - 27)));
					this.Value = this.Minimum + (int)Math.Round(ratio * (this.Maximum - this.Minimum));
					this.Update();
				}
				this.OnMouseDown(new MouseEventArgs(button, 1, this.ThumbMiddle, 12, 0));
			}
		}

		/// <summary>A left press does not page by LargeChange (Mono's TrackBar does beside the thumb, also while the
		/// button is held); the program moves the thumb to the press with SendMouse instead.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				this.LargeChange = 0;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.LargeChange = this.properties.LargeChange;
		}

		private void ApplyProperties()
		{
			this.SetRange(this.properties.Minimum, Math.Max(this.properties.Minimum, this.properties.Maximum));
			this.LargeChange = this.properties.LargeChange;
			this.AutoSize = this.properties.AutoSize;
			this.TickStyle = this.properties.TickStyle;
		}
	}

	/// <summary>An owner-drawn list box: DrawItem lets the program colour each row; hovering highlights a row
	/// without selecting it.</summary>
	public class ListBoxControl : ListBox, ISupportInitialize
	{
		private readonly AppearanceObject appearance = new AppearanceObject();
		private readonly ListBoxItemCollection items;
		private int hotIndex = -1;

		public ListBoxControl()
		{
			this.items = new ListBoxItemCollection(this);
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.appearance.Apply = a => Palette.Apply(this, a);
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}

		/// <summary>Kept only.</summary>
		public HighlightStyle HighlightedItemStyle { get; set; }

		/// <summary>Highlights the row under the mouse.</summary>
		public bool HotTrackItems { get; set; }

		/// <summary>Kept only: hovering never changes the selection.</summary>
		public HotTrackSelectMode HotTrackSelectMode { get; set; }

		public int ItemCount
		{
			get { return base.Items.Count; }
		}

		public new ListBoxItemCollection Items
		{
			get { return this.items; }
		}

		/// <summary>Raised for each row before it is drawn; the handler may change its appearance.</summary>
		public new event ListBoxDrawItemEventHandler DrawItem;

		/// <summary>The row at a point, or -1 when the point is on no row.</summary>
		public new int IndexFromPoint(Point p)
		{
			for(int i = this.TopIndex; i < base.Items.Count; i++)
			{
				Rectangle bounds = this.GetItemRectangle(i);
				if(bounds.Contains(p))
				{
					return i;
				}
				if(bounds.Top > this.ClientSize.Height)
				{
					break;
				}
			}
			return -1;
		}

		public void BeginInit()
		{
			this.BeginUpdate();
		}

		public void EndInit()
		{
			this.EndUpdate();
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if(e.Index < 0 || e.Index >= base.Items.Count)
			{
				return;
			}
			bool selected = (e.State & DrawItemState.Selected) != 0;
			AppearanceObject look = new AppearanceObject();
			look.ForeColor = selected ? SystemColors.HighlightText : this.ForeColor;
			look.BackColor = selected ? SystemColors.Highlight : e.Index == this.hotIndex ? ControlPaint.Light(this.BackColor) : this.BackColor;
			ListBoxDrawItemEventHandler handler = this.DrawItem;
			if(handler != null)
			{
				handler(this, new ListBoxDrawItemEventArgs(e.Index, look));
			}
			using(SolidBrush back = new SolidBrush(look.BackColor))
			{
				e.Graphics.FillRectangle(back, e.Bounds);
			}
			TextRenderer.DrawText(e.Graphics, Convert.ToString(base.Items[e.Index]), look.Font ?? this.Font, e.Bounds, look.ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
		}

		/// <summary>Redraws every row: a DrawItem handler may draw a row by where it stands to the selection.</summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			this.Invalidate();
			base.OnSelectedIndexChanged(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(this.HotTrackItems)
			{
				this.SetHotIndex(this.IndexFromPoint(e.Location));
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			this.SetHotIndex(-1);
			base.OnMouseLeave(e);
		}

		private void SetHotIndex(int index)
		{
			if(index != this.hotIndex)
			{
				int old = this.hotIndex;
				this.hotIndex = index;
				if(old >= 0 && old < base.Items.Count)
				{
					this.Invalidate(this.GetItemRectangle(old));
				}
				if(index >= 0)
				{
					this.Invalidate(this.GetItemRectangle(index));
				}
			}
		}
	}

	/// <summary>The rows of a list box control.</summary>
	public class ListBoxItemCollection
	{
		private readonly ListBox owner;

		internal ListBoxItemCollection(ListBox owner)
		{
			this.owner = owner;
		}

		public object this[int index]
		{
			get { return this.owner.Items[index]; }
		}

		public int Add(object item)
		{
			return this.owner.Items.Add(item);
		}

		public void RemoveAt(int index)
		{
			this.owner.Items.RemoveAt(index);
		}

		public void Clear()
		{
			this.owner.Items.Clear();
		}

		public void BeginUpdate()
		{
			this.owner.BeginUpdate();
		}

		public void EndUpdate()
		{
			this.owner.EndUpdate();
		}
	}

	public enum HighlightStyle
	{
		Default,
		Skinned
	}

	public enum HotTrackSelectMode
	{
		SelectItemOnClick,
		SelectItemOnHotTrackEx
	}

	/// <summary>The row about to be drawn and its appearance.</summary>
	public class ListBoxDrawItemEventArgs : EventArgs
	{
		private readonly int index;
		private readonly AppearanceObject appearance;

		internal ListBoxDrawItemEventArgs(int index, AppearanceObject appearance)
		{
			this.index = index;
			this.appearance = appearance;
		}

		public int Index
		{
			get { return this.index; }
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}
	}

	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);
}
