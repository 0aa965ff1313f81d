/*
 * Shows a picture in the AvatarTexture child, with a spinner while a download runs.
 * avatarDownloadfromHttp shows the spinner and starts an HTTP load. onAvatarDownload checks the
 * result and passes it on through the virtual onAvatarDownloaded to the virtual setImage, so
 * subclasses can hook either step. Spinner requests made before onStart are kept in m_showLoader
 * and replayed there.
 */
using UnityEngine;
using LG.Models;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Common.File;

public class LGVSimpleImage : LGVObject {
	
	protected UITexture m_ava = null;
	protected LGVSpriteAnim m_loader = null;
	protected bool m_showLoader = false;
	protected LGVSimpleImage() { } 
	//------------------
	static public LGVSimpleImage simpleImage(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVSimpleImage"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVSimpleImage fl = ng.GetComponent<LGVSimpleImage>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}
	//--------------------
	virtual public void showIndicator()
	{
		m_showLoader = true;
		if(m_loader)
			m_loader.unHide();
	}
	//--------------------
	public void removeIndicator()
	{
		m_showLoader = false;
		if(m_loader)
			m_loader.hide();
	}
	//--------------------
	virtual protected void onAvatarDownloaded(LGImage ima)
	{
		setImage(ima.image());
	}
	//--------------------
	protected void onAvatarDownload(LGEvent e)
	{
		// Missing event data or an image-less result goes to setImage(null), which hides the
		// picture and the spinner.
		if(this != null && e.m_data != null)
		{
			LGImage im = e.m_data as LGImage;
			if(im != null && im.image() != null)
			{
				onAvatarDownloaded(im);
			}
			else
				setImage(null);
		}
		else
			setImage(null);
	}
	//-------------------
	virtual public void avatarDownloadfromHttp(string url)
	{
		if(url == null || url.Length < 1)
		{
			setImage(null);
			return;
		}
		
		showIndicator();
		LGImage im = new LGImage();
		im.fromHttp(url, onAvatarDownload);
	}
	//--------------------
	virtual public void setImage(Texture a)
	{
		if(gameObject != null)
		{
			if(a != null && a.width > 8 && a.height > 8)
			{
				// Before start m_ava may not be found yet, so it is looked up here.
				if(!m_started)
					m_ava = find<UITexture>("AvatarTexture");
				m_ava.gameObject.SetActive(true);
				m_ava.mainTexture = a;
				removeIndicator();
			}
			else
			{
				// A missing or tiny texture hides the picture instead of showing the stale one.
				if(m_ava == null)
				{
					m_ava = find<UITexture>("AvatarTexture");
				}
				m_ava.gameObject.SetActive(false);
				removeIndicator();
			}
		}
	}
	//------------------------
	public override void onStart()
	{
		base.onStart();
		m_loader = find<LGVSpriteAnim>("LoadIcon");
		m_ava = find<UITexture>("AvatarTexture");
		// Applies the spinner state requested before the loader was found.
		if(m_showLoader)
			showIndicator();
		else
			removeIndicator();
	}
}
