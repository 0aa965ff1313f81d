/*
 * Stand-in of the game's server, not the server itself: an in-process replacement that keeps the
 * accounts with their relation to the signed-in account, the awards, and relays what happens to
 * the one client signed in here through its listener. The host fills it and signs an account in,
 * in place of the sign-in service.
 */
using System;
using System.Collections.Generic;

namespace SELSALIO.Apis.V1
{
	public class LGAccount
	{
		public int id;
		public string nick;
		public bool online;
		/// <summary>How the signed-in account sees this one: 0 nobody, 1 enemy, 2 neutral, 3 friend.</summary>
		public int relation;
		/// <summary>On the signed-in account's ignore list.</summary>
		public bool ignored;
	}

	public class LGAward
	{
		public int id;
		public string name;
		public string desc;
		public string icon;
	}

	public static class LGServer
	{
		public static Dictionary<int, LGAccount> accounts = new Dictionary<int, LGAccount>();
		public static Dictionary<int, LGAward> awards = new Dictionary<int, LGAward>();
		/// <summary>The signed-in account, or 0.</summary>
		public static int me;
		/// <summary>
		/// The signed-in client: it is told (what, account, text) with what one of "message",
		/// "online", "offline", "remove" and "close".
		/// </summary>
		public static Action<string, int, string> listener;

		public static void reset()
		{
			accounts.Clear();
			awards.Clear();
			me = 0;
			listener = null;
		}

		public static void addAccount(int id, string nick, int relation, bool online, bool ignored = false)
		{
			accounts[id] = new LGAccount { id = id, nick = nick, relation = relation, online = online, ignored = ignored };
		}
		public static void addAward(int id, string name, string desc, string icon)
		{
			awards[id] = new LGAward { id = id, name = name, desc = desc, icon = icon };
		}

		public static void signIn(int id)
		{
			me = id;
			accounts[id].online = true;
		}
		public static void signOut()
		{
			if (me == 0)
				return;
			accounts[me].online = false;
			me = 0;
			tell("close", 0, null);
		}

		/// <summary>A message reaches its receiver when the receiver is the one signed in here.</summary>
		public static void send(int from, int to, string text)
		{
			if (accounts.ContainsKey(from) && to == me)
				tell("message", from, text);
		}
		public static void setOnline(int id, bool online)
		{
			accounts[id].online = online;
			tell(online ? "online" : "offline", id, null);
		}
		public static void removeContact(int id)
		{
			accounts.Remove(id);
			tell("remove", id, null);
		}

		static void tell(string what, int id, string text)
		{
			if (listener != null)
				listener(what, id, text);
		}
	}
}
