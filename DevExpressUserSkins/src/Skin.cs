/*
 * Supplies a fixed pair of strings through a read-only property.
 */
namespace DevExpress.UserSkins
{
	public class Skin
	{

		public Skin()
		{
		}

		/// <summary>
		/// A new array per read, so caller edits never persist.
		/// </summary>
		public string [] SkinInfo { get { return new string[2]{ "Skin", "skin."}; } }
	}
}
