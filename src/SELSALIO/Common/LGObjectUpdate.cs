/*
 * Base of the application's long-lived services. LGApplication calls onCreate once it has created
 * them all, ticks onUpdate every period milliseconds of game time between start and stop, and
 * calls onDestroy when it goes away.
 */
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public class LGObjectUpdate
	{
		public string m_uniqueName;
		long m_next = -1;
		long m_period;

		protected virtual bool onCreate()
		{
			return true;
		}
		protected virtual void onUpdate(long now)
		{
		}
		protected virtual void onDestroy()
		{
		}

		protected void start(long delay, long period)
		{
			m_next = clock() + delay;
			m_period = period;
		}
		protected void stop()
		{
			m_next = -1;
		}

		public void eventSign(string name, LGEventHandler handler)
		{
			LGEvent.sign(name, handler);
		}

		internal static long clock()
		{
			return (long)(Time.time * 1000);
		}
		internal bool create()
		{
			return onCreate();
		}
		internal void destroy()
		{
			onDestroy();
		}
		internal void tick(long now)
		{
			if (m_next >= 0 && now >= m_next)
			{
				m_next = now + m_period;
				onUpdate(now);
			}
		}
	}
}
