/*
 * Confirmation dialog: Yes closes it and logs the session out, while No, the close control and the
 * hardware back button only close it. Captions may be set before the dialog has started; they are
 * stored in fields and applied once onStart finds the labels.
 */
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Apis;
using SELSALIO.Apis.V1;

namespace SELSALIO.Common.Modal
{
	public class LGVExitGame:LGVModal{
		protected UILabel m_buttonYes;
		protected UILabel m_buttonNo;
		protected UILabel m_title;
		protected string m_buttonYesCaption;
		protected string m_buttonNoCaption;
		protected string m_titleCaption;
		
		public LGVExitGame(){
		}		
		
		public virtual void onCloseTouch(){
			LGApplication.app().modalmanager().modalHide(gameObject.name);
		}
		
		
		/// <summary>
		/// Runs the base forwarding to an LGVGameModal component first, then closes the dialog the
		/// same way as No.
		/// </summary>
		public override void onHardBackButtonPress (){
			base.onHardBackButtonPress ();
			onButtonNoTouch();
		}
		
		public void onButtonYesTouch(){
			LGApplication.app().modalmanager().modalHide(gameObject.name);
			LGApplication.app().session().logout();
		}
		
		public void onButtonNoTouch(){
			LGApplication.app().modalmanager().modalHide(gameObject.name);
		}
		
		public void setButtonYesCaption(string caption){
			m_buttonYesCaption = caption;
			// Unity's object test is false for a missing or destroyed label, so before onStart only
			// the stored caption changes.
			if(m_buttonYes)
				m_buttonYes.text = m_buttonYesCaption;
		}
		public void setButtonNoCaption(string caption){
			m_buttonNoCaption = caption;
			if(m_buttonNo)
				m_buttonNo.text = m_buttonNoCaption;
		}
		public void setTitleCaption(string caption){
			m_titleCaption = caption;
			if(m_title)
				m_title.text = caption;
		}

		public override void onStart(){
			base.onStart ();
			m_buttonYes = find<UILabel>("Yes");
			m_buttonNo = find<UILabel>("No");
			m_title = find<UILabel>("Title");
			// Re-applies captions stored by setters that ran before the labels were found; a caption
			// never set keeps the label's own text.
			if(m_titleCaption != null)
				setTitleCaption(m_titleCaption);
			if(m_buttonNoCaption != null)
				setButtonNoCaption(m_buttonNoCaption);
			if(m_buttonYesCaption != null)
				setButtonYesCaption(m_buttonYesCaption);
		}
		
		public override void onUpdate(){
			base.onUpdate ();
		}

	}
}
