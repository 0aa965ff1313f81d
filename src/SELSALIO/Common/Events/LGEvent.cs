/*
 * An event sent by name, with its data and an error code above zero when what it reports failed.
 * The dispatch keeps the handlers signed for each name and calls them in signing order; a handler
 * unsigned while an event is being sent is not called for it any more.
 */
using System.Collections.Generic;

namespace SELSALIO.Common.Events
{
	public delegate void LGEventHandler(LGEvent e);

	public class LGEvent
	{
		public string m_name;
		public object m_data;
		public int m_error;

		static Dictionary<string, List<LGEventHandler>> s_handlers = new Dictionary<string, List<LGEventHandler>>();

		static List<LGEventHandler> handlers(string name)
		{
			List<LGEventHandler> list;
			if (!s_handlers.TryGetValue(name, out list))
				s_handlers[name] = list = new List<LGEventHandler>();
			return list;
		}

		public static void sign(string name, LGEventHandler handler)
		{
			handlers(name).Add(handler);
		}
		public static void unsign(string name, LGEventHandler handler)
		{
			handlers(name).Remove(handler);
		}
		/// <summary>
		/// Unsigns every handler whose object is target.
		/// </summary>
		public static void unsignAll(object target)
		{
			foreach (List<LGEventHandler> list in s_handlers.Values)
				list.RemoveAll(h => h.Target == target);
		}
		public static void send(string name, object data, int error = 0)
		{
			LGEvent e = new LGEvent();
			e.m_name = name;
			e.m_data = data;
			e.m_error = error;
			List<LGEventHandler> list = handlers(name);
			foreach (LGEventHandler h in list.ToArray())
			{
				if (list.Contains(h))
					h(e);
			}
		}
	}
}
