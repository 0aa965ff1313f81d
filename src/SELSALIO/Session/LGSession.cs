/*
 * The player's session with the game's server: the names of the events sent when it goes to sleep
 * or wakes, or tries to, and the logout that the exit dialog asks for.
 */
using SELSALIO.Apis.V1;

namespace SELSALIO.Session
{
	public class LGSession
	{
		public const string eventSleep = "session.sleep";
		public const string eventWake = "session.wake";
		public const string eventSleepTry = "session.sleep.try";
		public const string eventWakeTry = "session.wake.try";

		public void logout()
		{
			LGServer.signOut();
		}
	}
}
