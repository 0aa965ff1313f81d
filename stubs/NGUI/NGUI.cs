/*
 * Stand-in of the NGUI widget kit, not NGUI itself: the widgets that the project's scripts use,
 * in the global namespace as NGUI's classes are. They hold real state (size, depth, alpha, text,
 * textures) and lay out their children, but draw nothing: there is no renderer here.
 */
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width;
	public int height;
	public int depth;
	public float alpha = 1;
	/// <summary>Anchors are not modelled here: a widget keeps the size it was given.</summary>
	public void ResetAndUpdateAnchors() { }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UI2DSprite : UIWidget { }

public class UI2DSpriteAnimation : MonoBehaviour { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UILabel : UIWidget
{
	/// <summary>When set, the label's height follows its text: fontSize times the number of lines.</summary>
	public int fontSize;
	string m_text = string.Empty;
	public string text
	{
		get { return m_text; }
		set
		{
			m_text = value ?? string.Empty;
			if (fontSize > 0)
				height = fontSize * m_text.Split('\n').Length;
		}
	}
}

public class UIInput : MonoBehaviour
{
	/// <summary>The input that has the keyboard focus, or null.</summary>
	public static UIInput selection;
	public string value = string.Empty;
	public string defaultText;
	/// <summary>The method that Submit calls on this object and its parents, set in the prefab.</summary>
	public string onSubmit;
	public void Submit()
	{
		if (!string.IsNullOrEmpty(onSubmit))
			gameObject.SendMessageUpwards(onSubmit);
	}
}

public class UIPanel : MonoBehaviour
{
	public int depth;
	/// <summary>The clipped area's size.</summary>
	public int width;
	public int height;
	public Vector2 clipSoftness;
	public Vector2 GetViewSize() { return new Vector2(width, height); }
}

public class UIRoot : MonoBehaviour
{
	public int manualWidth;
	public int manualHeight;
}

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	/// <summary>Scrolls back to the start.</summary>
	public void ResetPosition() { transform.localPosition = Vector3.zero; }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

/// <summary>Base of the layouts: repositionNow lays the children out again on the next update.</summary>
public class UIWidgetContainer : MonoBehaviour
{
	public bool repositionNow;
	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
	/// <summary>Stacks the active children downwards in their order, each step given by step.</summary>
	protected void stack(System.Func<Transform, int> step)
	{
		int y = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf)
				continue;
			t.localPosition = new Vector3(0, y, 0);
			y -= step(t);
		}
	}
	public virtual void Reposition() { }
}

public class UIGrid : UIWidgetContainer
{
	public int cellHeight = 100;
	public void AddChild(Transform t)
	{
		t.parent = transform;
		Reposition();
	}
	public override void Reposition() { stack(t => cellHeight); }
}

public class UITable : UIWidgetContainer
{
	public int padding;
	public override void Reposition()
	{
		stack(t => (t.GetComponent<UIWidget>() != null ? t.GetComponent<UIWidget>().height : 0) + padding);
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		return go;
	}
	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
