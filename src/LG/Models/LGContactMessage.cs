/*
 * One contact event or chat message: its type, the user it is from or about, the receiver, the
 * text and the time in milliseconds.
 */
using SELSALIO.Common;

namespace LG.Models
{
	public class LGContactMessage
	{
		public int m_type;
		public LGMUser m_sender;
		public LGMUser m_receiver;
		public string m_text;
		public long m_time;

		public static LGContactMessage message(int type, LGMUser sender, LGMUser receiver, string text)
		{
			LGContactMessage m = new LGContactMessage();
			m.m_type = type;
			m.m_sender = sender;
			m.m_receiver = receiver;
			m.m_text = text;
			m.m_time = LGCommon.now();
			return m;
		}

		public static int typeOnline() { return 1; }
		public static int typeOffline() { return 2; }
		public static int typeInfo() { return 3; }
		public static int typeUserOnline() { return 4; }
		public static int typeUserOffline() { return 5; }
		public static int typeUserMessage() { return 6; }
		public static int typeUserIgnoreAdd() { return 7; }
		public static int typeUserIgnoreDel() { return 8; }
		public static int typeUserContactAdd() { return 9; }
		public static int typeUserContactChange() { return 10; }
		public static int typeUserContactDel() { return 11; }
	}
}
