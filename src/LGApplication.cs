/*
 * The application component on the UI root. On start it creates the modal manager, the session,
 * the contact service and the navigator, then lets each service create itself; every frame it
 * ticks the started services. It holds the back-button lock, sends eventSleep and eventWake when
 * the application is paused and resumed, and names the paths of prefabs, images and the skin's
 * atlases under Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using LG;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Modal;
using SELSALIO.Common.Navigator;
using SELSALIO.Session;

public class LGApplication : MonoBehaviour
{
	public const string eventSleep = "application.sleep";
	public const string eventWake = "application.wake";
	static LGApplication s_app;
	static string s_skin = "Default";

	LGModalManager m_modalmanager;
	LGSession m_session;
	LGContact m_contact;
	LGNavigator m_navigator;
	List<LGObjectUpdate> m_objects = new List<LGObjectUpdate>();
	bool m_backButtonLock;

	public static LGApplication app()
	{
		return s_app;
	}
	public static Transform root()
	{
		return s_app.transform;
	}
	public static void log(string tag, string message)
	{
		Debug.Log(tag + " " + message);
	}

	public static string getPathToPrefab(string name)
	{
		return "Prefabs/" + name;
	}
	public static string getPathToImg(string name)
	{
		return "Skins/" + s_skin + "/Images/" + name;
	}
	public static string getPathToUniImg(string name)
	{
		return "Images/" + name;
	}
	public static string getPathToAtlas()
	{
		return "Skins/" + s_skin + "/common_atlas";
	}
	public static string getPathToAtlas2()
	{
		return "Skins/" + s_skin + "/common2_atlas";
	}
	public static string getPathToAtlas3()
	{
		return "Skins/" + s_skin + "/common3_atlas";
	}
	public static string getPathToBgAtlas()
	{
		return "Skins/" + s_skin + "/common_bg_atlas";
	}
	public static string getPathToSliceAtlas()
	{
		return "Skins/" + s_skin + "/common_slice_atlas";
	}
	public static string getPathToNardiAtlas()
	{
		return "Skins/" + s_skin + "/nardi_atlas";
	}
	public static string getPathToGameAtlas()
	{
		return "Skins/" + s_skin + "/game_atlas";
	}

	public LGModalManager modalmanager()
	{
		return m_modalmanager;
	}
	public LGSession session()
	{
		return m_session;
	}
	public LGContact contact()
	{
		return m_contact;
	}
	public LGNavigator navigator()
	{
		return m_navigator;
	}
	public int width()
	{
		return GetComponentInParent<UIRoot>().manualWidth;
	}

	public void lockBackButton()
	{
		m_backButtonLock = true;
	}
	public void unlockBackButton()
	{
		m_backButtonLock = false;
	}
	public bool isBackButtonLock()
	{
		return m_backButtonLock;
	}

	void Awake()
	{
		s_app = this;
	}

	void Start()
	{
		m_modalmanager = new LGModalManager();
		m_session = new LGSession();
		m_contact = new LGContact();
		// The navigator's onCreate reaches the others through app(), so all exist before it runs.
		m_navigator = new LGNavigator();
		m_objects.Add(m_modalmanager);
		m_objects.Add(m_contact);
		m_objects.Add(m_navigator);
		foreach (LGObjectUpdate o in m_objects)
			o.create();
	}

	void Update()
	{
		long now = LGObjectUpdate.clock();
		foreach (LGObjectUpdate o in m_objects)
			o.tick(now);
	}

	void OnDestroy()
	{
		foreach (LGObjectUpdate o in m_objects)
			o.destroy();
	}

	void OnApplicationPause(bool paused)
	{
		LGEvent.send(paused ? eventSleep : eventWake, null);
	}
}
