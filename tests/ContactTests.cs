/*
 * Tests the chat contact screen through the stub player loop. Each test starts a fresh host, fills
 * the fake server with accounts and messages, and then drives the screen by sending OnPress
 * messages, submitting the input and running frames. The helpers read the screen back as plain
 * values: the grid's cells in order by nick, the texts in the message table, and whether a cell's
 * highlight or Notify sprite is active. Server calls are asserted right after they are made, with
 * no frames in between, while touches and online changes are checked only after frames have run.
 */
using System.Collections.Generic;
using UnityEngine;
using LG;
using LG.Models;
using SELSALIO.Apis.V1;
using Xunit;

public class ContactTests
{
	/// <summary>Starts with four contacts besides the signed-in player and opens the chat screen.</summary>
	static LGVContact open(LGMUser preselect = null)
	{
		TestHost.start();
		LGServer.addAccount(2, "anna", 3, true);
		LGServer.addAccount(3, "boris", 2, false);
		LGServer.addAccount(4, "vera", 1, true);
		LGServer.addAccount(5, "gleb", 0, true, true);
		LGVContact c = LGVContact.CreateContact(TestHost.widget(900, 500));
		if (preselect != null)
			c.open_contact(preselect);
		else
			c.open_contact();
		c.UpdateContact();
		// Ten frames let the new scripts get Start and a few Update calls before the caller
		// asserts anything.
		Host.frame(10);
		return c;
	}

	static List<string> cells(LGVContact c)
	{
		List<string> nicks = new List<string>();
		Transform grid = c.find<UIGrid>("Grid").transform;
		for (int i = 0; i < grid.childCount; i++)
			nicks.Add(grid.GetChild(i).GetComponent<LGVUser>().find<UILabel>("Nick").text);
		return nicks;
	}
	static LGVUser cell(LGVContact c, int id)
	{
		// Inactive cells are included, so a contact's cell is found even when it is hidden; null
		// means no cell carries that nick.
		foreach (LGVUser u in c.find<UIGrid>("Grid").GetComponentsInChildren<LGVUser>(true))
			if (u.find<UILabel>("Nick").text == LGMUser.user(id).m_nick)
				return u;
		return null;
	}
	/// <summary>
	/// This imitates a touch as press, hold and release. At the host's default step of 1/60 s, the
	/// default of one frame is a tap, while 40 frames hold for about 0.67 s.
	/// </summary>
	static void press(LGVUser u, int frames = 1)
	{
		u.gameObject.SendMessage("OnPress", true);
		Host.frame(frames);
		u.gameObject.SendMessage("OnPress", false);
	}
	static List<string> history(LGVContact c)
	{
		List<string> texts = new List<string>();
		foreach (LGVContactMessage m in c.find<UITable>("Table").GetComponentsInChildren<LGVContactMessage>())
			texts.Add(m.find<UILabel>("Text").text);
		return texts;
	}
	static bool lit(LGVUser u, string child) { return u.find<UISprite>(child).gameObject.activeSelf; }

	[Fact]
	public void ContactScreenShowsOneCellPerContactGroupedByRelation()
	{
		LGVContact c = open();
		// The expected order is the reverse of the order in which the accounts were added, with
		// the signed-in player last.
		Assert.Equal(new[] { "gleb", "vera", "boris", "anna", "me" }, cells(c));
		// Boris was added with false as the fourth argument, and his cell is the only one at half
		// alpha. Later, setOnline(3, true) brings it back to 1.
		Assert.Equal(0.5f, cell(c, 3).GetComponent<UIWidget>().alpha);
		Assert.Equal(1f, cell(c, 2).GetComponent<UIWidget>().alpha);
		Assert.False(lit(cell(c, 2), "highlight"));
		Assert.True(cell(c, 4).transform.localPosition.y < cell(c, 5).transform.localPosition.y);

		c = open(LGMUser.user(4));
		Assert.True(lit(cell(c, 4), "highlight"));
		Assert.False(lit(cell(c, 2), "highlight"));
	}

	[Fact]
	public void PressingAContactShowsItsLastUserMessages()
	{
		LGVContact c = open();
		List<LGContactMessage> h = LGApplication.app().contact().m_historyUser[2];
		// The loop gives 120 user messages, m0 to m119. An online entry is then put at index 100.
		for (int i = 0; i < 120; i++)
			h.Add(LGContactMessage.message(LGContactMessage.typeUserMessage(), LGMUser.user(2), LGMUser.lgMe(), "m" + i));
		h.Insert(100, LGContactMessage.message(LGContactMessage.typeUserOnline(), LGMUser.user(2), null, "online"));
		press(cell(c, 2));
		Assert.True(lit(cell(c, 2), "highlight"));
		List<string> shown = history(c);
		// Fifty entries running from m70 to m119 means the screen shows the last 50 user messages
		// and leaves out the online entry. Counting it would push m70 off the list.
		Assert.Equal(50, shown.Count);
		Assert.Equal("m70", shown[0]);
		Assert.Equal("m119", shown[49]);
	}

	[Fact]
	public void EndingTheEditSendsTheTextAsAnOwnMessage()
	{
		LGVContact c = open();
		press(cell(c, 2));
		UIInput input = c.find<UIInput>("Input");
		// Submitting empty text must add nothing to the history.
		input.value = string.Empty;
		input.Submit();
		Assert.Empty(history(c));
		input.value = "hello";
		input.Submit();
		Assert.Equal(new[] { "hello" }, history(c));
		Assert.Equal(string.Empty, input.value);
		Assert.NotNull(c.find<UITable>("Table").transform.FindChild("LGVContactMyMessageCell(Clone)"));
		// The sent message is at index 0 because this contact had no history before it.
		LGContactMessage sent = LGApplication.app().contact().m_historyUser[2][0];
		Assert.Same(LGMUser.lgMe(), sent.m_sender);
		Assert.Same(LGMUser.user(2), sent.m_receiver);
	}

	[Fact]
	public void ServerEventsUpdateTheScreen()
	{
		LGVContact c = open();
		press(cell(c, 2));
		LGServer.send(2, 1, "hi there");
		Assert.Equal(new[] { "hi there" }, history(c));
		Assert.False(LGMUser.user(2).m_notify);
		// A message from a contact that is not open lights that cell's Notify sprite and leaves
		// the open history unchanged.
		LGServer.send(4, 1, "psst");
		Assert.True(lit(cell(c, 4), "Notify"));
		Assert.Equal(new[] { "hi there" }, history(c));

		LGServer.setOnline(3, true);
		LGServer.setOnline(2, false);
		// The alpha change is asserted only after 40 frames, so it is not expected on the same
		// call.
		Host.frame(40);
		Assert.Equal(1f, cell(c, 3).GetComponent<UIWidget>().alpha);
		Assert.Equal(0.5f, cell(c, 2).GetComponent<UIWidget>().alpha);

		LGServer.removeContact(2);
		// The removed contact's cell is gone and its history is cleared before UpdateContact runs.
		// The grid order is checked after UpdateContact.
		Assert.Null(cell(c, 2));
		Assert.Empty(history(c));
		c.UpdateContact();
		Assert.Equal(new[] { "gleb", "vera", "boris", "me" }, cells(c));
		UIInput input = c.find<UIInput>("Input");
		// With the open contact removed, submitted text goes nowhere.
		input.value = "lost";
		input.Submit();
		Assert.Empty(history(c));
		LGServer.signOut();
		Assert.Empty(cells(c));
	}

	[Fact]
	public void LongPressOpensUserInfoAndAddOpensUserFind()
	{
		LGVContact c = open();
		// Holding for 40 frames counts as a long press and pushes the user info scene with the
		// pressed user as its context.
		press(cell(c, 4), 40);
		Assert.Equal("LGSAppLoad,LGSUserInfo", TestHost.stack());
		Assert.Same(LGMUser.user(4), TestHost.nav().sceneTail().m_context);
		c.onUserAddTouch();
		Assert.Equal("LGSAppLoad,LGSUserInfo,LGSUserFind", TestHost.stack());
	}

	[Fact]
	public void MessageCellsFollowTheirTextAndReportTheSender()
	{
		TestHost.start();
		UIWidget parent = TestHost.widget(300, 100);
		parent.depth = 5;
		LGVContactMessage mine = LGVContactMessage.contactMessage(parent, LGVContactMessage.MessageType.ContactMe);
		LGVContactMessage theirs = LGVContactMessage.contactMessage(parent, LGVContactMessage.MessageType.ContactUser);
		// The "(Clone)" suffix comes from Object.Instantiate, so both kinds of cell were built
		// from a prefab.
		Assert.Equal("LGVContactMyMessageCell(Clone)", mine.name);
		Assert.Equal("LGVContactUserMessageCell(Clone)", theirs.name);
		// The cell takes its width and its depth from the parent widget: 300 and 5.
		Assert.Equal(300, mine.GetComponent<UIWidget>().width);
		Assert.Equal(5, mine.GetComponent<UIWidget>().depth);

		LGContactMessage m = LGContactMessage.message(LGContactMessage.typeUserMessage(), LGMUser.user(1), null, "a\nb\nc");
		LGMUser.user(1).m_nick = "me";
		theirs.setMessage(m);
		Assert.Equal("me", theirs.find<UILabel>("Nick").text);
		Assert.Equal(SELSALIO.Common.LGCommon.timeFromMilliseconds(m.m_time), theirs.find<UILabel>("Time").text);
		theirs.ResetAnchors();
		Assert.Equal(140, theirs.GetComponent<UIWidget>().height);
		LGMUser shortUser = null, longUser = null;
		theirs.setUserButtonShortPressDelegate(u => shortUser = u);
		theirs.setUserButtonLongPressDelegate(u => longUser = u);
		theirs.shortPress();
		theirs.longPress();
		Assert.Same(LGMUser.user(1), shortUser);
		Assert.Same(LGMUser.user(1), longUser);
	}
}
