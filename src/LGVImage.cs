/*
 * Shows a picture with a background, a frame, a default placeholder sprite and a loading spinner.
 * A square mask is applied to it in one of two ways. The one-argument setImage hands the mask to a
 * masked transparent shader. The sized overload starts a coroutine that crops the texture to a
 * centered square and resamples it through the same mask on the CPU, spreading the work over
 * frames. Its input and size are kept in fields so OnEnable can restart the work after the object
 * was disabled mid-run.
 */
using UnityEngine;
using SELSALIO.Common;

public class LGVImage : LGVSimpleImage
{
	protected UISprite m_BG = null;
	protected UISprite m_Ramka = null;
	protected UISprite m_defava = null;

	protected Texture2D m_rImg = null;
	protected int m_rSize = 0;
	protected bool setImageStarted = false;

	/// <summary>
	/// Background and frame alpha requested before onStart found those sprites; onStart applies it
	/// to both.
	/// </summary>
	float m_initalpha = 1.0f;

	protected LGVImage() { }
	//-------------------
	static public new LGVImage attachToObject(UIWidget widg)
	{
		return widg.gameObject.AddComponent<LGVImage> ();
	}
	//-------------------
	static public LGVImage image(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("LGVImage"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVImage fl = ng.GetComponent<LGVImage>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}
	//--------------------
	static public LGVImage image(UIWidget parent, string defaultImage)
	{
		LGVImage f = image(parent);
		// Replaces the placeholder sprite shown when no usable image is set.
		f.find<UISprite>("Default").spriteName = defaultImage;
		return f;
	}
	//--------------------
	public override void showIndicator()
	{
		// The placeholder is hidden while loading so it does not show under the spinner.
		m_showLoader = true;
		if(m_loader)
			m_loader.unHide();
		if(m_defava)
			m_defava.gameObject.SetActive(false);
	}
	public void setBGAlpha(float a)
	{
		if(m_BG)
		{
			m_BG.alpha = a;
		}
		else
			m_initalpha = a;
		if(m_Ramka)
		{
			m_Ramka.alpha = a;
		}
		else
			m_initalpha = a;
	}
	/// <summary>
	/// Crops the largest even-sided centered square, then resamples it to outImgSize with the mask
	/// multiplied in. A 300x200 input gives newsize 200, xstart 150 - 100 = 50 and ystart 0.
	/// </summary>
	protected System.Collections.IEnumerator changeImageSize(object outImgSize1)
	{
		showIndicator();
		
		Texture2D inImg = m_rImg;
		int outImgSize = (int)outImgSize1;
		int xstart = 0, ystart = 0;
		int newsize;
		
		if(inImg.width > inImg.height)
		{
			newsize = inImg.height;
			// Forces an even side length, for example 201 becomes 200.
			newsize -= newsize%2;
			xstart = inImg.width/2 - newsize/2;
		}
		else
		{
			newsize = inImg.width;
			newsize -= newsize%2;
			ystart = inImg.height/2 - newsize/2;
		}
		yield return null;
		Texture2D arImg = new Texture2D(newsize, newsize);
		arImg.wrapMode = TextureWrapMode.Clamp;
		arImg.SetPixels(inImg.GetPixels(xstart, ystart, newsize, newsize));
		// Apply(true) also rebuilds mipmaps for the cropped texture.
		arImg.Apply(true);
		
		Texture2D outImg = new Texture2D(outImgSize, outImgSize);
		Texture2D mask = Resources.Load<Texture2D>("Shaders/avatar_background111");
		float t_fsize = 1.0f/outImgSize;
		
		yield return null;
		for(int x = 0;x < outImgSize;x++)
		{
			for(int y = 0;y < outImgSize;y++)
			{
				// Both textures are sampled with the same normalized coordinates, so the crop and
				// the mask are each stretched to the output size.
				var c = arImg.GetPixelBilinear(x*t_fsize, y*t_fsize) * mask.GetPixelBilinear(x*t_fsize, y*t_fsize);
				outImg.SetPixel(x, y, c);
			}
			// Yields after columns 0, 5, 10 and so on, so the loop takes about one frame per five
			// columns.
			if(x%5 == 0)
				yield return null;
		}
		Destroy(arImg);
		
		outImg.Apply();
		yield return null;
		
		// m_rImg is replaced only here, so a restart from OnEnable before this point still crops
		// the original input.
		m_rImg = outImg;
		setImageAfterResize();
	}
	//----------------------
	protected void setImageAfterResize()
	{
		if(m_ava == null)
		{
			m_ava = find<UITexture>("AvatarTexture");
			m_defava = find<UISprite>("Default");
		}
		m_ava.gameObject.SetActive(true);
		m_ava.mainTexture = m_rImg;
		m_defava.gameObject.SetActive(false);
		removeIndicator();
		setImageStarted = false;
	}
	//----------------------
	public override void setImage(Texture a)
	{
		if(m_ava == null)
		{
			m_ava = find<UITexture>("AvatarTexture");
			m_defava = find<UISprite>("Default");
		}
		
		// Textures of 8 pixels or fewer on either side count as missing and bring back the
		// placeholder.
		if(a != null && a.width > 8 && a.height > 8)
		{
		var material = new Material(Shader.Find("Unlit/Transparent Masked"));
			material.SetTexture("_Mask", Resources.Load<Texture2D>("Shaders/avatar_background111"));
			material.SetTexture("_MainTex", a);

			m_ava.gameObject.SetActive(true);
			m_ava.material = material;
			m_defava.gameObject.SetActive(false);
		}
		else
		{
			m_ava.gameObject.SetActive(false);
			m_defava.gameObject.SetActive(true);
		}
		removeIndicator();
	}
	//----------------------
	public void setImage(Texture a, int outImgSize)
	{
		if(gameObject != null)
		{
			if(a != null && a.width > 8 && a.height > 8)
			{
				Texture2D arImg = a as Texture2D;
				// With no resize pending, m_rImg is the previous output, which nothing else holds.
				if(!setImageStarted && m_rImg != null)
					Destroy(m_rImg);
				m_rImg = arImg;
				m_rSize = outImgSize;
				// Marks the work as pending, so OnEnable restarts it if the object is disabled
				// before the coroutine finishes.
				setImageStarted = true;
				// Stopping by name cancels any earlier run, so only the latest image reaches
				// setImageAfterResize.
				StopCoroutine("changeImageSize");
					if(enabled && gameObject.activeInHierarchy)
						StartCoroutine("changeImageSize", outImgSize);
			}
			else
			{
				if(m_ava == null)
				{
					m_ava = find<UITexture>("AvatarTexture");
					m_defava = find<UISprite>("Default");
				}
				m_ava.gameObject.SetActive(false);
				m_defava.gameObject.SetActive(true);
				removeIndicator();
			}
		}
	}
	//----------------------
	void OnEnable()
	{
		// Unity stops coroutines when the object is deactivated, so the pending resize is run
		// again from the start.
		if(setImageStarted)
		{
			StopCoroutine("changeImageSize");
			StartCoroutine("changeImageSize", m_rSize);
		}
	}
	//------------------------
	public override void onStart()
	{
		base.onStart();
		m_loader = find<LGVSpriteAnim>("LoadIcon");
		m_ava = find<UITexture>("AvatarTexture");
		m_defava = find<UISprite>("Default");
		if(m_defava != null)
			m_defava.gameObject.SetActive(false);
		// Replays a spinner request made before onStart found the loader.
		if(m_showLoader)
			showIndicator();
		else
			removeIndicator();
		m_BG = find<UISprite>("BG");
		if(m_BG)
		{
			m_BG.alpha = m_initalpha;
		}
		m_Ramka = find<UISprite>("Ramka");
		if(m_Ramka)
		{
			m_Ramka.alpha = m_initalpha;
		}
	}
}
