/*
 * Drives the chat screen: a grid of contact cells on one side and a scrolling history of message
 * cells for the selected contact on the other. open_contact binds to the application's contact
 * service and subscribes onContactEvent, which rebuilds, fades, badges or clears cells as events
 * arrive. Pressing a cell selects that user, highlights it and rebuilds the history from the
 * service's stored messages. Finishing text input sends a message and appends it locally. onStart
 * looks up the child widgets the other methods rely on, and an UpdateContact that arrives before
 * onStart waits until onStart runs.
 */
using System;
using System.Collections.Generic;
using LG;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using LG.Models;
using UnityEngine;


public class LGVContact : LGVObject
{
    /// <summary>
    /// Set when UpdateContact runs before onStart; onStart then replays UpdateContact once the
    /// widgets exist.
    /// </summary>
    protected bool m_needUpdate = false;
    
    protected UIWidget m_usersPlace;
    protected UIScrollView m_usersScroll;
    protected UIGrid m_usersGrid;
    
    protected UIWidget m_historyPlace;
    protected UIScrollView m_historyScroll;
    protected UITable m_historyTable;

    protected UIInput m_input;
    
	/// <summary>
	/// Shown history in display order, oldest first, pairing each model message with its cell.
	/// Index 0 is the entry dropped when the cap of 50 is reached. Null until the first
	/// addMessages.
	/// </summary>
	protected List<KeyValuePair<LGContactMessage, LGVContactMessage>> m_messages = null;
	protected LGContact m_contact = null;
    /// <summary>
    /// Contact cell for each user; a user appears at most once as a key, which addUser enforces.
    /// </summary>
    protected Dictionary<LGMUser, LGVUser> m_users = null;
	/// <summary>
	/// User whose history is shown. Typed messages go to this user, and nothing is sent while it is
	/// null.
	/// </summary>
	protected LGMUser selectedUser = null;
    
    public LGVContact()
    {

    }

    protected int m_messagePose = 0;

    public void onTextEditChange() {
    }
    
    /// <summary>
    /// Sends only when a user is selected and the field is non-empty. The message is also appended
    /// to the visible history straight away, then the field is emptied.
    /// </summary>
    public void onTextEditEnd() {
        if(selectedUser!=null&&m_input.value.Length>0) {
            LGContactMessage mess = LGContactMessage.message(LGContactMessage.typeUserMessage(), LGMUser.lgMe(), selectedUser, m_input.value);
            LGApplication.app().contact().send(mess);
            addMessage(mess);

            m_input.value = string.Empty;
        }
        
    }

    void OnDestroy() {
        // Called by Unity when the object is destroyed; unsigns the events this view signed, such
        // as the contact events from open_contact.
        eventUnsignAll();
    }

    protected List<LGVContactMessage> messages;

    /// <summary>
    /// Builds one contact cell under the users area and registers it with the grid. Both press
    /// delegates route back to this view, and the highlight and unread badge start hidden. Dragging
    /// the cell scrolls the users list, and an offline user is faded to half opacity.
    /// </summary>
    protected LGVUser contactUserCell(LGMUser user) {
		UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab("Contact/LGVContactUserCell"));
		GameObject go = NGUITools.AddChild(this.m_usersPlace.gameObject, prefab as GameObject);
        
        m_usersGrid.AddChild(go.transform);
        
		LGVUser cont = go.GetComponent<LGVUser>();
        cont.setUserButtonShortPressDelegate(onUserShortPress);
        cont.setUserButtonLongPressDelegate(onUserLongPress);
        cont.find<UISprite>("highlight").gameObject.SetActive(false);
        cont.find<UISprite>("Notify").gameObject.SetActive(false);
        go.GetComponent<UIDragScrollView>().scrollView =this.m_usersScroll;
		cont.setUser(user, false);
        if (!user.m_online) {
            cont.alphaTo(0.5f, 0.1f, 0);
        }

        return cont;
    }

    /// <summary>
    /// Creates one message cell in the history table and wires its press delegates back to this
    /// view. It stretches the cell to the history area's width before the table is laid out again.
    /// </summary>
    protected LGVContactMessage  instantiateMessage(string prefabName, LGContactMessage mes)
    {
        UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab(prefabName));
        GameObject go = NGUITools.AddChild(this.m_historyTable.gameObject, prefab as GameObject);
        LGVContactMessage cont = go.GetComponent<LGVContactMessage>();
        
        cont.setMessage(mes);
        // Resizes the cell body to its label height before the table repositions, so rows get
        // their real heights.
        cont.ResetAnchors();
        cont.setUserButtonShortPressDelegate(onUserShortPress);
        cont.setUserButtonLongPressDelegate(onUserLongPress);
        go.GetComponent<UIDragScrollView>().scrollView = this.m_historyScroll;
        
        UIWidget wi =go.GetComponent<UIWidget>();
        wi.width = m_historyPlace.width;
        m_historyTable.Reposition();
        m_historyTable.repositionNow = true;
        
        // Resets the scroll only while its local y is above -(visible height - 2 × clip
        // softness)/2 + 5. For example, a 400-high view with softness 10 gives a threshold of
        // -185, so at y = -100 it resets and at y = -300 the position is left as is.
        if(m_historyScroll.transform.localPosition.y>-(m_historyScroll.panel.GetViewSize().y-m_historyScroll.panel.clipSoftness.y*2)/2+5) {
            m_historyScroll.ResetPosition();
        } else {
            
        };
        return cont;
    }
    protected LGVContactMessage contactUserMessageCell(LGContactMessage mes)
    {
        return instantiateMessage("Contact/LGVContactUserMessageCell", mes);
    }

    protected LGVContactMessage contactMyMessageCell(LGContactMessage mes)
    {
        return instantiateMessage("Contact/LGVContactMyMessageCell", mes);
    }

    /// <summary>
    /// Selects a user: clears their notify flag, moves the highlight to their cell, hides its badge
    /// and rebuilds the history. The user must have a cell in m_users, or the lookup throws.
    /// </summary>
    public void onUserShortPress(LGMUser user) {
        selectedUser = user;
        selectedUser.m_notify = false;
        foreach (KeyValuePair<LGMUser, LGVUser> pair in m_users) {
            pair.Value.find<UISprite>("highlight").gameObject.SetActive(false);
        }
        m_users[user].find<UISprite>("highlight").gameObject.SetActive(true);
        m_users[user].find<UISprite>("Notify").gameObject.SetActive(false);
        clearMessages();
        addMessages();
    }
    /// <summary>
    /// Long press opens the user info scene for that user.
    /// </summary>
    public void onUserLongPress(LGMUser user)
 {
     LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserInfo", user);
}
    public void onUserAddTouch() {
        LGApplication.app().navigator().sceneLoadWithAnimForw("LGSUserFind");
    }
    
    /// <summary>
    /// Instantiates the whole contact screen under parent and sizes its root widget to match the
    /// parent.
    /// </summary>
    public static LGVContact CreateContact(UIWidget parent)
    {
        UnityEngine.Object prefab = Resources.Load(LGApplication.getPathToPrefab("LGVContact"));
        GameObject go = NGUITools.AddChild(parent.gameObject, prefab as GameObject);
        
        LGVContact cont = go.GetComponent<LGVContact>();
        
        UIWidget wi =go.GetComponent<UIWidget>();
        wi.width = parent.width;
        wi.height = parent.height;
        
        return cont;
    }
    /// <summary>
    /// Rebuilds the history for the selected user from the service's per-user store, keyed by the
    /// user's id. Returns false, with nothing built, when no user is selected.
    /// </summary>
    protected bool addMessages () {
        if (selectedUser == null) {
            return false;
        }
        if (m_messages != null && m_messages.Count > 0) {
            clearMessages();
        }
        // The list is created before the loop, so the addMessage calls below find it non-null and
        // do not re-enter this method.
        m_messages = new List<KeyValuePair<LGContactMessage, LGVContactMessage>>();
        List<LGContactMessage> mess = LGApplication.app().contact().m_historyUser[selectedUser.m_id];
        // Scans at most the last 100 stored entries and keeps only user messages; addMessage's cap
        // then leaves the newest 50. With 130 stored entries, the scan starts at index 30.
        for (int i = ( mess.Count < 100 ?0 :mess.Count - 100); i < mess.Count; i++)
        {
            if (mess[i].m_type == LGContactMessage.typeUserMessage())
            {
                addMessage(mess[i]);
            }
        }
        return true;
    }
    void clearMessages () {
        if (m_messages == null) {
            return;
        }
        foreach(KeyValuePair<LGContactMessage, LGVContactMessage> pair in m_messages) {
            NGUITools.Destroy(pair.Value.gameObject);
        }
        m_messages.Clear();
    }
    /// <summary>
    /// Appends one message cell, choosing the own or other-user prefab by comparing the sender with
    /// LGMUser.lgMe(). Returns false for a message already shown, as compared with ==.
    /// </summary>
    bool addMessage (LGContactMessage message) {
        
        if (m_messages == null) {
            addMessages();
        }
        
        if (m_messages != null && m_messages.Count > 0)
        {
            foreach (KeyValuePair<LGContactMessage, LGVContactMessage> pair in m_messages)
            {
                if (pair.Key == message)
                {
                    return false;
                }
            }
        }
        
        // Caps the history at 50: when 50 entries are already shown, the oldest is destroyed
        // before the new one is added.
        if (m_messages.Count > 49){
            delMessage(m_messages[0]);
        }
        if (message.m_sender == LGMUser.lgMe())
        {
			m_messages.Add (new KeyValuePair<LGContactMessage, LGVContactMessage>(message, contactMyMessageCell(message)));
        } else
        {
            m_messages.Add (new KeyValuePair<LGContactMessage, LGVContactMessage>(message, contactUserMessageCell(message)));
        }
        return true;
    }
    void delMessage (KeyValuePair<LGContactMessage, LGVContactMessage> message) {
        // Destroys the cell, lays out the table again and drops the pair from m_messages.
        UnityEngine.Object.Destroy(message.Value.gameObject);
        m_historyTable.Reposition();
        m_messages.Remove(message);
    }
    void clearUsers () {
        if (m_users == null) {
            return;
        }
        if (m_users.Count > 0) {
            foreach (KeyValuePair<LGMUser, LGVUser> pair in m_users) {
                NGUITools.Destroy(pair.Value.gameObject);
            }
        }
        m_users.Clear();
    }

    public void userScrollResetPosition()
    {
        m_usersScroll.ResetPosition();
    }
    /// <summary>
    /// Rebuilds every contact cell from both the contact and ignore collections, grouped by
    /// relation. Groups are added in the order nobody, enemy, neutral, friend, self, and within a
    /// group the collection order holds. A user matching none of the relation checks gets no cell.
    /// </summary>
    protected bool addUsers() {
        if (m_users == null) {
            m_users = new Dictionary<LGMUser, LGVUser>();
        } else
        if (m_users.Count > 0) {
            clearUsers();
        }
        m_usersGrid.Reposition();
        m_usersScroll.ResetPosition();
        List<LGMUser> my = new List<LGMUser>();
        List<LGMUser> fri = new List<LGMUser>();
        List<LGMUser> neu = new List<LGMUser>();
        List<LGMUser> ene = new List<LGMUser>();
        List<LGMUser> nob = new List<LGMUser>();
        foreach (LGMUser us in LGApplication.app().contact().m_usersContact.Values) {
            if (us.isSelf()) {
                my.Add(us);
            } else if (us.isFriend()) {
                fri.Add(us);
            } else if (us.isNeutral()) {
                neu.Add(us);
            } else if (us.isEnemy()) {
                ene.Add(us);
            } else if (us.isNobody()) {
                nob.Add(us);
            }
        }
        // A user found in both collections is added once, because addUser skips keys already
        // present.
        foreach (LGMUser us in LGApplication.app().contact().m_usersIgnore.Values) {
            if (us.isSelf()) {
                my.Add(us);
            } else if (us.isFriend()) {
                fri.Add(us);
            } else if (us.isNeutral()) {
                neu.Add(us);
            } else if (us.isEnemy()) {
                ene.Add(us);
            } else if (us.isNobody()) {
                nob.Add(us);
            }
        }
        
        for (int i = 0; i<nob.Count; i++)
        {
            LGMUser us = nob[i];
            if (us.m_online)
            {
                addUser(us);
            } else
            {
                
                addUser(us);
            }
        }
        for (int i = 0; i<ene.Count; i++)
        {
            LGMUser us = ene[i];
            if (us.m_online)
            {
                addUser(us);
            } else
            {
                
                addUser(us);
            }
        }
        for (int i = 0; i<neu.Count; i++)
        {
            LGMUser us = neu[i];
            if (us.m_online)
            {
                addUser(us);
            } else
            {
                
                addUser(us);
            }
        }
        for (int i = 0; i<fri.Count; i++)
        {
            LGMUser us = fri[i];
            if (us.m_online)
            {
                addUser(us);
            } else
            {
                
                addUser(us);
            }
        }
        for (int i = 0; i<my.Count; i++)
        {
            LGMUser us = my[i];
            if (us.m_online)
            {
                addUser(us);
            } else
            {
                
                addUser(us);
            }
        }
        // Presses the previously selected user's cell again after the rebuild. That user must be
        // among the users just added, or the lookup throws.
        if (selectedUser != null) {
            m_users[selectedUser].shortPress();
        }
		return true;
    }

    /// <summary>
    /// Returns false and creates nothing when the user already has a cell.
    /// </summary>
    protected bool addUser(LGMUser user) {
        if (m_users.ContainsKey(user)) {
            return false;
        }
        m_users.Add(user, contactUserCell(user));
        return true;
    }
    /// <summary>
    /// Removes a user's cell if present and lays out the grid again; users without a cell are
    /// ignored.
    /// </summary>
    void delUser (LGMUser user) {
        LGVUser cell;
        if (m_users.TryGetValue(user,  out cell)){
            UnityEngine.Object.Destroy(cell.gameObject);
            m_usersGrid.Reposition();
            m_usersGrid.repositionNow = true;
            m_users.Remove(user);
        }
    }

    /// <summary>
    /// Dispatches contact events by message type; the event data must be an LGContactMessage.
    /// </summary>
    protected void onContactEvent(LGEvent e)
    {
        
        
        LGContactMessage data = e.m_data as LGContactMessage;
        
        if(data.m_type==LGContactMessage.typeOnline()) {
                addUsers();
            
        } else if(data.m_type==LGContactMessage.typeInfo()) {
            // The selection is saved before the rebuild and pressed again afterwards, so its
            // highlight and history come back.
            LGMUser us = selectedUser;
            addUsers();
            if(us!=null) {
                onUserShortPress(us);
            }
        }
        
        else if(data.m_type==LGContactMessage.typeOffline()) {
            // When the contact service goes offline, all contact and message cells are removed.
            clearUsers();
            clearMessages();
            
        } else if(data.m_type==LGContactMessage.typeUserOnline()) {
            LGVUser user = null;
            if (m_users.TryGetValue(data.m_sender, out user)) {
                // A shown user going online or offline fades their cell to full or half opacity
                // over 0.5 seconds.
                user.alphaTo(1, 0.5f, 0);
            }
        }
        
        else if(data.m_type==LGContactMessage.typeUserOffline()) {
            LGVUser user = null;
            if (m_users.TryGetValue(data.m_sender, out user)) {
                user.alphaTo(0.5f, 0.5f, 0);
            }
            
        }
        
        else if (data.m_type == LGContactMessage.typeUserIgnoreAdd())
        {
            
        }
        
        else if (data.m_type == LGContactMessage.typeUserIgnoreDel())
        {
            
        }
        
        else if (data.m_type == LGContactMessage.typeUserContactAdd())
        {
            
        }
        
        else if (data.m_type == LGContactMessage.typeUserContactChange())
        {
            
        }
        
        else if (data.m_type == LGContactMessage.typeUserContactDel())
        {
            // A removed contact loses its cell, and if it was the selected user its history is
            // cleared and the selection dropped.
            delUser(data.m_sender);
            if (selectedUser == data.m_sender){
                clearMessages();
                selectedUser = null;
            }
        }
        
        else if (data.m_type == LGContactMessage.typeUserMessage())
        {
            // A message from the selected user is marked read via receive and shown at once. A
            // message from another listed user, other than self, only lights that cell's Notify
            // badge.
            if(selectedUser == data.m_sender) {
                data.m_sender.m_notify = false;
                m_contact.receive(data.m_sender);
                addMessage(data);
            } else if (!data.m_sender.isSelf() && m_users.ContainsKey(data.m_sender)) {
                UISprite notify = m_users[data.m_sender].find<UISprite>("Notify");
                if (notify != null) {
                    notify.gameObject.SetActive(true);
                }
            }
        }
        
    }
    /// <summary>
    /// Before onStart has run, this only records that an update is needed. Afterwards it asks the
    /// contact service for info, if open_contact has set it, and resets both scroll views and
    /// layouts.
    /// </summary>
    public void UpdateContact() {
        if (!m_started) {
            m_needUpdate = true;
            return;
        }
        if(m_contact!=null) {
            m_contact.info();
        }
        m_historyScroll.ResetPosition();
        m_historyTable.Reposition();
        m_usersScroll.ResetPosition();
        m_usersGrid.Reposition();
    }
    
    /// <summary>
    /// Passes the parent widget's depth to setSubviewHeight, then binds to the application's
    /// contact service. It subscribes to the service's events only when the service reports open.
    /// </summary>
    public void open_contact(){
        setSubviewHeight(transform.parent.GetComponent<UIWidget>().depth);
        m_contact = LGApplication.app().contact();
        if (m_contact.isOpen()) {
            eventSign(m_contact.eventName(), onContactEvent);
        }
    }
    /// <summary>
    /// Preselects the user before opening, so the next user-list rebuild presses that user's cell.
    /// </summary>
    public void open_contact(LGMUser user){
        selectedUser = user;
        open_contact();
    }
    /// <summary>
    /// Looks up the history and users areas, their scroll views and layouts, and the input field.
    /// Every method that touches these fields needs this to have run.
    /// </summary>
    public override void onStart ()
    {
        base.onStart ();

        messages = new List<LGVContactMessage>();

        
        m_historyPlace = find<UIWidget>("History");
        m_historyScroll =  m_historyPlace.GetComponentInChildren<UIScrollView>();
        m_historyTable =  m_historyPlace.GetComponentInChildren<UITable>();
        
        m_usersPlace = find<UIWidget>("Users");
        m_usersGrid =  m_usersPlace.GetComponentInChildren<UIGrid>();
        m_usersScroll =  m_usersPlace.GetComponentInChildren<UIScrollView>();

        m_input = find<UIInput>("Input");
        
        
        m_historyPlace.ResetAndUpdateAnchors();
        m_input.defaultText = localizable("chat.Chat_place", "Type your message here");

        // Replays an UpdateContact that came in before the widgets were found.
        if (m_needUpdate) {
            UpdateContact();
        }
    }
}
