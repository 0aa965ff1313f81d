/*
 * A player's account as this client sees it: one object per account id, so that the contact lists,
 * the messages and lgMe() hold the same instance for the same player.
 */
using System.Collections.Generic;
using SELSALIO.Apis.V1;

namespace LG.Models
{
	public class LGMUser
	{
		static Dictionary<int, LGMUser> s_users = new Dictionary<int, LGMUser>();

		public int m_id;
		public string m_nick;
		public bool m_online;
		/// <summary>
		/// Set while the user has sent messages that have not been read.
		/// </summary>
		public bool m_notify;
		/// <summary>
		/// 0 nobody, 1 enemy, 2 neutral, 3 friend, as the server names the relation.
		/// </summary>
		public int m_relation;

		public static LGMUser user(int id)
		{
			LGMUser u;
			if (!s_users.TryGetValue(id, out u))
			{
				u = new LGMUser();
				u.m_id = id;
				s_users[id] = u;
			}
			return u;
		}
		/// <summary>
		/// The signed-in player, or null when nobody is signed in.
		/// </summary>
		public static LGMUser lgMe()
		{
			return LGServer.me != 0 ? user(LGServer.me) : null;
		}

		public bool isNobody()
		{
			return m_relation == 0;
		}
		public bool isEnemy()
		{
			return m_relation == 1;
		}
		public bool isNeutral()
		{
			return m_relation == 2;
		}
		public bool isFriend()
		{
			return m_relation == 3;
		}
		public bool isSelf()
		{
			return this == lgMe();
		}
	}
}
