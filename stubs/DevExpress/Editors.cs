// Stands in for DevExpress.XtraEditors (DevExpress WinForms), part 1: forms, user controls, containers, message box,
// label, button and scroll bars, each the plain Windows Forms control with the DevExpress members the program uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
	/// <summary>A form; dark when a skin is chosen.</summary>
	public class XtraForm : Form
	{
		/// <summary>Activates the form and raises the forms it owns (float forms, progress) above it again, as a
		/// window manager does; without one, Mono leaves the owner on top once it is brought to the front.</summary>
		public new void Activate()
		{
			base.Activate();
			foreach(Form owned in this.OwnedForms)
			{
				owned.BringToFront();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			Palette.ApplyDark(this);
			base.OnHandleCreated(e);
		}

		/// <summary>Keeps the client size when a form without a control box gets its text: Mono gives it no title
		/// bar while the text is empty (the designer sets the client size then) and keeps the outer size when the
		/// title bar comes, so the bottom of the form would be cut off by the title bar's height.</summary>
		protected override void OnTextChanged(EventArgs e)
		{
			Size client = this.ClientSize;
			base.OnTextChanged(e);
			if(!this.ControlBox)
			{
				this.ClientSize = client;
			}
		}
	}

	/// <summary>A user control with an appearance.</summary>
	public class XtraUserControl : UserControl
	{
		private readonly AppearanceObject appearance = new AppearanceObject();

		public XtraUserControl()
		{
			this.appearance.Apply = a => Palette.Apply(this, a);
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}
	}

	/// <summary>A panel that scrolls its content (AutoScroll on by default), also with the mouse wheel while the
	/// mouse is over it: Mono hands the wheel to the focused control only, Windows to the one under the mouse.</summary>
	public class XtraScrollableControl : Panel, IMessageFilter
	{
		private readonly AppearanceObject appearance = new AppearanceObject();

		public XtraScrollableControl()
		{
			this.AutoScroll = true;
			this.appearance.Apply = a => Palette.Apply(this, a);
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			Application.AddMessageFilter(this);
			base.OnHandleCreated(e);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.RemoveMessageFilter(this);
			base.OnHandleDestroyed(e);
		}

		/// <summary>A wheel turn over the panel scrolls the innermost scrolling control under the mouse, unless
		/// the focused control is under the mouse and gets it anyway.</summary>
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			Point mouse = Control.MousePosition;
			if(m.Msg != 0x020A || !this.Visible || !this.RectangleToScreen(this.ClientRectangle).Contains(mouse))
			{
				return false;
			}
			ScrollableControl target = null;
			for(Control control = this; control != null; control = control.GetChildAtPoint(control.PointToClient(mouse), GetChildAtPointSkip.Invisible))
			{
				if(control.Focused)
				{
					return false;
				}
				if(control is ScrollableControl && ((ScrollableControl)control).VerticalScroll.Visible)
				{
					target = (ScrollableControl)control;
				}
			}
			if(target == null)
			{
				return false;
			}
			// The wheel's turn, 120 a notch, is in the high word; a notch away from the user scrolls up.
			Point position = target.AutoScrollPosition;
			target.AutoScrollPosition = new Point(-position.X, -position.Y - (short)((long)m.WParam >> 16));
			return true;
		}
	}

	/// <summary>A panel with an appearance and a DevExpress border style.</summary>
	public class PanelControl : Panel, ISupportInitialize
	{
		private readonly AppearanceObject appearance = new AppearanceObject();
		private BorderStyles borderStyle;

		public PanelControl()
		{
			this.appearance.Apply = a => Palette.Apply(this, a);
			base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}

		/// <summary>NoBorder draws no frame; Default a single line.</summary>
		public new BorderStyles BorderStyle
		{
			get { return this.borderStyle; }
			set
			{
				this.borderStyle = value;
				base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
			}
		}

		public void BeginInit()
		{
			this.SuspendLayout();
		}

		public void EndInit()
		{
			this.ResumeLayout();
		}
	}

	/// <summary>Message boxes with the program's caption.</summary>
	public static class XtraMessageBox
	{
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}

		public static DialogResult Show(string text, string caption)
		{
			return MessageBox.Show(text, caption);
		}
	}

	/// <summary>A push button.</summary>
	public class SimpleButton : Button
	{
	}

	/// <summary>A label with an appearance and a DevExpress auto-size mode.</summary>
	public class LabelControl : Label
	{
		private readonly AppearanceObject appearance = new AppearanceObject();
		private LabelAutoSizeMode autoSizeMode;

		public LabelControl()
		{
			this.appearance.Apply = a => Palette.Apply(this, a);
		}

		public AppearanceObject Appearance
		{
			get { return this.appearance; }
		}

		/// <summary>None keeps the size that was set; the other modes size the label to its text.</summary>
		public LabelAutoSizeMode AutoSizeMode
		{
			get { return this.autoSizeMode; }
			set
			{
				this.autoSizeMode = value;
				this.AutoSize = value != LabelAutoSizeMode.None;
			}
		}

		/// <summary>A fixed-size label draws its own text, clipped, so that a label lower than a text line still
		/// shows it (Mono draws nothing then).</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.AutoSize)
			{
				base.OnPaint(e);
				return;
			}
			TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.NoClipping | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
			flags |= this.TextAlign == ContentAlignment.TopRight ? TextFormatFlags.Right : this.TextAlign == ContentAlignment.TopCenter ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
			e.Graphics.SetClip(this.ClientRectangle);
			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.Enabled ? this.ForeColor : SystemColors.GrayText, flags);
		}
	}

	public enum LabelAutoSizeMode
	{
		Default,
		None
	}

	/// <summary>A horizontal scroll bar whose Value is clamped to its range instead of throwing.</summary>
	public class HScrollBar : System.Windows.Forms.HScrollBar
	{
		public new int Value
		{
			get { return base.Value; }
			set { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); }
		}
	}

	/// <summary>A vertical scroll bar whose Value is clamped to its range instead of throwing.</summary>
	public class VScrollBar : System.Windows.Forms.VScrollBar
	{
		public new int Value
		{
			get { return base.Value; }
			set { base.Value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); }
		}
	}

	public enum ImageLocation
	{
		Default,
		MiddleCenter
	}

	/// <summary>Applies appearances and the dark skin palette to controls.</summary>
	internal static class Palette
	{
		/// <summary>Applies the values an appearance holds (colours that are set, font, alignment) to a control.</summary>
		internal static void Apply(Control control, AppearanceObject appearance)
		{
			if(!appearance.BackColor.IsEmpty)
			{
				try
				{
					control.BackColor = appearance.BackColor;
				}
				catch(ArgumentException)
				{
					// The control cannot be transparent: the colour is used opaque.
					control.BackColor = Color.FromArgb(255, appearance.BackColor);
				}
			}
			if(!appearance.ForeColor.IsEmpty)
			{
				control.ForeColor = appearance.ForeColor;
			}
			if(appearance.Font != null)
			{
				control.Font = appearance.Font;
			}
			HorizontalAlignment align = appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center
				: appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
			if(control is Label)
			{
				((Label)control).TextAlign = align == HorizontalAlignment.Center ? ContentAlignment.TopCenter
					: align == HorizontalAlignment.Right ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
			}
			else if(control is UpDownBase)
			{
				((UpDownBase)control).TextAlign = align;
			}
		}

		/// <summary>Gives a top-level control the dark palette when a skin is chosen and it has no colours of its own.
		/// Text boxes, lists and combo boxes inside keep their light background, so they get dark text again.</summary>
		internal static void ApplyDark(Control control)
		{
			if(Skin.Dark)
			{
				if(control.BackColor == SystemColors.Control)
				{
					control.BackColor = Skin.Back;
				}
				if(control.ForeColor == SystemColors.ControlText)
				{
					control.ForeColor = Skin.Fore;
				}
				KeepInputsReadable(control);
			}
		}

		private static void KeepInputsReadable(Control control)
		{
			if((control is TextBoxBase || control is ListControl || control is UpDownBase) && control.ForeColor == Skin.Fore)
			{
				if(control.BackColor == Skin.Back)
				{
					control.BackColor = SystemColors.Window;
				}
				if(control.BackColor.GetBrightness() > 0.5f)
				{
					control.ForeColor = SystemColors.WindowText;
				}
			}
			foreach(Control child in control.Controls)
			{
				KeepInputsReadable(child);
			}
			control.ControlAdded -= OnControlAdded;
			control.ControlAdded += OnControlAdded;
		}

		private static void OnControlAdded(object sender, ControlEventArgs e)
		{
			KeepInputsReadable(e.Control);
		}
	}
}

namespace DevExpress.XtraEditors.ViewInfo
{
	/// <summary>Placeholder: the program imports this namespace but uses nothing from it.</summary>
	public class BaseEditViewInfo
	{
	}
}

namespace DevExpress.XtraEditors.Mask
{
	/// <summary>An edit mask (kept only).</summary>
	public class MaskProperties
	{
		public string EditMask { get; set; }
	}
}
