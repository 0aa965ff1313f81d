/*
 * Shows one user award as a card with icon, name, description and expiry date, with a loading
 * animation until the award's details arrive. setAward subscribes to the award's info event and
 * queries it, and onDataUpdate then fills the card. hideForm and fillForm called before onStart
 * only set a flag, which onStart replays after finding its widgets.
 */
using UnityEngine;
using LG;
using LG.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;

public class LGVAwardCell : LGVObject
{
    protected UILabel m_awardName;
    protected UILabel m_awardText;
    protected UILabel m_awardDateTitle;
    protected UILabel m_awardDate;

    protected LGVImageAward m_picture;
	protected LGVSpriteAnim m_activity;

    /// <summary>
    /// Deferred requests, replayed in onStart.
    /// </summary>
    protected bool m_needFill;
    protected bool m_needHideForm;

    protected LGMUserAward m_award;
    
    public LGVAwardCell ()
	{
	}
	
	public void clear() {
        if (m_started) {
			m_picture.setImage(null);
            m_awardName.text = string.Empty;
            m_awardText.text = string.Empty;
            m_awardDateTitle.text = string.Empty;
            m_awardDate.text = string.Empty;
		}
    }
    public override void onStart ()
    {
		base.onStart();
		m_activity = find<LGVSpriteAnim>("Load");
		m_picture = LGVImageAward.imageAward(find<UIWidget>("AwardIcon"), "ui_award_unknown");
		m_awardName = find<UILabel>("AwardName");
		m_awardText = find<UILabel>("AwardText");
		m_awardDateTitle = find<UILabel>("DateTitle");
		m_awardDate = find<UILabel>("Date");

        clear();
        
        if (m_needFill) {
            fillForm();
        }
        if (m_needHideForm) {
            hideForm();
        }

    }
    
    protected void hideForm()
    {
        if (m_started)
        {
			m_picture.hide();
            m_awardName.gameObject.SetActive(false);
            m_awardText.gameObject.SetActive(false);
            m_awardDate.gameObject.SetActive(false);
            m_awardDateTitle.gameObject.SetActive(false);
			m_activity.unHide();

            m_needHideForm = false;
        }
        else
        {
            m_needHideForm = true;
        }
    }

	public void setAward(LGMUserAward award)
	{
		// An award with the same id only replaces the reference and keeps the current card,
		// without a new query.
		if (m_award != null && award != null && m_award.m_id == award.m_id)
		{
			m_award = award;
			return;
		}
		clear();
        hideForm();
        if (m_award == null && award == null)
        {
            return;
        }
        // The handler moves from the old award's info event to the new award's.
        if (m_award != null)
        {
            eventUnsign(m_award.eventInfoName(), onDataUpdate);
        }
        m_award = award;
        if (m_award != null)
        {
            eventSign(m_award.eventInfoName(), onDataUpdate);
        }

		if (m_award != null)
        {
            m_award.queryInfo();
        }
	}
    
    protected void fillForm()
    {
		if (m_started)
		{
			m_picture.awardDownloadfromHttp(m_award.m_award);
			m_activity.hide();
			
			m_needHideForm = false;
			m_picture.unHide();
			m_awardName.gameObject.SetActive(true);
			m_awardText.gameObject.SetActive(true);
			m_awardDate.gameObject.SetActive(true);
			m_awardDateTitle.gameObject.SetActive(true);
			
			m_awardName.text = m_award.m_award.m_name;
			// Falls back to the name when the description is null or empty.
			if (m_award.m_award.m_desc != null && m_award.m_award.m_desc.Length > 0) {
				m_awardText.text = m_award.m_award.m_desc;
			} else {
				m_awardText.text = m_award.m_award.m_name;
			}
			m_awardDate.text = m_award.m_ownTill;
			m_awardDateTitle.text = localizable("awards.award_till", "valid till:");
			
			
			m_needFill = false;
		}
        else
        {
            m_needFill = true;
        }
        
    }
	
	/// <summary>
	/// Handles one info event, then unsubscribes. On an error code above zero, the card stays in
	/// its loading state.
	/// </summary>
	public void onDataUpdate(LGEvent e) {
		eventUnsign(m_award.eventInfoName(), onDataUpdate);
		if (e.m_error > 0)
		{
			return;
		}
		fillForm();
    }
}
