/*
 * A contact cell: it shows the user's nick, and reports a short press, or a press held for half a
 * second or more as a long press, through the delegates its owner sets.
 */
using UnityEngine;
using LG.Models;

public class LGVUser : LGVObject
{
	public delegate void OnUserButtonPressDelegate(LGMUser user);

	protected LGMUser m_user;
	protected OnUserButtonPressDelegate m_shortPress;
	protected OnUserButtonPressDelegate m_longPress;
	float m_pressTime = -1;

	public void setUserButtonShortPressDelegate(OnUserButtonPressDelegate d)
	{
		m_shortPress = d;
	}
	public void setUserButtonLongPressDelegate(OnUserButtonPressDelegate d)
	{
		m_longPress = d;
	}

	public void setUser(LGMUser user, bool showOnline)
	{
		m_user = user;
		find<UILabel>("Nick").text = user.m_nick;
	}

	public void shortPress()
	{
		if (m_shortPress != null)
			m_shortPress(m_user);
	}
	public void longPress()
	{
		if (m_longPress != null)
			m_longPress(m_user);
	}

	/// <summary>
	/// NGUI's press notification: down, then up.
	/// </summary>
	void OnPress(bool isDown)
	{
		if (isDown)
			m_pressTime = Time.time;
		else if (m_pressTime >= 0)
		{
			bool held = Time.time - m_pressTime >= 0.5f;
			m_pressTime = -1;
			if (held)
				longPress();
			else
				shortPress();
		}
	}
}
