/*
 * A present; m_icon is the URL of its picture.
 */
namespace LG.Models
{
	public class LGMGift
	{
		public int m_id;
		public string m_icon;
	}
}
