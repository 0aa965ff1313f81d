/*
 * Exercises the modal manager of an application freshly started by TestHost.start, so each test
 * begins with no modals and account 1 signed in. Modals are shown by type name, and Host.frame
 * lets their views lay out. The checks cover lookup by name, type and index, panel depth, hiding,
 * and wait overlays. They also cover the back-button lock held while any modal or overlay is up,
 * and the exit-game and chat modals' buttons and escape handling.
 */
using UnityEngine;
using SELSALIO.Apis.V1;
using SELSALIO.Common.Modal;
using Xunit;

public class ModalTests
{
	[Fact]
	public void ModalsShowFindAndHideByTypeNameAndAll()
	{
		LGApplication app = TestHost.start();
		LGModalManager mm = app.modalmanager();
		LGVModal exit1 = mm.modalShow("LGVExitGame", false);
		LGVModal chat = mm.modalShow("LGVGameChat", false);
		LGVModal exit2 = mm.modalShow("LGVExitGame", false);
		// Showing with true hands back exit1, the first instance of that name, and adds nothing,
		// so the count stays 3.
		Assert.Same(exit1, mm.modalShow("LGVExitGame", true));
		Assert.Equal(3, mm.modalCount());
		Assert.True(app.isBackButtonLock());
		Assert.Same(exit1, mm.getModal("LGVExitGame"));
		Assert.Null(mm.getModal("LGVWait"));
		Assert.True(mm.isModal("LGVGameChat") && mm.isModal(typeof(LGVGameChat)));
		// Lookup by type also matches through the base type LGVModal.
		Assert.True(mm.isModalShow("LGVExitGame") && mm.isModalShow(typeof(LGVModal)));
		// Chat is not the last shown modal, so isModalShow is expected false even though isModal
		// found it.
		Assert.False(mm.isModalShow("LGVGameChat"));
		Assert.Same(chat, mm.modal(1));
		// modal(i) counts in show order, so index 3 is one past the three modals and yields null.
		Assert.Null(mm.modal(3));
		int d1 = exit1.transform.parent.GetComponent<UIPanel>().depth, d3 = exit2.transform.parent.GetComponent<UIPanel>().depth;
		// Each modal's parent panel gets a depth above 100, and a later modal sits above an
		// earlier one.
		Assert.True(d1 > 100 && d3 > d1);
		Host.frame();
		Assert.Equal(1280, exit1.GetComponent<UIWidget>().width);

		// With false only the newest exit modal goes, and the return value is the number of modals
		// left: 2 here, then 1 once exit1 is hidden by name. A destroyed Unity object compares
		// equal to null, which the next assert relies on.
		Assert.Equal(2, mm.modalHide(typeof(LGVExitGame), false));
		Assert.True(exit2 == null && exit1 != null);
		Assert.Equal(1, mm.modalHide("LGVExitGame"));
		// Chat is still up, so the lock holds.
		Assert.True(app.isBackButtonLock());
		mm.modalShow("LGVExitGame", false);
		Assert.Equal(0, mm.modalHideAll());
		Assert.True(chat == null);
		Assert.False(app.isBackButtonLock());
		mm.modalShow("LGVExitGame", false);
		// With nothing left after hiding, the count returned is 0 and the lock is released.
		Assert.Equal(0, mm.modalHide(typeof(LGVExitGame), false));
		Assert.False(app.isBackButtonLock());
	}

	[Fact]
	public void WaitOverlaysShowTheCaptionOneAtATime()
	{
		LGApplication app = TestHost.start();
		LGModalManager mm = app.modalmanager();
		Assert.False(mm.isModalWaitShow());
		// Each wait show returns the number of wait overlays now up.
		Assert.Equal(1, mm.modalWaitShow("Loading"));
		Assert.Equal(2, mm.modalWaitShow("Saving"));
		Host.frame();
		UILabel[] labels = TestHost.root.transform.FindChild("Modal").gameObject.GetComponentsInChildren<UILabel>(true);
		Assert.Equal(new[] { "Loading", "Saving" }, System.Array.ConvertAll(labels, l => l.text));
		// Only the newest overlay is active, and the older "Loading" label stays hidden.
		Assert.False(labels[0].gameObject.activeInHierarchy);
		Assert.True(mm.isModalWaitShow() && app.isBackButtonLock());

		mm.modalShow("LGVGameChat", false);
		// Hiding with false leaves one overlay, and the "Saving" label is still active.
		Assert.Equal(1, mm.modalWaitHide(false));
		Assert.True(labels[1].gameObject.activeInHierarchy);
		mm.modalWaitShow("Again");
		// Passing true clears every overlay at once.
		Assert.Equal(0, mm.modalWaitHide(true));
		Assert.Equal(0, mm.modalWaitCount());
		// The chat modal shown earlier keeps the lock after the overlays are gone.
		Assert.True(app.isBackButtonLock());
		mm.modalHideAll();
		Assert.False(app.isBackButtonLock());
	}

	[Fact]
	public void ExitGameShowsCaptionsAndYesLogsOut()
	{
		LGApplication app = TestHost.start();
		LGVExitGame exit = (LGVExitGame)app.modalmanager().modalShow("LGVExitGame", false);
		exit.setTitleCaption("Leave?");
		exit.setButtonYesCaption("Yes!");
		// The title and yes captions are set before the first frame and the no caption after it,
		// and all three are expected to show.
		Host.frame();
		exit.setButtonNoCaption("Stay");
		Assert.Equal("Leave?", exit.find<UILabel>("Title").text);
		Assert.Equal("Yes!", exit.find<UILabel>("Yes").text);
		Assert.Equal("Stay", exit.find<UILabel>("No").text);
		LGVExitGame plain = (LGVExitGame)app.modalmanager().modalShow("LGVExitGame", false);
		Host.frame();
		// A second exit modal given no captions shows "Exit?" and "No".
		Assert.Equal("Exit?", plain.find<UILabel>("Title").text);
		Assert.Equal("No", plain.find<UILabel>("No").text);
		// Yes is expected to close every modal, leave LGServer.me at 0 and close the contact.
		exit.onButtonYesTouch();
		Assert.Equal(0, app.modalmanager().modalCount());
		Assert.Equal(0, LGServer.me);
		Assert.False(app.contact().isOpen());
	}

	[Fact]
	public void ExitGameClosesOnNoCloseAndBackPress()
	{
		LGApplication app = TestHost.start();
		((LGVExitGame)app.modalmanager().modalShow("LGVExitGame", false)).onButtonNoTouch();
		((LGVExitGame)app.modalmanager().modalShow("LGVExitGame", false)).onCloseTouch();
		Assert.Equal(0, app.modalmanager().modalCount());
		app.modalmanager().modalShow("LGVExitGame", false);
		Host.frame();
		// Escape closes the exit modal without requesting quit, and account 1 from TestHost.start
		// stays signed in.
		TestHost.escape();
		Assert.Equal(0, app.modalmanager().modalCount());
		Assert.False(Application.quitRequested);
		Assert.Equal(1, LGServer.me);
	}

	[Fact]
	public void GameChatClosesOnCloseAndBackPress()
	{
		LGApplication app = TestHost.start();
		((LGVGameChat)app.modalmanager().modalShow("LGVGameChat", false)).onCloseTouch();
		Assert.Equal(0, app.modalmanager().modalCount());
		app.modalmanager().modalShow("LGVGameChat", false);
		// No frame runs between show and escape here, and the chat still closes.
		TestHost.escape();
		Assert.Equal(0, app.modalmanager().modalCount());
		Assert.False(Application.quitRequested);
	}
}
