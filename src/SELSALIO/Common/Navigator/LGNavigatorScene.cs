/*
 * The component on every scene prefab. LGNavigator pushes it with init, makes it current with
 * enter and leave, and slides it: it sets initPosition, transToX and lvlstart or lvlleave, then
 * calls changePosition each tick until the slide ends. The other calls are hooks that a scene
 * overrides; a hardware back press goes back one scene.
 */
using UnityEngine;

namespace SELSALIO.Common.Navigator
{
	public class LGNavigatorScene : LGVObject
	{
		public object m_context;
		public bool m_wasCreate = false;
		public bool m_wasEnter = false;
		public bool lvlstart = false;
		public bool lvlleave = false;
		public float initPosition;
		public float transToX;
		protected LGNavigator m_navigator;
		float m_slide = 0;

		public virtual void init(LGNavigator navigator)
		{
			m_navigator = navigator;
			m_wasCreate = true;
		}
		public virtual void enter()
		{
			m_wasEnter = true;
		}
		public virtual void leave()
		{
		}
		public virtual void destroy()
		{
		}
		public virtual void willAppear()
		{
		}
		public virtual void didAppear()
		{
		}
		public virtual void willDisappear()
		{
		}
		public virtual void didDisappear()
		{
		}
		public virtual void sleep()
		{
		}
		public virtual void wake()
		{
		}
		public virtual void sleepTry()
		{
		}
		public virtual void wakeTry()
		{
		}
		public virtual void appSleep()
		{
		}
		public virtual void appWake()
		{
		}
		public virtual void onHardBackButtonPress()
		{
			m_navigator.sceneBack();
		}
		public virtual void onDoubleHardBackButtonPress()
		{
		}

		/// <summary>
		/// Moves the scene by step, a share of the whole slide, from initPosition towards transToX.
		/// Returns 0 while it moves, then 2 when a leave slide ends (a leave set during an enter slide
		/// wins) or 1 when an enter slide ends.
		/// </summary>
		public int changePosition(float step)
		{
			m_slide = Mathf.Min(m_slide + step, 1);
			Vector3 p = transform.localPosition;
			p.x = initPosition + (transToX - initPosition) * m_slide;
			transform.localPosition = p;
			if (m_slide < 1)
				return 0;
			m_slide = 0;
			return lvlleave ? 2 : 1;
		}
	}
}
