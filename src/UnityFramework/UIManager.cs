/*
 * Keeps one ordered list of open screens under a root object "UIRoot", created on first use, whose
 * last entry is the top screen that gets the back key and OnResume. Opening loads the prefab from
 * Resources or reuses the open instance; either way the list is re-sorted by layer and the
 * children's sibling order follows it. The root and its camera appear on the first call to Init,
 * UICamera or OpenUI. Destroyed screens drop out of the list whenever it is searched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Opens screens from their prefabs (UI/UI + the EUITYPE name) under the root object
    /// "UIRoot", keeps them stacked (dialogs above full screens, the loading overlay above all),
    /// and closes them.
    /// </summary>
    public class UIManager
    {
        private static UIManager _instance;

        public static UIManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UIManager();
                }
                return _instance;
            }
        }

        private UIRoot _root;
        /// <summary>
        /// Ordered bottom to top, first by Layer and then by the order the screens were shown in;
        /// the last entry is the top screen.
        /// </summary>
        private readonly List<UIBase> _screens = new List<UIBase>();

        public Vector2 UIRootSize
        {
            get { return UIRoot.UIRootSize; }
        }

        public IEnumerator Init()
        {
            Root();
            yield return null;
        }

        public Camera UICamera()
        {
            return Root().GetComponent<Camera>();
        }

        /// <summary>Loads the screen's prefab ahead, so that opening it later is at once.</summary>
        public void LoadUI(EUITYPE type)
        {
            Resources.Load<GameObject>("UI/UI" + type);
        }

        public void OpenUI(EUITYPE type, Callback<UIBase> loadDone = null)
        {
            UIIntent intent = new UIIntent(type);
            intent.LoadDoneCallback = loadDone;
            OpenUI(intent);
        }

        public void OpenUI(UIIntent intent)
        {
            UIBase ui = Find(intent.UIType);
            if (ui == null)
            {
                GameObject prefab = Resources.Load<GameObject>("UI/UI" + intent.UIType);
                if (prefab == null)
                {
                    Debug.LogError("UIManager: no prefab UI/UI" + intent.UIType);
                    return;
                }
                // A new screen is added and sorted into place before it gets OnCreate, then
                // OnVisible and its intent like a reopened one.
                GameObject go = Object.Instantiate(prefab, Root().transform);
                go.name = prefab.name;
                ui = go.GetComponent<UIBase>();
                ui.UIType = intent.UIType;
                _screens.Add(ui);
                Sort();
                ui.OnCreate();
            }
            else
            {
                // An open screen is not created again: it moves to the end of its layer and gets
                // no second OnCreate, but OnVisible and the intent run again.
                _screens.Remove(ui);
                _screens.Add(ui);
                Sort();
            }
            ui.OnVisible();
            ui.HandleIntent(intent);
            // Resources.Load is synchronous, so the callback runs before OpenUI returns.
            if (intent.LoadDoneCallback != null)
            {
                intent.LoadDoneCallback(ui);
            }
        }

        public void CloseUI(EUITYPE type)
        {
            CloseUI(Find(type));
        }

        public void CloseUI(UIBase ui)
        {
            if (ui == null || !_screens.Contains(ui))
            {
                return;
            }
            // This must be read before the removal. Only a closed top screen hands OnResume to the
            // new top, so closing a screen under a dialog resumes nothing.
            bool wasTop = Top() == ui;
            _screens.Remove(ui);
            ui.OnStop();
            Object.Destroy(ui.gameObject);
            UIBase top = Top();
            if (wasTop && top != null)
            {
                top.OnResume();
            }
        }

        /// <summary>The back key goes to the screen on top.</summary>
        internal void BackPressed()
        {
            UIBase top = Top();
            if (top != null)
            {
                top.OnBackPressed();
            }
        }

        private UIBase Find(EUITYPE type)
        {
            // In Unity a destroyed screen compares equal to null, so such entries are pruned
            // before each lookup.
            _screens.RemoveAll(s => s == null);
            return _screens.Find(s => s.UIType == type);
        }

        private UIBase Top()
        {
            _screens.RemoveAll(s => s == null);
            return _screens.Count == 0 ? null : _screens[_screens.Count - 1];
        }

        private UIRoot Root()
        {
            if (_root == null)
            {
                // A missing or destroyed root took its child screens with it, so the list is
                // emptied before a new root with a camera is built.
                _screens.Clear();
                GameObject go = new GameObject("UIRoot");
                go.AddComponent<Camera>();
                _root = go.AddComponent<UIRoot>();
            }
            return _root;
        }

        /// <summary>Orders the screens by layer, keeping the order they were shown in within a layer.</summary>
        private void Sort()
        {
            List<UIBase> sorted = new List<UIBase>(_screens);
            // List.Sort is not stable, so screens on the same layer fall back to their old index.
            // Example: [TipWindow, MainMenu] becomes [MainMenu, TipWindow], so TipWindow (layer 2)
            // stays on top.
            sorted.Sort((a, b) => Layer(a.UIType) != Layer(b.UIType) ? Layer(a.UIType) - Layer(b.UIType) : _screens.IndexOf(a) - _screens.IndexOf(b));
            _screens.Clear();
            _screens.AddRange(sorted);
            foreach (UIBase ui in _screens)
            {
                // Sibling order under the root follows the list, bottom screen first.
                ui.transform.SetAsLastSibling();
            }
        }

        private static int Layer(EUITYPE type)
        {
            // 3 is the loading overlay, 2 the dialogs, 1 the game-loading and resource-update
            // screens, and 0 every other screen.
            switch (type)
            {
                case EUITYPE.LoadingSimple:
                    return 3;
                case EUITYPE.TipWindow:
                case EUITYPE.ExperienceActivate:
                case EUITYPE.UpgradeDialog:
                case EUITYPE.ParentLock:
                case EUITYPE.Rest:
                case EUITYPE.TeenagerLock:
                    return 2;
                case EUITYPE.LoadingGame:
                case EUITYPE.UpdateRes:
                    return 1;
                default:
                    return 0;
            }
        }
    }
}
