/*
 * A game dialog's part beside its LGVModal, which hands it the hardware back press.
 */
namespace SELSALIO.Game.Common.Modal
{
	public class LGVGameModal : LGVObject
	{
		public virtual void onHardBackButtonPress()
		{
		}
	}
}
