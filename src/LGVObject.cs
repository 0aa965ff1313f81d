/*
 * Base of every view. Unity's Start, Update and OnDestroy become onStart (with m_started set
 * before it runs), onUpdate and the unsigning of the view's events. find looks a child up by
 * name at any depth, which also works from Awake. hide and unHide switch the object off and on,
 * alphaTo fades the view's widget over frames, and setSubviewHeight moves every widget below
 * it to a new base depth.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Common.Events;

public class LGVObject : MonoBehaviour
{
	protected bool m_started = false;
	protected int m_subviewHeight = 0;
	IEnumerator m_fade;

	void Start()
	{
		m_started = true;
		onStart();
	}
	void Update()
	{
		onUpdate();
	}
	void OnDestroy()
	{
		eventUnsignAll();
	}

	public virtual void onStart()
	{
	}
	public virtual void onUpdate()
	{
	}

	public T find<T>(string name) where T : class
	{
		Transform t = findChild(transform, name);
		return t != null ? t.GetComponent<T>() : null;
	}
	public T find<T>() where T : class
	{
		return GetComponentInChildren<T>(true);
	}
	static Transform findChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform t = parent.GetChild(i);
			if (t.name != name)
				t = findChild(t, name);
			if (t != null)
				return t;
		}
		return null;
	}

	public void eventSign(string name, LGEventHandler handler)
	{
		LGEvent.sign(name, handler);
	}
	public void eventUnsign(string name, LGEventHandler handler)
	{
		LGEvent.unsign(name, handler);
	}
	public void eventUnsignAll()
	{
		LGEvent.unsignAll(this);
	}

	/// <summary>
	/// The text for key in the player's language; only the built-in text is shipped, so it is
	/// always defaultText.
	/// </summary>
	public string localizable(string key, string defaultText)
	{
		return defaultText;
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
	public void unHide()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// After delay seconds, fades the widget's alpha to alpha over time seconds; a new call
	/// replaces a fade still running.
	/// </summary>
	public void alphaTo(float alpha, float time, float delay)
	{
		if (m_fade != null)
			StopCoroutine(m_fade);
		m_fade = fade(GetComponent<UIWidget>(), alpha, time, Time.time + delay);
		StartCoroutine(m_fade);
	}
	IEnumerator fade(UIWidget widget, float alpha, float time, float begin)
	{
		while (Time.time < begin)
			yield return null;
		float from = widget.alpha;
		while (Time.time < begin + time)
		{
			widget.alpha = from + (alpha - from) * (Time.time - begin) / time;
			yield return null;
		}
		widget.alpha = alpha;
	}

	public void setSubviewHeight(int height)
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			w.depth += height - m_subviewHeight;
		m_subviewHeight = height;
	}
}
