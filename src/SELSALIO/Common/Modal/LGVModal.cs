/*
 * Base for dialogs: stretches its widget to the application width on start and passes hardware
 * back presses to an LGVGameModal component, if present.
 */
namespace SELSALIO.Common.Modal
{
	public class LGVModal : LGVObject
	{
		public LGVModal():base()
		{
		}

		public override void onStart ()
		{
			base.onStart ();
			GetComponent<UIWidget>().width = LGApplication.app().width();
		}

		public virtual void onHardBackButtonPress(){
			SELSALIO.Game.Common.Modal.LGVGameModal go = GetComponent<SELSALIO.Game.Common.Modal.LGVGameModal>();
			if(go!=null)
				go.onHardBackButtonPress();
		}
	}
}
