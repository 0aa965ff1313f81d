/*
 * Keeps two lists of open dialogs, ordinary modals and "please wait" overlays, each instantiated
 * from a prefab under the UI root's "Modal" panel. Every show call locks the application's back
 * button. The hide calls unlock it once the lists they check are empty. Hide calls destroy the
 * prefab instance and drop its list entry, and most of them return how many ordinary modals
 * remain. LGNavigator's update loop reads these lists to route an Escape press: wait overlays
 * first, then the newest modal.
 */
using System.Collections.Generic;

namespace SELSALIO.Common.Modal
{
	public class LGModalManager : LGObjectUpdate
	{
		/// <summary>
		/// Wait overlays in show order, only the newest active; modalWaitShow deactivates the newest
		/// entry before appending, and the non-forced hide removes index 0 and activates the newest.
		/// </summary>
		List<LGVModal> m_modalsWait;
		List<LGVModal> m_modals;
		UnityEngine.GameObject m_root;
		protected UnityEngine.GameObject	m_modalPanel;

		public LGModalManager(){
			m_modalsWait = new List<LGVModal>();
			m_modals = new List<LGVModal>();
			m_root = LGApplication.root().gameObject.GetComponentInParent<UIRoot>().gameObject;
			// FindChild returns null when there is no "Modal" child under the UIRoot, and reading
			// .gameObject from it then throws in this constructor.
			m_modalPanel = m_root.transform.FindChild("Modal").gameObject;
		}
		
		protected override bool onCreate(){
			start(10,10);
			return true;
		}

		/// <summary>
		/// Gives every panel under the Modal panel its own depth, counting up from the Modal
		/// panel's depth in hierarchy order, so a newly added modal draws above earlier ones; e.g.
		/// a Modal panel at depth 5 with three child panels gives them 6, 7 and 8.
		/// </summary>
		protected void resetPanelsHeigth(){
			UIPanel[] list = m_modalPanel.GetComponentsInChildren<UIPanel>(true);
			int d = m_modalPanel.GetComponent<UIPanel>().depth + 1;
			for(int i = 0; i < list.Length; i++){
				// GetComponentsInChildren also returns the Modal panel's own UIPanel, which this
				// test leaves out.
				if( list[i].transform.IsChildOf(m_modalPanel.transform) && list[i].gameObject != m_modalPanel ){
					list[i].depth = d++;
				}
			}
		}
		
		protected override void onDestroy(){
			stop();
		}


		/// <summary>
		/// With unique set, an open modal whose GameObject name equals name is returned instead of
		/// loading a second copy, and the back button is not locked again.
		/// </summary>
		public LGVModal modalShow(string name, bool unique){
			if(unique){
				for(int i = 0;i<m_modals.Count; i++){
					if(m_modals[i].gameObject.name == name)
						return m_modals[i];
				}
			}
			LGVModal m = modalLoad(name);
			m_modals.Add(m);
			LGApplication.app().lockBackButton();
			return m;
		}
		public int modalHideAll(){
			for(int i = m_modals.Count-1;i >= 0;i--){
					// The LGVModal component sits one level below the instantiated prefab root, so
					// its parent is the whole instance that gets destroyed.
					NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
					m_modals.RemoveAt(i);
			}
			// Wait overlays hold the same lock, so it is released only when none of them remain.
			if(m_modalsWait.Count==0){
				LGApplication.app().unlockBackButton();
			}
			return m_modals.Count;
		}
		/// <summary>
		/// Matches by runtime type including subclasses; the scan runs from the end, so with all
		/// false only the newest match is removed.
		/// </summary>
		public int modalHide(System.Type type, bool all){
			for(int i = m_modals.Count-1;i >= 0;i--){
				if(m_modals[i].GetType() == type || m_modals[i].GetType().IsSubclassOf(type)){
					NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
					m_modals.RemoveAt(i);
					if(!all)
						break;
				}
			}
			if(m_modals.Count==0 && m_modalsWait.Count==0){
				LGApplication.app().unlockBackButton();
			}
			return m_modals.Count;
		}
		public int modalHide(string name){
			for(int i = m_modals.Count-1;i >= 0;i--){
				if(m_modals[i].gameObject.name == name){
					NGUITools.Destroy(m_modals[i].gameObject.transform.parent.gameObject);
					m_modals.RemoveAt(i);
				}
			}
			if(m_modals.Count==0 && m_modalsWait.Count==0){
				LGApplication.app().unlockBackButton();
			}
			return m_modals.Count;
		}
		public int modalCount(){
			return m_modals.Count;
		}
		public LGVModal getModal(string name){
			for(int i = 0;i < m_modals.Count; i++)
				if(m_modals[i].gameObject.name == name)
					return m_modals[i];
			return null;
		}
		public bool isModal(string name){
			for(int i = 0;i < m_modals.Count; i++)
				if(m_modals[i].gameObject.name == name)
					return true;
			return false;
		}
		public bool isModal(System.Type type){
			for(int i = 0;i < m_modals.Count; i++){
				if(m_modals[i].GetType() == type || m_modals[i].GetType().IsSubclassOf(type))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Looks at index 0, the earliest-opened modal still open, not the newest.
		/// </summary>
		public bool isModalShow(string name){
			if(m_modals.Count > 0 && m_modals[0].gameObject.name == name)
				return true;
			return false;
		}
		public bool isModalShow(System.Type type){
			if(m_modals.Count > 0)
				if(m_modals[0].GetType() == type || m_modals[0].GetType().IsSubclassOf(type))
					return true;
			return false;
		}
		public LGVModal modal(int i){
			if(m_modals.Count > 0 && i < m_modals.Count)
				return m_modals[i];
			return null;
		}
		/// <summary>
		/// force destroys every overlay; otherwise only the oldest goes and the newest one is shown.
		/// Returns how many overlays are left, e.g. 2 when three were open and force is false.
		/// </summary>
		public int modalWaitHide(bool force){
			if(m_modalsWait.Count > 0){
				if(force){
					for(int i = m_modalsWait.Count-1;i >= 0;i--){
						NGUITools.Destroy(m_modalsWait[i].gameObject.transform.parent.gameObject);
						m_modalsWait.RemoveAt(i);
					}
					if(m_modals.Count==0)
						LGApplication.app().unlockBackButton();
				}else{
					LGVModal m = m_modalsWait[0];
					NGUITools.Destroy(m.gameObject.transform.parent.gameObject);
					m_modalsWait.RemoveAt(0);
					if(m_modalsWait.Count>0){
						m_modalsWait[m_modalsWait.Count-1].gameObject.SetActive(true);
					}else if(m_modals.Count==0){
						LGApplication.app().unlockBackButton();
					}
				}
			}
			return m_modalsWait.Count;
		}
		public int modalWaitShow(string name){
			// Every overlay uses the same "LGVWait" prefab; name becomes its caption, not a prefab
			// name.
			LGVModal m = modalLoad("LGVWait");
			((LGVModalWait)m).caption = name;
			if(m_modalsWait.Count > 0){
				m_modalsWait[m_modalsWait.Count-1].gameObject.SetActive(false);
			}
			m_modalsWait.Add(m);
			LGApplication.app().lockBackButton();
			return m_modalsWait.Count;
		}
		public int modalWaitCount(){
			return m_modalsWait.Count;
		}
		public bool isModalWaitShow(){
			if(m_modalsWait.Count > 0)
				return true;
			return false;
		}
		
		
		private LGVModal modalLoad(string name){
			// AddChild instantiates the prefab under the Modal panel, and depths are renumbered
			// before the LGVModal component is looked up in the new instance.
			UnityEngine.Object modal = UnityEngine.Resources.Load(LGApplication.getPathToPrefab(name));
			UnityEngine.GameObject o = NGUITools.AddChild(m_modalPanel, (UnityEngine.GameObject)modal);
			resetPanelsHeigth();
			return o.GetComponentInChildren<LGVModal>();
		}
	}
}
