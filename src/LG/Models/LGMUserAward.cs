/*
 * An award that a player holds until m_ownTill. queryInfo asks the server for the award itself
 * and sends eventInfoName() when it is known, with m_error above zero when the server doesn't
 * know it.
 */
using SELSALIO.Apis.V1;
using SELSALIO.Common.Events;

namespace LG.Models
{
	public class LGMUserAward
	{
		public int m_id;
		public LGMAward m_award;
		public string m_ownTill;

		public LGMUserAward(int id, string ownTill)
		{
			m_id = id;
			m_ownTill = ownTill;
		}

		public string eventInfoName()
		{
			return "award.info." + m_id;
		}

		public void queryInfo()
		{
			LGAward a;
			if (!LGServer.awards.TryGetValue(m_id, out a))
			{
				LGEvent.send(eventInfoName(), this, 1);
				return;
			}
			m_award = new LGMAward();
			m_award.m_id = a.id;
			m_award.m_name = a.name;
			m_award.m_desc = a.desc;
			m_award.m_icon = a.icon;
			LGEvent.send(eventInfoName(), this);
		}
	}
}
