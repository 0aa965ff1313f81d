/*
 * Background wrapper around the object's UITexture. It accepts a texture and a size before
 * onStart, stores them, and applies them once onStart has found the UITexture. If no texture was
 * given, onStart loads the main background image.
 */
using UnityEngine;


[RequireComponent(typeof(UITexture))]
public class LGVBackground : LGVObject
{
	protected UITexture m_bg;
    public bool moveWithParent = true;
	protected UnityEngine.Texture m_texture;
	public LGVBackground ()
	{
	}
	
	public void load(string name) {
		m_texture = Resources.Load<UnityEngine.Texture>(name);
		if (m_bg && m_texture != null)
		{
			m_bg.mainTexture = m_texture;
		}
	}

	public void setTexture (Texture2D tex) {
		m_texture = tex;
		if (m_bg && m_texture != null)
		{
			m_bg.mainTexture = m_texture;
		}
	}
	
	/// <summary>
	/// Zero means unset: onStart then leaves the UITexture's own size in place.
	/// </summary>
	protected int m_width;
	protected int m_height;
	public int width {
		get {
			return m_width;
		} set {
			m_width = value;
			if (m_bg) {
				m_bg.width = m_width;
			}
		}
	}
	public int height {
		get {
			return m_height;
		} set {
			m_height = value;
			if (m_bg) {
				m_bg.height = m_height;
			}
		}
	}
    /// <summary>
    /// Builds a 10×10 point-filtered texture filled with one colour and uses it as the background.
    /// </summary>
    public void color(Color color)
    {
        int size = 10;
        Texture2D texture = new Texture2D(size, size);
        texture.filterMode = FilterMode.Point;
        
        for ( int y = 0; y < size; y++) {
            for ( int x = 0; x < size; x++) {
                texture.SetPixel( x, y, color);
            }
        }
        texture.Apply();
        m_texture = texture;
        if (m_bg && m_texture != null) {
            m_bg.mainTexture = m_texture;
        }
    }
    public override void onStart ()
	{
		base.onStart();
		
        m_bg = gameObject.GetComponent<UITexture>();
        
        if (m_width != 0)
			m_bg.width = m_width;
        if (m_height != 0)
			m_bg.height = m_height;

        
        if (m_texture != null) {
            m_bg.mainTexture = m_texture;
        } else {
            load(LGApplication.getPathToUniImg("Background/ui_background_main"));
        }
    }
    public override void onUpdate()
    {
        base.onUpdate();
    }
}
