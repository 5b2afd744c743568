// Stands in for DevExpress.LookAndFeel (DevExpress WinForms): the skin name is kept and reported to the stand-in
// controls, which then use a dark palette; nothing else is skinned.
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
	/// <summary>The application-wide skin setting.</summary>
	public class UserLookAndFeel
	{
		private string skinName = "";

		/// <summary>The skin in use; any name is accepted.</summary>
		public string SkinName
		{
			get { return this.skinName; }
			set
			{
				this.skinName = value ?? "";
				Skin.Dark = this.skinName.Length > 0;
			}
		}

		/// <summary>Switches to the named skin; an unknown name is kept as well.</summary>
		public void SetSkinStyle(string skinName)
		{
			this.SkinName = skinName;
		}
	}

	/// <summary>The component that holds the default look and feel of the application.</summary>
	public class DefaultLookAndFeel : Component
	{
		private static readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

		public DefaultLookAndFeel(IContainer container)
		{
			if(container != null)
			{
				container.Add(this);
			}
		}

		/// <summary>The application-wide look and feel (one for all instances).</summary>
		public UserLookAndFeel LookAndFeel
		{
			get { return lookAndFeel; }
		}
	}

	/// <summary>The palette the stand-in controls use: dark once a skin is chosen.</summary>
	internal static class Skin
	{
		internal static bool Dark;

		internal static readonly Color Back = Color.FromArgb(48, 48, 48);
		internal static readonly Color BackLight = Color.FromArgb(64, 64, 64);
		internal static readonly Color Fore = Color.FromArgb(224, 224, 224);
	}
}
