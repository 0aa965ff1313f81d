/*
 * An award as the server describes it; m_icon is the URL of its picture.
 */
namespace LG.Models
{
	public class LGMAward
	{
		public int m_id;
		public string m_name;
		public string m_desc;
		public string m_icon;
	}
}
