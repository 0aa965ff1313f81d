/*
 * Shows an award icon, reading it from a local file cache keyed by award id before falling back to
 * an HTTP download. A downloaded image is saved under the same name, so later calls for that award
 * load it from the file instead.
 */
using UnityEngine;
using LG.Models;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Common.File;

public class LGVImageAward : LGVImage
{
	protected LGMAward m_award = null;
	public LGVImageAward() { }
	static public new LGVImageAward imageAward(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVImageAward"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVImageAward fl = ng.GetComponent<LGVImageAward>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}
	//--------------------------
	static public new LGVImageAward imageAward(UIWidget parent, string defaultImage)
	{
		LGVImageAward f = imageAward(parent);
		f.find<UISprite>("Default").spriteName = defaultImage;
		return f;
	}
	//-----------------------
	public void awardDownloadfromHttp(LGMAward award)
	{
		m_award = award;
		string url = award.m_icon;
		// With no icon URL the placeholder is shown and nothing is cached.
		if(url == null || url.Length < 1)
		{
			setImage(null);
			return;
		}
		
		showIndicator();
		LGFileImage fim = new LGFileImage();
		// A cached file skips the download. The image is shown through the shader-masked setImage.
		if(fim.load("awards/award_" + award.m_id.ToString() + ".png"))
		{
			setImage(fim.contentImage());
		}
		else
		{
			LGImage im = new LGImage();
			im.fromHttp(url, delegate(LGEvent e) { if(m_award == award) onAvatarDownload(e); });	
		}
	}
	//-----------------------
	protected override void onAvatarDownloaded(LGImage ima)
	{
		LGFileImage gim = new LGFileImage();
		gim.contentImageSet(ima.image());
		// Only the download of the most recent request gets here, so m_award is the award it was
		// made for.
		gim.save("awards/award_" + m_award.m_id.ToString() + ".png");

		base.onAvatarDownloaded(ima);
	}
}
