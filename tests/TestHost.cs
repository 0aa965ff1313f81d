/*
 * Test helper: starts the application as the example does (a "UI Root" with "Common" and "Modal"
 * panels, LGApplication on it, a signed-in account on the server stand-in) and runs frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using SELSALIO.Apis.V1;
using SELSALIO.Common.Navigator;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
	public static GameObject root;

	public static LGApplication start()
	{
		Host.reset();
		LGServer.reset();
		UIInput.selection = null;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "lg-tests-" + Guid.NewGuid());
		LGServer.addAccount(1, "me", 0, true);
		LGServer.signIn(1);
		root = Program.sceneRoot();
		Host.frame(2);
		return LGApplication.app();
	}

	public static LGNavigator nav() { return LGApplication.app().navigator(); }

	public static string stack()
	{
		return string.Join(",", Enumerable.Range(0, nav().sceneCount()).Select(i => nav().sceneAt(i).name));
	}

	/// <summary>A widget of the given size under the Common panel, as a parent for views.</summary>
	public static UIWidget widget(int width = 100, int height = 100)
	{
		GameObject go = new GameObject("Parent");
		go.transform.parent = root.transform.FindChild("Common");
		UIWidget w = go.AddComponent<UIWidget>();
		w.width = width;
		w.height = height;
		return w;
	}

	/// <summary>Runs frames until done holds, giving background downloads time to finish.</summary>
	public static void until(Func<bool> done)
	{
		Assert.True(poll(done, 500));
	}

	/// <summary>Runs up to tries frames, a few milliseconds apart, while done does not hold; returns done.</summary>
	public static bool poll(Func<bool> done, int tries)
	{
		for (int i = 0; i < tries && !done(); i++)
		{
			Host.frame();
			Thread.Sleep(5);
		}
		return done();
	}

	public static void escape(int frames = 1)
	{
		Host.keyDown(KeyCode.Escape);
		Host.frame(frames);
	}
}
