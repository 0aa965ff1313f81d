/*
 * Displays one chat message as a cell with nick, text and time labels. Presses on it are reported
 * as the message's sender through delegates the owner sets. The cell's body height follows its
 * text label: Awake records the fixed difference between them, and ResetAnchors reapplies it
 * whenever the label height changes. Both setMessage and Awake copy a set message into the labels,
 * so whichever runs last fills them.
 */
using System;
using UnityEngine;
using LG;
using SELSALIO.Common;
using LG.Models;

public class LGVContactMessage : LGVObject
{
    public enum MessageType {
        ContactMe,
        ContactUser
    }

    public delegate void OnUserButtonShortPressDelegate(LGMUser user);
    public delegate void OnUserButtonLongPressDelegate(LGMUser user);
    public OnUserButtonShortPressDelegate onUserButtonShortPressDelegate;
    public OnUserButtonLongPressDelegate onUserButtonLongPressDelegate;

    protected UILabel m_nick;
    protected UILabel m_text;
    protected UILabel m_time;


    protected UIWidget m_body;

    protected LGContactMessage m_message;

    protected bool firstUpdate = true;
    
    protected bool m_resetAnchors = false;

    protected int m_offset;
    protected int m_oldTextHeight;

    protected LGVContactMessage()
    {
    }

    public void setUserButtonShortPressDelegate (OnUserButtonShortPressDelegate userButtonShortPressDelegate) {
        onUserButtonShortPressDelegate = userButtonShortPressDelegate;
    }
    public void setUserButtonLongPressDelegate (OnUserButtonLongPressDelegate userButtonLongPressDelegate) {
        onUserButtonLongPressDelegate = userButtonLongPressDelegate;
    }
    /// <summary>
    /// Invokes the short-press delegate with the sender, if a delegate was set; a message must have
    /// been set first.
    /// </summary>
    public void shortPress() {
        if (onUserButtonShortPressDelegate != null) {
            onUserButtonShortPressDelegate(m_message.m_sender);
        }
    }
    public void longPress() {
        if (onUserButtonLongPressDelegate != null) {
            onUserButtonLongPressDelegate(m_message.m_sender);
        }
    }
    /// <summary>
    /// Body height = text height + the offset taken in Awake, updated only when the label height
    /// has changed. For example, a body of 80 and text of 30 give an offset of 50; text growing to
    /// 90 makes the body 140.
    /// </summary>
    public void ResetAnchors() {
        if (!m_body) {
            m_body = GetComponent<UIWidget>();
        }
        if (m_oldTextHeight != m_text.height) {
            m_oldTextHeight = m_text.height;
            m_body.height = m_oldTextHeight + m_offset;
        }
    }
    /// <summary>
    /// Creates a standalone cell from the own or other-user prefab, chosen by type, sized to the
    /// parent's width and given the parent's depth.
    /// </summary>
    public static LGVContactMessage contactMessage (UIWidget parent, MessageType type)
    {
        UnityEngine.Object prefab;
        if (type == MessageType.ContactMe)
        {
            prefab = Resources.Load(LGApplication.getPathToPrefab("Contact/LGVContactMyMessageCell"));
        } else
        {
            prefab = Resources.Load(LGApplication.getPathToPrefab("Contact/LGVContactUserMessageCell"));
        }
        GameObject go = NGUITools.AddChild(parent.gameObject, prefab as GameObject);
        
        LGVContactMessage cont = go.GetComponent<LGVContactMessage>();
        
        UIWidget wi =go.GetComponent<UIWidget>();
        wi.width = parent.width;
        
        
        cont.setSubviewHeight(parent.depth);
        
        return cont;
        
    }
    
    /// <summary>
    /// Each label is filled only if it was found.
    /// </summary>
    public void setMessage (LGContactMessage mes)
    {
        m_message = mes;
        if (m_nick) m_nick.text = m_message.m_sender.m_nick;
        if (m_text) m_text.text = m_message.m_text;
        if (m_time) m_time.text = LGCommon.timeFromMilliseconds(m_message.m_time);
        
    }
    
    
    void Awake () {
        m_nick = find<UILabel>("Nick");
        m_text = find<UILabel>("Text");
        m_time = find<UILabel>("Time");
        m_body = GetComponent<UIWidget>();
        
        m_oldTextHeight = m_text.height;
        // Fixed padding between the body and the text label, kept for ResetAnchors.
        m_offset = m_body.height - m_oldTextHeight;

        if (m_message != null)
        {
            if (m_nick) m_nick.text = m_message.m_sender.m_nick;
            if (m_text) m_text.text = m_message.m_text;
            if (m_time) m_time.text = LGCommon.timeFromMilliseconds(m_message.m_time);
        }
    }
    public override void onStart ()
    {
        base.onStart();
    }
    public override void onUpdate() {
        base.onUpdate();
    }
}
