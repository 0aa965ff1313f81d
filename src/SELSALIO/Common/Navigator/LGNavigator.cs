/*
 * Keeps the stack of screens as a list whose tail is the top, each screen loaded from a prefab
 * under the UI root's "Common" panel. Pushing calls init on a scene, and activating calls leave on
 * the previous current scene. Forward and back slides are started by setting fields on a scene and
 * advanced each tick in onUpdate, which hides the covered scene or destroys the tail when a slide
 * ends. onCreate pushes the startup scene and forwards session and application sleep/wake events
 * to the current scene. onUpdate routes Escape presses to text input, wait overlays, the modal
 * manager, a double-tap handler, the current scene, or quitting.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SELSALIO.Common.Navigator
{
    public class LGNavigator : LGObjectUpdate
    {
        /// <summary>
        /// Index 0 is the bottom of the stack; the last entry is the scene on top.
        /// </summary>
        List<LGNavigatorScene> m_scenes;
        UnityEngine.GameObject m_root;
        public bool animOver;
        /// <summary>
        /// LGCommon.now() value of the previous Escape press that reached the handler, compared
        /// against 500 to detect a double tap.
        /// </summary>
        private long m_backTapTime;
        protected UnityEngine.GameObject m_commonPanel;
        /// <summary>
        /// Receives the forwarded sleep/wake events and back presses; only the sceneActive methods
        /// assign it.
        /// </summary>
        LGNavigatorScene currentscene;

        /// <summary>
        /// Recomputed every tick in onUpdate; false while any scene is mid-slide.
        /// </summary>
        public bool noAnimPlaying = true;

        public LGNavigator()
        {
            m_uniqueName = "navigator";
            m_root = LGApplication.root().gameObject.GetComponentInParent<UIRoot>().gameObject;
            m_scenes = new List<LGNavigatorScene>();
            // NGUI redirects every widget that uses an atlas to that atlas's replacement, so these
            // lines swap in the skin atlases from LGApplication's path getters before any scene
            // loads.
            Resources.Load<GameObject>("Skins/common_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToAtlas()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/common2_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToAtlas2()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/common3_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToAtlas3()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/common_bg_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToBgAtlas()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/common_slice_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToSliceAtlas()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/nardi_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToNardiAtlas()).GetComponent<UIAtlas>();
            Resources.Load<GameObject>("Skins/game_atlas").GetComponent<UIAtlas>().replacement = Resources.Load<GameObject>(LGApplication.getPathToGameAtlas()).GetComponent<UIAtlas>();
        }

        /// <summary>
        /// These forwarders need currentscene to be set, which onCreate does before subscribing
        /// them.
        /// </summary>
        protected void onWake(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.wake();
        }
        protected void onSleep(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.sleep();
        }
        protected void onWakeTry(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.wakeTry();
        }
        protected void onSleepTry(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.sleepTry();
        }
        protected void onAppWake(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.appWake();
        }
        protected void onAppSleep(SELSALIO.Common.Events.LGEvent e)
        {
            currentscene.appSleep();
        }

        protected override bool onCreate()
        {
            // Must be found before sceneLoad, which parents every scene under this panel.
            m_commonPanel = m_root.transform.FindChild("Common").gameObject;

            // The startup scene stays at index 0 and is counted by onUpdate's Escape handling.
            LGNavigatorScene sc = sceneLoad("LGSAppLoad");
            LGApplication.app().navigator().scenePushTail(sc);
            LGApplication.app().navigator().sceneActiveTail();

            start(10, 10);

            eventSign(SELSALIO.Session.LGSession.eventSleep, onSleep);
            eventSign(SELSALIO.Session.LGSession.eventWake, onWake);
            eventSign(SELSALIO.Session.LGSession.eventSleepTry, onSleepTry);
            eventSign(SELSALIO.Session.LGSession.eventWakeTry, onWakeTry);

            eventSign(LGApplication.eventSleep, onAppSleep);
            eventSign(LGApplication.eventWake, onAppWake);
            return true;
        }

        protected override void onDestroy()
        {
            stop();
        }



        /// <summary>
        /// Activates the scene below the top and slides the top out to the right; onUpdate destroys
        /// it when the slide ends. Does nothing with one scene or none.
        /// </summary>
        public void sceneBack()
        {
            if (sceneCount() > 1)
            {
                sceneActiveAt((sceneCount() - 2));
                sceneanimateback(sceneTail());
            }
        }

        /// <summary>
        /// The pop calls the scene's destroy, then sceneDestroy removes its GameObject.
        /// </summary>
        public void sceneKillTail()
        {
            sceneDestroy(scenePopTail());
        }

        public void sceneHide(LGNavigatorScene scene)
        {
            if (scene)
                scene.hide();
            else
                LGApplication.log("<color=red>LGNavigator","sceneHide no scene</color>");
        }

        /// <summary>
        /// Same depth renumbering as the modal manager, under the Common panel, so each newly
        /// loaded scene draws above the ones before it.
        /// </summary>
        protected void resetPanelsHeigth()
        {
            UIPanel[] list = m_commonPanel.GetComponentsInChildren<UIPanel>(true);
            int d = m_commonPanel.GetComponent<UIPanel>().depth + 1;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].transform.IsChildOf(m_commonPanel.transform) && list[i].gameObject != m_commonPanel)
                {
                    list[i].depth = d++;
                }
            }
        }

        public void sceneHidePrevious()
        {
            if (sceneCount() > 1)
                sceneAt(sceneCount() - 2).hide();
        }



        /// <summary>
        /// Instantiates the prefab under the Common panel and renames the instance root to name.
        /// </summary>
        public LGNavigatorScene sceneLoad(string name)
        {
            UnityEngine.Object scenePref = Resources.Load(LGApplication.getPathToPrefab(name));
            GameObject sceneObj = NGUITools.AddChild(m_commonPanel, (GameObject)scenePref);
            sceneObj.name = name;
            resetPanelsHeigth();
            return sceneObj.GetComponentInChildren<LGNavigatorScene>();
        }
        public LGNavigatorScene sceneLoad(string name, object context)
        {
            UnityEngine.Object scenePref = Resources.Load(LGApplication.getPathToPrefab(name));
            GameObject sceneObj = NGUITools.AddChild(m_commonPanel, (GameObject)scenePref);
            sceneObj.name = name;
            LGNavigatorScene sceneScript = sceneObj.GetComponentInChildren<LGNavigatorScene>();
            // Context is stored before the scene is pushed, so it is already set when init runs.
            sceneScript.m_context = context;
            resetPanelsHeigth();
            return sceneScript;
        }

        public void sceneDestroy(LGNavigatorScene scene)
        {

            NGUITools.Destroy(scene.gameObject);
        }

        /// <summary>
        /// Starts a slide from x = app width to 0 and sets lvlstart so onUpdate moves it;
        /// willAppear is called now and didAppear when it arrives.
        /// </summary>
        protected void sceneanimateforw(LGNavigatorScene sc)
        {
            sc.initPosition = LGApplication.app().width();
            sc.transToX = 0;
            sc.lvlstart = true;
            sc.willAppear();
            LGVObject o = sc.gameObject.GetComponent<LGVObject>();
            if (o != null)
            {
                o.setSubviewHeight(0);
            }
        }

        /// <summary>
        /// Slides from 0 to app width; when the slide ends, onUpdate removes the tail with
        /// sceneKillTail and calls didDisappear.
        /// </summary>
        public void sceneanimateback(LGNavigatorScene sc)
        {
            sc.initPosition = 0;
            sc.transToX = LGApplication.app().width();
            sc.lvlleave = true;
            sc.willDisappear();
        }







        /// <summary>
        /// Loads, pushes and activates with no slide; the previous scene is not hidden here.
        /// </summary>
        public LGNavigatorScene sceneLoadWithoutAnim(string name)
        {
            LGNavigatorScene sc = LGApplication.app().navigator().sceneLoad(name);
            LGApplication.app().navigator().scenePushTail(sc);
            LGApplication.app().navigator().sceneActiveTail();

            return sc;
        }

        public LGNavigatorScene sceneLoadWithoutAnim(string name, object context)
        {
            LGNavigatorScene sc = LGApplication.app().navigator().sceneLoad(name, context);
            LGApplication.app().navigator().scenePushTail(sc);
            LGApplication.app().navigator().sceneActiveTail();

            return sc;
        }

        /// <summary>
        /// Pushes and activates first, then starts the slide on the new tail; onUpdate hides the
        /// scene below only when the slide finishes.
        /// </summary>
        public LGNavigatorScene sceneLoadWithAnimForw(string name)
        {
            LGNavigatorScene sc = sceneLoadWithoutAnim(name);

            LGApplication.app().navigator().sceneanimateforw(LGApplication.app().navigator().sceneTail());
            return sc;
        }
        public LGNavigatorScene sceneLoadWithAnimForw(string name, object context)
        {
            LGNavigatorScene sc = sceneLoadWithoutAnim(name, context);

            LGApplication.app().navigator().sceneanimateforw(LGApplication.app().navigator().sceneTail());
            return sc;
        }

        public int IndexOfScene(LGNavigatorScene sc)
        {
            return m_scenes.IndexOf(sc);
        }

        /// <summary>
        /// Rebuilds the stack from a slash-separated path. One segment loads that scene with a
        /// forward slide. With two or more, the lobby is made the top. With three or more, LGSQuick
        /// is pushed with a room built from segments 1 and 2. With four or more, LGSGame is pushed
        /// with the whole path. Then the tail is activated; e.g. "A/B/C/D" gives the lobby, then
        /// LGSQuick with room "B.C", then LGSGame with "A/B/C/D".
        /// </summary>
        public void location(string path)
        {
            string[] s = path.Split('/');
            if (s.Length == 1)
            {
                sceneLoadWithAnimForw(s[0]);
            }
            // Skipped when the top is already the lobby; beyond the one-segment case the first
            // segment is not used.
            if (s.Length > 1 && sceneAt(sceneCount() - 1).name.ToLower() != "lgslobby")
            {
                LGNavigatorScene sc = null;
                int scInd = -1;
                // The search starts below the top, since the top was just checked.
                for (int i = m_scenes.Count - 2; i >= 0; i--)
                {
                    sc = m_scenes[i];
                    if (sc.name.ToLower() == "lgslobby")
                    {
                        scInd = i;
                        break;
                    }
                }
                if (scInd >= 0)
                {
                    for (int i = m_scenes.Count - 1; i > scInd; i--)
                    {
                        LGNavigatorScene sc2 = m_scenes[i];
                        // Each scene above the lobby gets both disappear callbacks and is
                        // destroyed, with no slide.
                        sc2.willDisappear();
                        sc2.didDisappear();
                        sceneDestroy(scenePopAt(i));
                    }
                }
                else
                {
                    // With no lobby in the stack, one is pushed on top and nothing is removed.
                    LGNavigatorScene sc2 = LGApplication.app().navigator().sceneLoad("LGSLobby");
                    LGApplication.app().navigator().scenePushTail(sc2);
                }
            }
            if (s.Length > 2)
            {
                LGNavigatorScene sc = LGApplication.app().navigator().sceneLoad("LGSQuick", new SELSALIO.Models.LGMRoom(s[1] + "." + s[2]));
                LGApplication.app().navigator().scenePushTail(sc);

            }
            if (s.Length > 3)
            {
                LGNavigatorScene sc = LGApplication.app().navigator().sceneLoad("LGSGame", path);
                LGApplication.app().navigator().scenePushTail(sc);
            }
            LGApplication.app().navigator().sceneActiveTail();
        }

        /// <summary>
        /// Back is allowed only when no slide is running and the application's back-button lock is
        /// off; the modal manager sets that lock while dialogs or wait overlays are open.
        /// </summary>
        public bool canDoBack()
        {
            return noAnimPlaying && !LGApplication.app().isBackButtonLock();
        }
        protected override void onUpdate(long now)
        {
            noAnimPlaying = true;
            int animc = 0;
            for (int i = 0; i < sceneCount(); i++)
            {
                LGNavigatorScene sc = m_scenes[i];
                if (sc.m_wasCreate)
                {
                    if (sc.lvlstart || sc.lvlleave)
                    {

                        animc++;


                        // The step is frame time capped at 0.033 s, times 10: about 0.167 at 60
                        // fps, while a slow 0.1 s frame still gives only 0.33. A result of 1 means
                        // an enter slide finished, and 2 means a leave slide finished.
                        int sd = sc.changePosition(Mathf.Min(Time.deltaTime, 0.033f) * 10);
                        if (sd == 1)
                        {
                            // The scene below is hidden only once the new one fully covers it.
                            sceneHide(sceneAt(i - 1));
                            sc.lvlstart = false;
                            sc.didAppear();
                            animc -= 1;
                        }
                        else if (sd == 2)
                        {
                            // Removes whichever scene is currently the tail, then clears the flag
                            // on sc.
                            sceneKillTail();
                            sc.lvlleave = false;
                            sc.didDisappear();
                            animc -= 1;
                        }
                    }
                }
            }

            // Any slide still running blocks Escape handling this tick.
            if (animc > 0)
                noAnimPlaying = false;

            if (noAnimPlaying && Input.GetKeyDown(KeyCode.Escape))
            {
                long nowNow = LGCommon.now();
                // A focused text input keeps the Escape press, though the press still updates
                // m_backTapTime below.
                if (UIInput.selection != null){
                }
                else if (LGApplication.app().modalmanager().isModalWaitShow())
                {
                    // While a wait overlay is up, only a second press within 500 quits; a single
                    // press does nothing.
                    if (nowNow - m_backTapTime < 500)
                    {
                        Application.Quit();
                    }
                }
                else if (LGApplication.app().modalmanager().isModalShow(typeof(SELSALIO.Common.Modal.LGVModal)))
                {
                    // Every open entry is an LGVModal, so the check above is true whenever any
                    // modal is open; the newest one gets the press.
                    LGApplication.app().modalmanager().modal(LGApplication.app().modalmanager().modalCount()-1).onHardBackButtonPress();
                }
                else if (nowNow - m_backTapTime < 500)
                {
                    // A second press within 500 of the previous one goes to the double-tap
                    // handler.
                    currentscene.onDoubleHardBackButtonPress();
                }
                else if (sceneCount() > 2)
                {
                    // A single press goes to the current scene only above the startup scene and
                    // one more; with two or fewer scenes it quits instead.
                    currentscene.onHardBackButtonPress();
                }
				else
				{
					Application.Quit();
				}
                // Recorded for every press that reached this block, whichever branch ran.
                m_backTapTime = nowNow;
            }

        }



        /// <summary>
        /// Each push calls init with this navigator and returns the new index, or -1 when scene is
        /// null or destroyed.
        /// </summary>
        public int scenePushHead(LGNavigatorScene scene)
        {
            if (scene)
            {
                m_scenes.Insert(0, scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            else
                return -1;
        }

        public int scenePushTail(LGNavigatorScene scene)
        {
            if (scene)
            {
                m_scenes.Add(scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            else
                return -1;
        }

        public int scenePushAt(LGNavigatorScene scene, int i)
        {
            if (scene){
                m_scenes.Insert(i, scene);
                scene.init(this);
                return m_scenes.IndexOf(scene);
            }
            return -1;
        }

        /// <summary>
        /// Removes the scene from the list before calling its destroy; the GameObject stays until
        /// sceneDestroy.
        /// </summary>
        public LGNavigatorScene scenePopHead()
        {
            LGNavigatorScene sc = sceneHead();
            if (sc)
            {
                m_scenes.RemoveAt(0);

                sc.destroy();

                return sc;
            }
            else
                return null;
        }

        /// <summary>
        /// Calls destroy before removing the entry, the opposite order to scenePopHead.
        /// </summary>
        public LGNavigatorScene scenePopTail()
        {
            LGNavigatorScene sc = sceneTail();
            if (sc)
            {
                sc.destroy();

                m_scenes.RemoveAt(sceneCount() - 1);

                return sc;
            }
            else
                return null;
        }

        public LGNavigatorScene scenePopAt(int i)
        {
            LGNavigatorScene sc = sceneAt(i);
            if (sc)
            {
                sc.destroy();
                m_scenes.RemoveAt(i);
                return sc;
            }
            else
                return null;
        }



        /// <summary>
        /// Finds the topmost scene whose name matches any entry, ignoring case, then pops every
        /// scene strictly between it and the top with disappear callbacks but no slide. The top
        /// itself is kept for sceneBack to slide out.
        /// </summary>
        protected LGNavigatorScene scenePopToPart(string[] name)
        {

            int scInd = -1;
            LGNavigatorScene sc = null;
            for (int i = m_scenes.Count - 1; i >= 0; i--)
            {
                sc = m_scenes[i];
                bool found = false;
                for (int j = 0; j < name.Length; j++)
                {
                    if (sc.name.ToLower() == name[j].ToLower())
                    {
                        scInd = i;
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
            }
            if (scInd < 0)
                return null;

            // Starting at Count - 2 keeps the tail; when the match is just below the tail nothing
            // is removed.
            for (int i = m_scenes.Count - 2; i > scInd; i--)
            {
                LGNavigatorScene sc2 = m_scenes[i];
                sc2.willDisappear();
                sc2.didDisappear();
                sceneDestroy(scenePopAt(i));
            }

            return sc;
        }
        protected LGNavigatorScene scenePopToPart(string name)
        {
            int scInd = -1;
            string lcname = name.ToLower();
            LGNavigatorScene sc = null;
            for (int i = m_scenes.Count - 1; i >= 0; i--)
            {
                sc = m_scenes[i];
                if (sc.name.ToLower() == lcname)
                {
                    scInd = i;
                    break;
                }
            }
            if (scInd < 0)
                return null;

            for (int i = m_scenes.Count - 2; i > scInd; i--)
            {
                LGNavigatorScene sc2 = m_scenes[i];
                sc2.willDisappear();
                sc2.didDisappear();
                sceneDestroy(scenePopAt(i));
            }

            return sc;
        }

        /// <summary>
        /// With the middle scenes gone, the target sits directly below the top, so sceneBack
        /// activates it and slides the top away.
        /// </summary>
        public LGNavigatorScene scenePopTo(string[] name)
        {
            LGNavigatorScene sc = scenePopToPart(name);
            sceneBack();
            return sc;
        }

        public LGNavigatorScene scenePopTo(string name)
        {
            LGNavigatorScene sc = scenePopToPart(name);
            sceneBack();
            return sc;
        }
        /// <summary>
        /// name2 is pushed first, so it becomes the tail that scenePopToPart keeps while clearing
        /// the scenes between it and name.
        /// </summary>
        public LGNavigatorScene scenePopToAndPush(string name, string name2)
        {
            LGNavigatorScene sc = sceneLoadWithAnimForw(name2);
            scenePopToPart(name);
            return sc;
        }

        public LGNavigatorScene scenePopToAndPush(string name, string name2, object context)
        {
            LGNavigatorScene sc = sceneLoadWithAnimForw(name2, context);
            scenePopToPart(name);
            return sc;
        }

        public LGNavigatorScene scenePopToAndPush(string[] name, string name2)
        {
            LGNavigatorScene sc = sceneLoadWithAnimForw(name2);
            scenePopToPart(name);
            return sc;
        }

        public LGNavigatorScene scenePopToAndPush(string[] name, string name2, object context)
        {
            LGNavigatorScene sc = sceneLoadWithAnimForw(name2,context);
            scenePopToPart(name);
            return sc;
        }

        public int sceneCount()
        {
            return m_scenes.Count;
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public LGNavigatorScene sceneAt(int i)
        {
            if (i >= 0 && i < sceneCount())
            {
                return m_scenes[i];
            }
            return null;
        }

        public LGNavigatorScene sceneHead()
        {
            if (sceneCount() > 0)
            {
                return m_scenes[0];
            }
            return null;
        }

        public LGNavigatorScene sceneTail()
        {
            if (sceneCount() > 0)
            {
                return m_scenes[sceneCount() - 1];
            }
            return null;
        }



        /// <summary>
        /// Unhides the bottom scene, calls leave on the current one, makes the bottom scene current
        /// and calls enter only if it has not entered before.
        /// </summary>
        public LGNavigatorScene sceneActiveHead()
        {
            LGNavigatorScene sc = sceneHead();
            if (sc)
            {

                sc.unHide();
                if (currentscene != null)
                {
                    currentscene.leave();
                }

                currentscene = sc;
                if (!sc.m_wasEnter)
                {
                    sc.enter();
                }

                return sc;
            }
            else
                return null;
        }
        /// <summary>
        /// Unhides the top scene, calls leave on the previous current scene and makes the top
        /// current, calling enter only if it has not entered before.
        /// </summary>
        public LGNavigatorScene sceneActiveTail()
        {
            LGNavigatorScene sc = sceneTail();
            if (sc)
            {

                sc.unHide();
                if (currentscene != null)
                {
                    currentscene.leave();
                }

                currentscene = sc;
                if (!sc.m_wasEnter)
                {
                    sc.enter();
                }
            }

            return sc;
        }
        public LGNavigatorScene sceneActiveAt(int i)
        {
            LGNavigatorScene sc = sceneAt(i);
            if (sc)
            {

                sc.unHide();
                if (currentscene != null)
                {
                    currentscene.leave();
                }

                currentscene = sc;
                if (!sc.m_wasEnter)
                {
                    sc.enter();
                }

                return sc;
            }
            else
                return null;
        }
    }
}
