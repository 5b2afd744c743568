// Stands in for DevExpress.XtraEditors.Controls (DevExpress WinForms): editor buttons, their collection, the
// changing/button event arguments and the enums the editors' properties use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>Old and new value of an edit that is about to happen; Cancel keeps the old value.</summary>
	public class ChangingEventArgs : CancelEventArgs
	{
		private readonly object oldValue;

		public ChangingEventArgs(object oldValue, object newValue)
		{
			this.oldValue = oldValue;
			this.NewValue = newValue;
		}

		public object OldValue
		{
			get { return this.oldValue; }
		}

		public object NewValue { get; }
	}

	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	/// <summary>The editor button that was pressed.</summary>
	public class ButtonPressedEventArgs : EventArgs
	{
		private readonly EditorButton button;

		public ButtonPressedEventArgs(EditorButton button)
		{
			this.button = button;
		}

		public EditorButton Button
		{
			get { return this.button; }
		}
	}

	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	/// <summary>A button at the side of an editor.</summary>
	public class EditorButton
	{
		private bool visible = true;

		public EditorButton() : this(ButtonPredefines.Combo)
		{
		}

		public EditorButton(ButtonPredefines kind)
		{
			this.Kind = kind;
			this.Index = -1;
		}

		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, ImageLocation imageLocation, Image image)
		{
			this.Kind = kind;
			this.visible = visible;
			this.IsLeft = isLeft;
			this.Index = -1;
		}

		/// <summary>The position of the button in its collection.</summary>
		public int Index { get; internal set; }

		/// <summary>Shows or hides the button; the owning editor follows at once.</summary>
		public bool Visible
		{
			get { return this.visible; }
			set
			{
				if(this.visible != value)
				{
					this.visible = value;
					if(this.Changed != null)
					{
						this.Changed(this, EventArgs.Empty);
					}
				}
			}
		}

		internal ButtonPredefines Kind { get; private set; }
		internal bool IsLeft { get; private set; }
		internal event EventHandler Changed;
	}

	/// <summary>The buttons of an editor; each knows its position.</summary>
	public class EditorButtonCollection : List<EditorButton>
	{
		/// <summary>Raised when buttons are added or one's visibility changes.</summary>
		internal event EventHandler Changed;

		public void AddRange(EditorButton[] buttons)
		{
			foreach(EditorButton button in buttons)
			{
				button.Index = this.Count;
				button.Changed += this.OnChanged;
				base.Add(button);
			}
			this.OnChanged(this, EventArgs.Empty);
		}

		private void OnChanged(object sender, EventArgs e)
		{
			if(this.Changed != null)
			{
				this.Changed(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>The items of a combo box editor.</summary>
	public class ComboBoxItemCollection
	{
		private readonly System.Windows.Forms.ComboBox.ObjectCollection items;

		internal ComboBoxItemCollection(System.Windows.Forms.ComboBox.ObjectCollection items)
		{
			this.items = items;
		}

		public int Count
		{
			get { return this.items.Count; }
		}

		public int Add(object item)
		{
			return this.items.Add(item);
		}

		public void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
		}
	}

	public enum ButtonPredefines
	{
		Combo,
		Up,
		Down
	}

	public enum TextEditStyles
	{
		Standard,
		DisableTextEditor
	}

	public enum BorderStyles
	{
		Default,
		NoBorder
	}
}
