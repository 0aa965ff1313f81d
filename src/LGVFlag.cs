/*
 * Builds a country flag widget by multiplying each pixel of the flag texture by a shape mask
 * loaded from resources, with an optional frame sprite on top. The flag number, mask type and
 * frame flag are stored in fields first. They are applied to the child widgets once onStart has
 * found those children, so callers may set them before or after start. Each flag or mask change
 * builds a new masked Texture2D on the CPU.
 */
using UnityEngine;
using SELSALIO.Common;

/// <summary>
/// Класс виджета, отображающего флаг
/// Виджет состоит из флага страны и маски, регулирующей его размер
/// </summary>
public class LGVFlag : LGVObject
{
	/// <summary>
	/// Тип маски для флага
	/// </summary>
	public enum eMaskType
	{
		toolbar_flag_mask = 0,
		main_table_icon_flag_mask = 1,
		main_table_icon_flag_frame_mask = 2,
		game_flag_mask = 3,
	}

	/// <summary>
	/// Виджет флага
	/// </summary>
	protected UITexture m_flag = null;

	/// <summary>
	/// Виджет рамки для флага
	/// </summary>
	protected UISprite m_ramka = null;


	/// <summary>
	/// Номер флага
	/// </summary>
	protected int m_flagId = 0;


	/// <summary>
	/// Надо ли рисовать рамку вокруг флага
	/// </summary>
	protected bool m_showRamka = true;


	/// <summary>
	/// Тип маски для флага
	/// </summary>
	protected eMaskType m_maskType = eMaskType.main_table_icon_flag_frame_mask;

	protected LGVFlag()
	{
	}
	//------------------------------------------------------
	protected string getMaskName(eMaskType mt)
	{
		// Any value not matched below falls through to the frame mask name, including
		// main_table_icon_flag_frame_mask itself and out-of-range casts.
		if(mt == eMaskType.game_flag_mask)
			return "game_flag_mask";
		if(mt == eMaskType.main_table_icon_flag_mask)
			return "main_table_icon_flag_mask";
		if(mt == eMaskType.toolbar_flag_mask)
			return "toolbar_flag_mask";
		return "main_table_icon_flag_frame_mask";
	}
	/// <summary>
	/// Маска размера флага 
	/// </summary>
	public eMaskType maska
	{
		set
		{
			// If the mask image is not found, the assignment is ignored: the mask type stays as it
			// was and the flag is not redrawn.
			Texture2D m = Resources.Load<Texture2D>(LGApplication.getPathToImg("flagmask/" + getMaskName(value)));
			if(m != null)
			{
				m_maskType = value;
				// Before onStart m_flag is still null, so only the type is stored; onStart's
				// setFlag call applies it later.
				if(m_flag)
				{
					Texture2D tf = LGCommon.flagById(m_flagId) as Texture2D;
					Texture2D tm = Resources.Load<Texture2D>(LGApplication.getPathToImg("flagmask/" + getMaskName(m_maskType)));
					m_flag.mainTexture = applyMask(tf, tm);
				}
			}
		}
	}
	//-------------------------------------------------------
	static public LGVFlag attachToObject(UIWidget widg)
	{
		return widg.gameObject.AddComponent<LGVFlag> ();
	}
	//------------------------------------------------------
	/// <summary>
	/// Создать виджет флага
	/// </summary>
	/// <param name="parent">Родитель</param>
	/// <returns></returns>
	static public LGVFlag flag(UIWidget parent)
	{
		Object obj = Resources.Load(LGApplication.getPathToPrefab("User/LGVFlag"));
		GameObject ng = NGUITools.AddChild(parent.gameObject, obj as GameObject);
		LGVFlag fl = ng.GetComponent<LGVFlag>();
		UIWidget uiw = ng.GetComponent<UIWidget>();
		uiw.width = parent.width;
		uiw.height = parent.height;
		return fl;
	}
	//-------------------------------------------------------
	/// <summary>
	/// Надо ли рисовать рамку вокруг флага
	/// </summary>
	public bool showRamka
	{
		set
		{
			m_showRamka = value;
			setRamka(m_showRamka);
		}
		get
		{
			return m_showRamka;
		}
	}
	//------------------------------------------------------
	protected void setRamka(bool b)
	{
		m_showRamka = b;
		if(m_ramka)
		{
			// The frame is hidden through alpha rather than deactivation, so its object stays
			// active.
			if(b == true)
				m_ramka.alpha = 1.0f;
			else
				m_ramka.alpha = 0.0f;
		}
	}
	//---------------------------------
	protected Texture2D applyMask(Texture2D flag, Texture2D mask)
	{
		
		// The result has the flag's size. The mask is sampled in normalized coordinates, so a mask
		// of any size is stretched over the flag. For a 64-wide flag, x = 32 samples the mask at u
		// = 0.5.
		Texture2D dstImage = new Texture2D(flag.width, flag.height);
	
		float fW = 1.0f/dstImage.width;
		float fH = 1.0f/dstImage.height;
		for(int x = 0;x < dstImage.width;x++)
		{
			for(int y = 0;y < dstImage.height;y++)
			{
				// Color multiplication scales every channel, so mask alpha 0 makes the pixel
				// transparent and darker mask colors tint the flag.
				var c = flag.GetPixel(x, y) * mask.GetPixelBilinear(x*fW, y*fH);
				dstImage.SetPixel(x, y, c);
			}
		}
		// Without Apply the SetPixel changes are not uploaded and the texture would not show them.
		dstImage.Apply();
		
		return dstImage;
	}
	//------------------------------------------------------
	/// <summary>
	/// Установить флаг страны
	/// </summary>
	/// <param name="num">Номер флага</param>
	public void setFlag(int num)
	{
		// The number is kept so that onStart or a later mask change can rebuild the flag.
		m_flagId = num;
		if(m_flag)
		{
			Texture2D tf = LGCommon.flagById(num) as Texture2D;
			Texture2D tm = Resources.Load<Texture2D>(LGApplication.getPathToImg("flagmask/" + getMaskName(m_maskType)));
			m_flag.mainTexture = applyMask(tf, tm);
		}
	}
	//---------------------------------
	public override void onStart()
	{
		// Children must be found before replaying the stored flag and frame state, because both
		// setters do nothing visible while their widgets are null.
		m_flag = find<UITexture>("Flag");
		m_ramka = find<UISprite>("Ramka");
		setFlag(m_flagId);
		setRamka(m_showRamka);
	}
}
