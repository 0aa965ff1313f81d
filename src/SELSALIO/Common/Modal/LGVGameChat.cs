/*
 * Chat dialog that closes itself through the modal manager, by its GameObject name, from the close
 * control or the hardware back button.
 */
using SELSALIO.Apis;
using SELSALIO.Apis.V1;
using SELSALIO.Common.Navigator;
using SELSALIO.Game.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;

namespace SELSALIO.Common.Modal
{
	public class LGVGameChat : LGVModal {

		public LGVGameChat():base() { }

		public override void onStart (){
			base.onStart ();
		}

		public override void onHardBackButtonPress ()	{
			onCloseTouch();
		}

		public void onCloseTouch(){
			LGApplication.app().modalmanager().modalHide(gameObject.name);
		}

		public override void onUpdate ()		{
			base.onUpdate ();
		}


	}
}
