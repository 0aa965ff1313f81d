/*
 * Tests the navigator's scene stack on a fresh application from TestHost.start, whose stack then
 * holds only LGSAppLoad. Scenes are loaded by name with or without a slide, and Host.frame
 * advances the slide and the teardown of popped scenes. TestHost.stack renders the stack as
 * comma-joined names for comparison. RecordingScene logs its lifecycle and back-press callbacks in
 * call order. pushRecording adds one under the Common panel, pushes it at the tail and activates
 * it. Escape presses go through TestHost.escape, which presses Escape and then runs frames.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Session;
using Xunit;

/// <summary>A scene that records the navigator's calls and keeps the back presses.</summary>
public class RecordingScene : LGNavigatorScene
{
	public List<string> calls = new List<string>();
	public override void sleep() { calls.Add("sleep"); }
	public override void wake() { calls.Add("wake"); }
	public override void sleepTry() { calls.Add("sleepTry"); }
	public override void wakeTry() { calls.Add("wakeTry"); }
	public override void appSleep() { calls.Add("appSleep"); }
	public override void appWake() { calls.Add("appWake"); }
	/// <summary>
	/// Only enter also runs the base implementation, and the other overrides just log.
	/// </summary>
	public override void enter() { calls.Add("enter"); base.enter(); }
	public override void leave() { calls.Add("leave"); }
	public override void willAppear() { calls.Add("willAppear"); }
	public override void didAppear() { calls.Add("didAppear"); }
	public override void onHardBackButtonPress() { calls.Add("back"); }
	public override void onDoubleHardBackButtonPress() { calls.Add("double"); }
}

public class NavigatorTests
{
	static RecordingScene pushRecording()
	{
		GameObject go = new GameObject("Rec");
		go.transform.parent = TestHost.root.transform.FindChild("Common");
		RecordingScene sc = go.AddComponent<RecordingScene>();
		// Pushing before activating makes "enter" the first logged call.
		TestHost.nav().scenePushTail(sc);
		TestHost.nav().sceneActiveTail();
		return sc;
	}

	[Fact]
	public void StartLoadsAppLoadUnderCommonAndForwardsSleepAndWake()
	{
		TestHost.start();
		Assert.Equal("LGSAppLoad", TestHost.stack());
		Assert.Equal("Common", TestHost.nav().sceneTail().transform.parent.name);
		Assert.True(TestHost.nav().sceneTail().gameObject.activeInHierarchy);
		// After start, the common atlas prefab under Resources has a replacement named
		// common_atlas.
		Assert.Equal("common_atlas", Resources.Load<GameObject>("Skins/common_atlas").GetComponent<UIAtlas>().replacement.name);

		RecordingScene sc = pushRecording();
		LGEvent.send(LGSession.eventSleep, null);
		LGEvent.send(LGSession.eventWake, null);
		LGEvent.send(LGSession.eventSleepTry, null);
		LGEvent.send(LGSession.eventWakeTry, null);
		// Pausing and resuming the host arrive as appSleep and appWake.
		Host.pause(true);
		Host.pause(false);
		// Activating index 0 makes the recording scene log "leave", yet it stays at the tail, as
		// sceneActiveTail shows.
		TestHost.nav().sceneActiveAt(0);
		Assert.Same(sc, TestHost.nav().sceneActiveTail());
		Assert.Equal(new[] { "enter", "sleep", "wake", "sleepTry", "wakeTry", "appSleep", "appWake", "leave" }, sc.calls);
	}

	[Fact]
	public void PushSlidesInThenHidesTheSceneBelow()
	{
		TestHost.start();
		object context = new object();
		LGNavigatorScene lobby = TestHost.nav().sceneLoadWithAnimForw("LGSLobby", context);
		Assert.Equal("LGSAppLoad,LGSLobby", TestHost.stack());
		Assert.Same(context, lobby.m_context);
		// The slide starts at once: the scene is already on the stack with its context, marked
		// created, and has lvlstart set.
		Assert.True(lobby.m_wasCreate && lobby.lvlstart);
		Host.frame(2);
		Assert.False(TestHost.nav().canDoBack());
		// Two frames in, the scene is partway across, between 1 and 1279, and back is refused
		// until the slide ends.
		Assert.InRange(lobby.transform.localPosition.x, 1, 1279);
		Host.frame(10);
		Assert.False(lobby.lvlstart);
		Assert.Equal(0, lobby.transform.localPosition.x);
		// Once the slide ends, x is 0, lvlstart clears and the scene below is deactivated.
		Assert.False(TestHost.nav().sceneAt(0).gameObject.activeSelf);
		Assert.True(TestHost.nav().canDoBack());

		LGNavigatorScene quick = TestHost.nav().sceneLoadWithoutAnim("LGSQuick");
		Assert.False(quick.lvlstart);
		// A load without a slide leaves the scene below active and puts the new panel's depth
		// above it.
		Assert.True(lobby.gameObject.activeSelf);
		Assert.True(quick.GetComponent<UIPanel>().depth > lobby.GetComponent<UIPanel>().depth);
	}

	[Fact]
	public void BackShowsTheSceneBelowAndDestroysTheTop()
	{
		TestHost.start();
		LGNavigatorScene lobby = TestHost.nav().sceneLoadWithAnimForw("LGSLobby");
		Host.frame(12);
		TestHost.nav().sceneBack();
		// sceneBack reactivates the scene below at once and flags the top with lvlleave, and the
		// top is destroyed only after the frames run.
		Assert.True(TestHost.nav().sceneAt(0).gameObject.activeSelf);
		Assert.True(lobby.lvlleave);
		Host.frame(12);
		Assert.Equal("LGSAppLoad", TestHost.stack());
		Assert.True(lobby == null);

		// With only LGSAppLoad left, back changes nothing.
		TestHost.nav().sceneBack();
		Host.frame(12);
		Assert.Equal("LGSAppLoad", TestHost.stack());
	}

	[Fact]
	public void PopToRemovesTheScenesAboveTheTarget()
	{
		TestHost.start();
		foreach (string s in new[] { "LGSLobby", "LGSQuick", "LGSGame" })
			TestHost.nav().sceneLoadWithoutAnim(s);
		// The target name matches regardless of case, and the call returns the target scene.
		Assert.Equal("LGSLobby", TestHost.nav().scenePopTo("lgslobby").name);
		Host.frame(12);
		Assert.Equal("LGSAppLoad,LGSLobby", TestHost.stack());

		foreach (string s in new[] { "LGSQuick", "LGSGame" })
			TestHost.nav().sceneLoadWithoutAnim(s);
		// With a list of names, the missing "nothing" is passed over and the stack pops to
		// LGSAppLoad.
		TestHost.nav().scenePopTo(new[] { "nothing", "LGSAppLoad" });
		Host.frame(12);
		Assert.Equal("LGSAppLoad", TestHost.stack());

		TestHost.nav().sceneLoadWithoutAnim("LGSQuick");
		// An unknown name returns null, and the stack expected afterwards is LGSAppLoad alone.
		Assert.Null(TestHost.nav().scenePopTo("Missing"));
		Host.frame(12);
		Assert.Equal("LGSAppLoad", TestHost.stack());

		foreach (string s in new[] { "LGSLobby", "LGSQuick" })
			TestHost.nav().sceneLoadWithoutAnim(s);
		// Pops down to LGSLobby, then pushes LGSUserInfo with context 7. The new scene is entered
		// and active, while LGSLobby beneath it is hidden.
		LGNavigatorScene pushed = TestHost.nav().scenePopToAndPush("LGSLobby", "LGSUserInfo", 7);
		Host.frame(12);
		Assert.Equal("LGSAppLoad,LGSLobby,LGSUserInfo", TestHost.stack());
		Assert.Same(pushed, TestHost.nav().sceneTail());
		Assert.Equal(7, pushed.m_context);
		Assert.True(pushed.m_wasEnter && pushed.gameObject.activeSelf);
		Assert.False(TestHost.nav().sceneAt(1).gameObject.activeSelf);
	}

	[Fact]
	public void LocationBuildsTheStackFromThePath()
	{
		TestHost.start();
		TestHost.nav().location("LGSUserFind");
		Assert.Equal("LGSAppLoad,LGSUserFind", TestHost.stack());
		// Each path segment beyond the first adds a scene: the second LGSLobby, the third
		// LGSQuick, the fourth LGSGame.
		TestHost.nav().location("x/b");
		Assert.Equal("LGSAppLoad,LGSUserFind,LGSLobby", TestHost.stack());
		TestHost.nav().location("x/b/c/d");
		Assert.Equal("LGSAppLoad,LGSUserFind,LGSLobby,LGSQuick,LGSGame", TestHost.stack());
		// For "x/b/c/d" the LGSQuick scene gets a room whose id is "b.c", from the second and
		// third segments, and LGSGame gets the whole path as its context.
		Assert.Equal("b.c", ((LGMRoom)TestHost.nav().sceneAt(3).m_context).m_id);
		Assert.Equal("x/b/c/d", TestHost.nav().sceneAt(4).m_context);
		// A shorter path pops the stack back to match its length.
		TestHost.nav().location("x/b/c");
		Assert.Equal("LGSAppLoad,LGSUserFind,LGSLobby,LGSQuick", TestHost.stack());
		TestHost.nav().location("x/b");
		Assert.Equal("LGSAppLoad,LGSUserFind,LGSLobby", TestHost.stack());
	}

	[Fact]
	public void EscapeQuitsWithTwoScenesOrFewer()
	{
		TestHost.start();
		// With only LGSAppLoad on the stack, escape requests quit, and the same holds with two
		// scenes.
		TestHost.escape();
		Assert.True(Application.quitRequested);

		TestHost.start();
		TestHost.nav().sceneLoadWithoutAnim("LGSLobby");
		TestHost.escape();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void EscapeGoesToTheSceneAndADoubleTapToItsDoubleHandler()
	{
		TestHost.start();
		TestHost.nav().sceneLoadWithoutAnim("LGSLobby");
		RecordingScene sc = pushRecording();
		// With three scenes, escape reaches the top scene's handler, and a second press straight
		// after goes to its double handler. Quit is never requested.
		TestHost.escape();
		TestHost.escape();
		Assert.Equal(new[] { "back", "double" }, sc.calls.FindAll(c => c == "back" || c == "double"));
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void EscapeWithMoreThanTwoScenesGoesBack()
	{
		TestHost.start();
		TestHost.nav().sceneLoadWithoutAnim("LGSLobby");
		TestHost.nav().sceneLoadWithoutAnim("LGSQuick");
		// Escape on a stack of three pops the top, and the twelve frames let the removal finish.
		TestHost.escape(12);
		Assert.Equal("LGSAppLoad,LGSLobby", TestHost.stack());
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void EscapeIsKeptByTextInputAndIgnoredDuringASlide()
	{
		TestHost.start();
		UIInput.selection = new GameObject("Input").AddComponent<UIInput>();
		// A selected UIInput takes the escape, so no quit is requested.
		TestHost.escape();
		Assert.False(Application.quitRequested);

		// Waits 600 ms of real time before the next press.
		Thread.Sleep(600);
		UIInput.selection = null;
		TestHost.nav().sceneLoadWithAnimForw("LGSLobby");
		Host.frame();
		// One frame into a slide, escape is ignored, though with two scenes it would otherwise
		// quit.
		TestHost.escape();
		Assert.False(Application.quitRequested);
	}

	[Fact]
	public void EscapeWithAWaitOverlayQuitsOnlyOnADoublePress()
	{
		TestHost.start();
		LGApplication.app().modalmanager().modalWaitShow("Loading");
		// With a wait overlay up, the first escape does not quit, and a second press straight
		// after does.
		TestHost.escape();
		Assert.False(Application.quitRequested);
		TestHost.escape();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void StackCallsPushPopActivateAndHide()
	{
		TestHost.start();
		LGNavigator nav = TestHost.nav();
		LGNavigatorScene lobby = nav.sceneLoad("LGSLobby");
		LGNavigatorScene quick = nav.sceneLoad("LGSQuick");
		LGNavigatorScene game = nav.sceneLoad("LGSGame");
		// Each push returns the index the scene lands at. Pushing at 1 puts quick between lobby
		// and LGSAppLoad, and a null scene gives -1.
		Assert.Equal(0, nav.scenePushHead(lobby));
		Assert.Equal(1, nav.scenePushAt(quick, 1));
		Assert.Equal(3, nav.scenePushTail(game));
		Assert.Equal(-1, nav.scenePushTail(null));
		Assert.Equal("LGSLobby,LGSQuick,LGSAppLoad,LGSGame", TestHost.stack());
		Assert.Same(lobby, nav.sceneHead());
		Assert.Same(game, nav.sceneTail());
		// An index past the last of the four scenes returns null.
		Assert.Null(nav.sceneAt(4));
		Assert.Equal(2, nav.IndexOfScene(nav.sceneAt(2)));
		// sceneActiveAt returns the scene and marks it entered.
		Assert.Same(quick, nav.sceneActiveAt(1));
		Assert.True(quick.m_wasEnter);

		Assert.Same(lobby, nav.sceneActiveHead());
		Assert.True(lobby.m_wasEnter);
		nav.sceneHide(lobby);
		Assert.False(lobby.gameObject.activeSelf);
		// Activating a hidden scene shows it again.
		Assert.Same(lobby, nav.sceneActiveAt(0));
		Assert.True(lobby.gameObject.activeSelf);
		// Hides index 2, LGSAppLoad, the scene just below the tail.
		nav.sceneHidePrevious();
		Assert.False(nav.sceneAt(2).gameObject.activeSelf);

		Assert.Same(lobby, nav.scenePopHead());
		Assert.Same(game, nav.scenePopTail());
		// After the head and tail pops, index 1 holds LGSAppLoad, and popping it leaves only
		// LGSQuick. An index past the end returns null.
		Assert.Same(nav.sceneAt(1), nav.scenePopAt(1));
		Assert.Equal("LGSQuick", TestHost.stack());
		Assert.Null(nav.scenePopAt(5));

		LGApplication.app().lockBackButton();
		// While the application holds the back-button lock, canDoBack is false.
		Assert.False(nav.canDoBack());
		LGApplication.app().unlockBackButton();
		Assert.True(nav.canDoBack());
	}
}
