/*
 * The contact service: the signed-in player's contacts and ignored players, and the history of
 * messages with each of them. It opens when a player is signed in, and tells every subscriber of
 * eventName() what the server reports, as an LGEvent whose data is an LGContactMessage.
 */
using System.Collections.Generic;
using LG.Models;
using SELSALIO.Apis.V1;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace LG
{
	public class LGContact : LGObjectUpdate
	{
		public Dictionary<int, LGMUser> m_usersContact = new Dictionary<int, LGMUser>();
		public Dictionary<int, LGMUser> m_usersIgnore = new Dictionary<int, LGMUser>();
		/// <summary>
		/// The messages sent to and received from each user, by user id, oldest first.
		/// </summary>
		public Dictionary<int, List<LGContactMessage>> m_historyUser = new Dictionary<int, List<LGContactMessage>>();
		bool m_open;

		public LGContact()
		{
			m_uniqueName = "contact";
		}

		public bool isOpen()
		{
			return m_open;
		}
		public string eventName()
		{
			return "contact";
		}

		protected override bool onCreate()
		{
			if (LGServer.me == 0)
				return false;
			m_open = true;
			LGServer.listener = onServer;
			tell(LGContactMessage.typeOnline(), LGMUser.lgMe(), null);
			return true;
		}
		protected override void onDestroy()
		{
			if (LGServer.listener == onServer)
				LGServer.listener = null;
		}

		/// <summary>
		/// Refills both lists from the server's accounts, the signed-in player among the contacts,
		/// and sends typeInfo.
		/// </summary>
		public void info()
		{
			if (!m_open)
				return;
			m_usersContact.Clear();
			m_usersIgnore.Clear();
			foreach (LGAccount a in LGServer.accounts.Values)
			{
				LGMUser u = LGMUser.user(a.id);
				u.m_nick = a.nick;
				u.m_online = a.online;
				u.m_relation = a.relation;
				if (a.ignored)
					m_usersIgnore[a.id] = u;
				else
					m_usersContact[a.id] = u;
				history(a.id);
			}
			tell(LGContactMessage.typeInfo(), LGMUser.lgMe(), null);
		}

		public void send(LGContactMessage message)
		{
			history(message.m_receiver.m_id).Add(message);
			LGServer.send(message.m_sender.m_id, message.m_receiver.m_id, message.m_text);
		}
		/// <summary>
		/// Marks the user's messages read.
		/// </summary>
		public void receive(LGMUser user)
		{
			user.m_notify = false;
		}

		List<LGContactMessage> history(int id)
		{
			List<LGContactMessage> list;
			if (!m_historyUser.TryGetValue(id, out list))
				m_historyUser[id] = list = new List<LGContactMessage>();
			return list;
		}

		void onServer(string what, int id, string text)
		{
			LGMUser user = LGMUser.user(id);
			if (what == "message")
			{
				LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserMessage(), user, LGMUser.lgMe(), text);
				history(id).Add(m);
				user.m_notify = true;
				LGEvent.send(eventName(), m);
			}
			else if (what == "online" || what == "offline")
			{
				user.m_online = what == "online";
				tell(user.m_online ? LGContactMessage.typeUserOnline() : LGContactMessage.typeUserOffline(), user, null);
			}
			else if (what == "remove")
			{
				m_usersContact.Remove(id);
				m_usersIgnore.Remove(id);
				tell(LGContactMessage.typeUserContactDel(), user, null);
			}
			else if (what == "close")
			{
				m_open = false;
				LGServer.listener = null;
				tell(LGContactMessage.typeOffline(), null, null);
			}
		}

		void tell(int type, LGMUser user, string text)
		{
			LGEvent.send(eventName(), LGContactMessage.message(type, user, LGMUser.lgMe(), text));
		}
	}
}
