/*
 * Wait overlay whose caption is written to its label through localizable, with the caption passed
 * as both arguments.
 */
namespace SELSALIO.Common.Modal
{
	public class LGVModalWait : LGVModal
	{
		protected string m_caption = string.Empty;
		public LGVModalWait():base()
		{
		}

		public string caption{
			get{
				return m_caption;
			}
			set{
				m_caption = value;
				if(m_caption!=null && m_caption.Length > 0){
					find<UILabel>().text = localizable(m_caption, m_caption);
				}
			}
		}

		public override void onStart ()
		{
			base.onStart ();
			// Repeats the setter's label write for a caption assigned before start.
			if(m_caption!=null && m_caption.Length > 0){
				find<UILabel>().text = localizable(caption, caption);
			}
		}

		public override void onUpdate ()
		{
			base.onUpdate ();
		}
	}
}
