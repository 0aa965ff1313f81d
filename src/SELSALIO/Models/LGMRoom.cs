/*
 * A game room, named by its id, e.g. "B.C" from a deep link.
 */
namespace SELSALIO.Models
{
	public class LGMRoom
	{
		public string m_id;

		public LGMRoom(string id)
		{
			m_id = id;
		}
	}
}
