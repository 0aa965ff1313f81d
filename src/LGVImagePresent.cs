/*
 * Shows a gift icon, trying a local file named by gift id before downloading it over HTTP. After a
 * download it writes the image to that file, so the next request for the same gift is served from
 * the cache.
 */
using UnityEngine;
using LG.Models;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Common.File;

public class LGVImagePresent : LGVImage
{
	protected LGMGift m_gift = null;
	public LGVImagePresent() { }
	static public new LGVImagePresent imagePresent(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVImagePresent"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVImagePresent fl = ng.GetComponent<LGVImagePresent>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}
	//--------------------------
	static public new LGVImagePresent imagePresent(UIWidget parent, string defaultImage)
	{
		LGVImagePresent f = imagePresent(parent);
		f.find<UISprite>("Default").spriteName = defaultImage;
		return f;
	}
	//-----------------------
	public void presentDownloadfromHttp(LGMGift gift)
	{
		m_gift = gift;
		string url = gift.m_icon;
		// Without an icon URL the placeholder is shown and no request is made.
		if(url == null || url.Length < 1)
		{
			setImage(null);
			return;
		}
		
		showIndicator();
		LGFileImage fim = new LGFileImage();
		// A cache hit bypasses the network and goes straight to the shader-masked setImage.
		if(fim.load("presents/gift_" + gift.m_id.ToString() + ".png"))
		{
			setImage(fim.contentImage());
		}
		else
		{
			LGImage im = new LGImage();
			im.fromHttp(url, delegate(LGEvent e) { if(m_gift == gift) onAvatarDownload(e); });	
		}
	}
	//-----------------------
	protected override void onAvatarDownloaded(LGImage ima)
	{
		LGFileImage gim = new LGFileImage();
		gim.contentImageSet(ima.image());
		// The file name comes from m_gift; a download that a later request replaced is dropped
		// before this, so it is the gift this image was requested for.
		gim.save("presents/gift_" + m_gift.m_id.ToString() + ".png");
		base.onAvatarDownloaded(ima);
	}
}
