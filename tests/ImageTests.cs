/*
 * Tests the image views: award, present and plain images downloaded over HTTP, masked avatars,
 * flags, project logos and backgrounds. ImageServer serves one solid red 16x16 PNG on a free
 * loopback port and counts the requests it handles. That count lets a test tell a real download
 * from a read of the file cache under Application.persistentDataPath. Downloads finish on later
 * frames, so those tests run frames through TestHost.until or poll before asserting. Setters such
 * as setImage, setFlag and color are asserted at once or after a single frame.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using LG.Models;
using SELSALIO.Apis.V1;
using SELSALIO.Common;
using Xunit;

/// <summary>Serves a 16x16 PNG at /icon.png on this machine and counts the requests.</summary>
public class ImageServer : IDisposable
{
	HttpListener m_listener = new HttpListener();
	public int requests;
	public string url;

	public ImageServer()
	{
		// Binding port 0 makes the system pick a free port. The probe then stops so that
		// HttpListener can claim the same port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://localhost:" + port + "/";
		m_listener.Prefixes.Add(url);
		m_listener.Start();
		// The PNG is encoded once and sent unchanged for every request.
		byte[] png = texture(16, 16, new Color(1, 0, 0)).EncodeToPNG();
		new Thread(() =>
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext c;
				// GetContext throws once Dispose closes the listener, which ends the thread.
				try { c = m_listener.GetContext(); } catch (Exception) { return; }
				// The count is raised before the path check, so requests that get a 404 count too.
				Interlocked.Increment(ref requests);
				if (c.Request.Url.AbsolutePath == "/icon.png")
					c.Response.OutputStream.Write(png, 0, png.Length);
				else
					c.Response.StatusCode = 404;
				c.Response.Close();
			}
		}) { IsBackground = true }.Start();
	}
	public void Dispose() { m_listener.Close(); }

	/// <summary>
	/// Every pixel is set, so the whole texture is one colour.
	/// </summary>
	public static Texture2D texture(int w, int h, Color c)
	{
		Texture2D t = new Texture2D(w, h);
		for (int x = 0; x < w; x++)
			for (int y = 0; y < h; y++)
				t.SetPixel(x, y, c);
		return t;
	}
}

public class ImageTests
{
	static bool shown(LGVObject v) { return v.find<UITexture>("AvatarTexture").gameObject.activeSelf; }
	static bool loading(LGVObject v) { return v.find<LGVSpriteAnim>("LoadIcon").gameObject.activeSelf; }

	/// <summary>Runs frames until the file is saved or about a second has passed.</summary>
	static bool savedSoon(string file)
	{
		string path = Path.Combine(Application.persistentDataPath, file);
		return TestHost.poll(() => File.Exists(path), 200);
	}

	static LGVAwardCell awardCell()
	{
		GameObject go = NGUITools.AddChild(TestHost.widget().gameObject, Resources.Load<GameObject>(LGApplication.getPathToPrefab("LGVAwardCell")));
		// One frame lets the cell's scripts run Start before the test calls into them.
		Host.frame();
		return go.GetComponent<LGVAwardCell>();
	}

	[Fact]
	public void AwardCardFillsFromTheServer()
	{
		using (ImageServer server = new ImageServer())
		{
			TestHost.start();
			LGServer.addAward(5, "Gold", "", server.url + "icon.png");
			LGVAwardCell card = awardCell();
			card.setAward(new LGMUserAward(5, "2027-01-01"));
			Assert.Equal("Gold", card.find<UILabel>("AwardName").text);
			Assert.Equal("Gold", card.find<UILabel>("AwardText").text);
			Assert.Equal("valid till:", card.find<UILabel>("DateTitle").text);
			Assert.Equal("2027-01-01", card.find<UILabel>("Date").text);
			Assert.False(card.find<LGVSpriteAnim>("Load").gameObject.activeSelf);
			LGVImageAward icon = card.find<LGVImageAward>("LGVImageAward(Clone)");
			Assert.Equal("ui_award_unknown", icon.find<UISprite>("Default").spriteName);
			TestHost.until(() => shown(icon));

			// Setting the same award again with another date leaves the first date shown.
			card.setAward(new LGMUserAward(5, "2028-01-01"));
			Assert.Equal("2027-01-01", card.find<UILabel>("Date").text);
			card.clear();
			Assert.Equal(string.Empty, card.find<UILabel>("AwardName").text);
			Assert.False(shown(icon));
		}
	}

	[Fact]
	public void AwardCardUnknownToTheServerKeepsLoading()
	{
		TestHost.start();
		LGVAwardCell card = awardCell();
		// Award 9 was never added to the server, so the card keeps its Load spinner and hides the
		// name.
		card.setAward(new LGMUserAward(9, "2027-01-01"));
		Assert.True(card.find<LGVSpriteAnim>("Load").gameObject.activeSelf);
		Assert.False(card.find<UILabel>("AwardName").gameObject.activeSelf);
	}

	[Fact]
	public void AwardIconIsDownloadedOnceThenReadFromTheCache()
	{
		using (ImageServer server = new ImageServer())
		{
			TestHost.start();
			LGMAward award = new LGMAward { m_id = 3, m_icon = server.url + "icon.png" };
			LGVImageAward first = LGVImageAward.imageAward(TestHost.widget());
			first.awardDownloadfromHttp(award);
			Assert.True(loading(first));
			TestHost.until(() => File.Exists(Path.Combine(Application.persistentDataPath, "awards/award_3.png")));
			Assert.True(shown(first));
			Assert.False(loading(first));

			LGVImageAward second = LGVImageAward.imageAward(TestHost.widget(), "none");
			Host.frame();
			second.awardDownloadfromHttp(award);
			// The second view shows the icon at once, with no frame run, and the server still
			// counts one request. So the image came from awards/award_3.png rather than from the
			// network.
			Assert.True(shown(second));
			Assert.Equal(1, server.requests);
			// Width 16 matches the PNG the server sends.
			Assert.Equal(16, second.find<UITexture>("AvatarTexture").material.GetTexture("_MainTex").width);

			second.awardDownloadfromHttp(new LGMAward { m_id = 7, m_icon = server.url + "icon.png" });
			// Award 8 has no icon URL. It replaces the request for 7, and the test expects nothing
			// saved and nothing shown.
			second.awardDownloadfromHttp(new LGMAward { m_id = 8 });
			Assert.False(savedSoon("awards/award_8.png"));
			Assert.False(shown(second));
		}
	}

	[Fact]
	public void PresentIconIsCachedUnderPresents()
	{
		using (ImageServer server = new ImageServer())
		{
			TestHost.start();
			LGMGift gift = new LGMGift { m_id = 4, m_icon = server.url + "icon.png" };
			LGVImagePresent.imagePresent(TestHost.widget(), "gift").presentDownloadfromHttp(gift);
			TestHost.until(() => File.Exists(Path.Combine(Application.persistentDataPath, "presents/gift_4.png")));
			LGVImagePresent cached = LGVImagePresent.imagePresent(TestHost.widget());
			cached.presentDownloadfromHttp(gift);
			Assert.True(shown(cached));
			// As with awards, the second view reads presents/gift_4.png instead of downloading
			// again.
			Assert.Equal(1, server.requests);

			cached.presentDownloadfromHttp(new LGMGift { m_id = 7, m_icon = server.url + "icon.png" });
			cached.presentDownloadfromHttp(new LGMGift { m_id = 8 });
			Assert.False(savedSoon("presents/gift_8.png"));
			Assert.False(shown(cached));
		}
	}

	[Fact]
	public void SimpleImageShowsTheSpinnerWhileDownloading()
	{
		using (ImageServer server = new ImageServer())
		{
			TestHost.start();
			LGVSimpleImage image = LGVSimpleImage.simpleImage(TestHost.widget());
			Host.frame();
			image.avatarDownloadfromHttp(server.url + "icon.png");
			Assert.True(loading(image));
			TestHost.until(() => !loading(image));
			Assert.True(shown(image));
			Assert.Equal(16, image.find<UITexture>("AvatarTexture").mainTexture.width);

			// Any path other than /icon.png gets a 404, so this download fails. The spinner still
			// has to stop, and no image is shown.
			image.avatarDownloadfromHttp(server.url + "missing.png");
			TestHost.until(() => !loading(image));
			Assert.False(shown(image));
			image.setImage(ImageServer.texture(20, 20, new Color(0, 1, 0)));
			Assert.True(shown(image));
		}
	}

	[Fact]
	public void MaskedImageUsesTheMaskOrThePlaceholder()
	{
		TestHost.start();
		LGVImage image = LGVImage.image(TestHost.widget(), "avatar");
		image.setBGAlpha(0.3f);
		Host.frame();
		Assert.Equal(0.3f, image.find<UISprite>("BG").alpha);
		Assert.Equal(0.3f, image.find<UISprite>("Ramka").alpha);
		Assert.False(loading(image));
		image.showIndicator();
		Assert.True(loading(image));
		Assert.False(image.find<UISprite>("Default").gameObject.activeSelf);

		Texture2D tex = ImageServer.texture(16, 16, new Color(1, 1, 1));
		image.setImage(tex);
		Material m = image.find<UITexture>("AvatarTexture").material;
		Assert.Same(tex, m.GetTexture("_MainTex"));
		// The mask is the same cached asset that Resources.Load returns, which is why Assert.Same
		// works on it.
		Assert.Same(Resources.Load<Texture2D>("Shaders/avatar_background111"), m.GetTexture("_Mask"));
		Assert.False(loading(image));
		// The 16x16 texture is accepted and the 8x8 one is not. A rejected texture hides
		// AvatarTexture and shows the Default sprite, named by the second argument to
		// LGVImage.image.
		image.setImage(ImageServer.texture(8, 8, new Color(1, 1, 1)));
		Assert.False(shown(image));
		Assert.True(image.find<UISprite>("Default").gameObject.activeSelf);
		Assert.Equal("avatar", image.find<UISprite>("Default").spriteName);
	}

	[Fact]
	public void MaskedImageResizesOverFramesAndRestartsWhenEnabled()
	{
		TestHost.start();
		LGVImage image = LGVImage.image(TestHost.widget());
		Host.frame();
		Texture2D tex = ImageServer.texture(300, 200, new Color(0, 0, 1));
		// A blue 300x200 texture with one red pixel at its centre gives the resized result a known
		// colour at its corner.
		tex.SetPixel(150, 100, new Color(1, 0, 0));
		image.setImage(tex, 64);
		Host.frame(3);
		// After 3 frames the resize is still running.
		Assert.True(loading(image));
		image.gameObject.SetActive(false);
		// Turning the object off clears its coroutines, so the resize can finish within the next
		// 30 frames only if it starts again on enable.
		image.gameObject.SetActive(true);
		Host.frame(30);
		Texture2D result = (Texture2D)image.find<UITexture>("AvatarTexture").mainTexture;
		Assert.Equal(64, result.width);
		Assert.Equal(64, result.height);
		Assert.Equal(1, result.GetPixel(0, 0).b, 3);
		Assert.False(loading(image));
		Assert.False(image.find<UISprite>("Default").gameObject.activeSelf);

		image.setImage(tex, 32);
		Host.frame(30);
		Assert.Equal(32, image.find<UITexture>("AvatarTexture").mainTexture.width);
		// Resizing again destroys the previous 64x64 result, and a destroyed Object converts to
		// false.
		Assert.False((bool)result);
	}

	[Fact]
	public void FlagIsMultipliedByItsMask()
	{
		TestHost.start();
		Texture2D flag = (Texture2D)LGCommon.flagById(1);
		flag.SetPixel(0, 0, new Color(1, 0.5f, 0));
		Texture2D mask = Resources.Load<Texture2D>(LGApplication.getPathToImg("flagmask/toolbar_flag_mask"));
		for (int x = 0; x < mask.width; x++)
			mask.SetPixel(x, 0, new Color(0.5f, 0.5f, 0.5f, 0.5f));
		LGVFlag f = LGVFlag.flag(TestHost.widget(40, 30));
		f.maska = LGVFlag.eMaskType.toolbar_flag_mask;
		f.setFlag(1);
		f.showRamka = false;
		Host.frame();
		Texture2D shown = (Texture2D)f.find<UITexture>("Flag").mainTexture;
		Assert.Equal(flag.width, shown.width);
		Color c = shown.GetPixel(0, 0);
		// The colours multiply per channel: (1, 0.5, 0, 1) times (0.5, 0.5, 0.5, 0.5) gives (0.5,
		// 0.25, 0, 0.5).
		Assert.Equal(new[] { 0.5f, 0.25f, 0, 0.5f }, new[] { c.r, c.g, c.b, c.a });
		Assert.Equal(1, shown.GetPixel(5, 5).a);
		Assert.Equal(0, f.find<UISprite>("Ramka").alpha);
		f.maska = LGVFlag.eMaskType.game_flag_mask;
		// Changing maska rebuilds the texture without a frame, and the other mask leaves the pixel
		// at alpha 1.
		Assert.Equal(1, ((Texture2D)f.find<UITexture>("Flag").mainTexture).GetPixel(0, 0).a);

		UIWidget own = TestHost.widget();
		// attachToObject is expected to use this existing "Flag" child; the texture is filled once
		// a frame has run.
		new GameObject("Flag").AddComponent<UITexture>().transform.parent = own.transform;
		LGVFlag attached = LGVFlag.attachToObject(own);
		Host.frame();
		Assert.NotNull(attached.find<UITexture>("Flag").mainTexture);
	}

	[Fact]
	public void ProjectShowsItsLogo()
	{
		TestHost.start();
		LGVProject p = LGVProject.project(TestHost.widget());
		p.setProject(1);
		Host.frame();
		Assert.Same(LGCommon.projectById(1), p.find<UITexture>("ProjectImg").mainTexture);
		p.setProject(99);
		// An id with no project leaves the previous logo in place.
		Assert.Same(LGCommon.projectById(1), p.find<UITexture>("ProjectImg").mainTexture);

		UIWidget own = TestHost.widget();
		new GameObject("ProjectImg").AddComponent<UITexture>().transform.parent = own.transform;
		LGVProject attached = LGVProject.attachToObject(own);
		Host.frame();
		// An attached view that was never given a project shows project 0.
		Assert.Same(LGCommon.projectById(0), attached.find<UITexture>("ProjectImg").mainTexture);
	}

	[Fact]
	public void BackgroundLoadsTheMainImageAndTakesColourAndSize()
	{
		TestHost.start();
		UIWidget parent = TestHost.widget();
		LGVBackground bg = parent.gameObject.AddComponent<LGVBackground>();
		bg.width = 640;
		Host.frame();
		UITexture t = parent.GetComponent<UITexture>();
		Assert.Same(Resources.Load<Texture>("Images/Background/ui_background_main"), t.mainTexture);
		Assert.Equal(640, t.width);
		bg.height = 360;
		// The height setter reaches the UITexture at once, while the width is checked only after a
		// frame.
		Assert.Equal(360, t.height);
		bg.color(new Color(0, 1, 0));
		Texture2D c = (Texture2D)t.mainTexture;
		// color replaces the main image with a 10x10 texture of that colour.
		Assert.Equal(10, c.width);
		Assert.Equal(1, c.GetPixel(9, 9).g);
		Texture2D own = ImageServer.texture(4, 4, new Color(1, 1, 1));
		bg.setTexture(own);
		Assert.Same(own, t.mainTexture);
		bg.load("Shaders/avatar_background111");
		// The name comes from the file name of the path, as Resources sets it.
		Assert.Equal("avatar_background111", t.mainTexture.name);
	}
}
