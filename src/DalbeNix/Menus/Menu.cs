/*
 * Runs one Unity UI menu through a five-value lifecycle, showing and hiding it through
 * MenuManager.Instance.memory and optional Transition objects. Initialize moves the state out of
 * NotInit, makes sure a Body exists, fills in default transitions, then calls Show or Hide. Each
 * show or hide sets the in-progress state (Show or Hide) and hands a completion callback to the
 * manager's memory, which sets Shown or Hidden and restores the CanvasGroup flags. It then fires
 * the start event and plays a transition whose completion fires the end event. The invisible-mode
 * flag and the one-shot _onHide callback are shared state that hiding clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ketchapp.Utilities;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Transitions;
using DalbeNix.Menus.Utils;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DalbeNix.Menus
{
    /// <summary>
    /// The Canvas requirement backs the cached canvas accessor used by RenderMode, Renderer and
    /// OnEnable.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(GraphicRaycaster))]
    public class Menu : MonoBehaviour
    {
        /// <summary>
        /// Hidden and Shown are settled states, and Hide and Show mean a change is under way.
        /// NotInit holds until Initialize runs, and the show methods return at once while it holds.
        /// </summary>
        public enum States
        {
            NotInit = 0,
            Hidden = 1,
            Hide = 2,
            Shown = 3,
            Show = 4,
        }

        /// <summary>
        /// Taken from the runtime type, so every instance of the same subclass shares one ID; Name
        /// returns the same value.
        /// </summary>
        public string ID => GetType().Name;
        /// <summary>
        /// Bit mask read by TagsList; it is handed to memory.AddTags when a show starts and memory
        /// does not yet count this menu as shown.
        /// </summary>
        public int Tags;

        protected States state = States.NotInit;

        public Basics basics = new Basics();

        [Serializable]
        public class Basics
        {
            public MenuManager.EMenuInstanceMode InstanceMode;
            public Transition TransitionIn;
            public Transition TransitionOut;
            public bool ShowAtStart;
            /// <summary>
            /// Created with AddComponent whenever a path finds it missing; only Initialize creates
            /// it with instantiateContent set to true.
            /// </summary>
            [HideInInspector, SerializeField] public Body Body;
            [HideInInspector, SerializeField] public CanvasGroup OverrideCanvasGroup;
        }

        /// <summary>
        /// Mirrors whether this menu was added to memory's invisible list; both hide paths reset it
        /// and remove the entry.
        /// </summary>
        private bool invisibleMode = false;

        private MenuVisibility _menuVisibility;

        //This share the same order as the ENUM Master.Tags
        private static IEnumerable GetTagsAndIndex =>
            new ValueDropdownList<uint>()
            {
                { "Always Shown", (uint)Master.Tags.AlwaysShown },
                { "Banner", (uint)Master.Tags.Banner },
                { "Loot", (uint)Master.Tags.Loot },
                { "Rotate", (uint)Master.Tags.Rotate },
                { "Skip", (uint)Master.Tags.Skip },
            };

        [SerializeField]
        public Events events = new Events();

        [Serializable]
        public class Events
        {
            public UnityEvent OnShowStart;
            public UnityEvent OnShowEnd;
            public UnityEvent OnHideStart;
            public UnityEvent OnHideEnd;
        }

        /// <summary>
        /// Set only by Show(Action onHide), then invoked and cleared the next time a hide
        /// completes.
        /// </summary>
        private Action _onHide;

        #region Accessors
        public States State => state;

        public bool IsDisplayed => (state == States.Shown || state == States.Show);

        public bool IsShownOrAlmost => (state == States.Shown || state == States.Show);

        /// <summary>
        /// A hide still under way counts as almost hidden, just as a running show counts as
        /// displayed.
        /// </summary>
        public bool IsHiddenOrAlmost => (state == States.Hidden || state == States.Hide);

        public string Name => ID;
        public MenuManager.EMenuInstanceMode InstanceMode => basics.InstanceMode;
        public bool UseScreenSpace => RenderMode == RenderMode.ScreenSpaceCamera;
        public bool IsOpen => state == States.Shown;
        public bool IsOpening => state == States.Show;
        public bool IsClosing => state == States.Hide;
        public bool InInvisibleMode => InvisibleMode;

        /// <summary>
        /// The names, from the loaded MenuTags, of the bits set in Tags.
        /// </summary>
        public List<string> TagsList => MasksUtility.MaskIndexes(Tags).ConvertAll(i => MenuTags.Instance.Tags[i]);

        public bool InvisibleMode
        {
            get => invisibleMode;
            set
            {
                // Ignored unless the state is Show or Shown, so setting true on a hidden menu
                // leaves both the flag and memory untouched.
                if (IsDisplayed == false)
                    return;

                // Memory is updated only on an actual change, so setting true twice adds this menu
                // to the invisible list once.
                if (InvisibleMode != value)
                {
                    invisibleMode = value;

                    if (value)
                        MenuManager.Instance.memory.AddInvisible(this);
                    else
                        MenuManager.Instance.memory.RemoveInvisible(this);
                }
            }
        }

        /// <summary>
        /// Looked up once and cached; it stays null when no MenuVisibility is attached, which both
        /// hide paths check.
        /// </summary>
        protected MenuVisibility GetMenuVisibility => _menuVisibility ?? (_menuVisibility = GetComponent<MenuVisibility>());

        public bool InInvisibleList
        {
            get
            {
                var invisibleMenus = MenuManager.Instance.memory.GetAllInvisibleMenus();
                bool isContained = false;

                // Compares by reference and keeps scanning after a match; the result is true when
                // any entry is this menu.
                foreach (var invisibleMenu in invisibleMenus)
                {
                    if (invisibleMenu == this)
                        isContained = true;
                }

                return isContained;
            }
        }

        protected Canvas canvas => m_canvas ?? (m_canvas = GetComponent<Canvas>());
        private Canvas m_canvas;

        public RenderMode RenderMode => canvas.renderMode;

        public Canvas Renderer => canvas;

        /// <summary>
        /// Depends on basics.Body being assigned, which Initialize guarantees.
        /// </summary>
        protected UiCollect uiCollect => basics.Body.Get<UiCollect>();

        #endregion

        #region Animations hooks
        protected virtual void OnShowStart()
        {
            events.OnShowStart?.Invoke();
        }

        protected virtual void OnShowEnd() => events.OnShowEnd?.Invoke();

        protected virtual void OnHideStart() => events.OnHideStart?.Invoke();

        /// <summary>
        /// The GameObject is deactivated before the event fires, so OnHideEnd listeners run on an
        /// inactive menu.
        /// </summary>
        protected virtual void OnHideEnd()
        {
            gameObject.SetActive(false);
            events.OnHideEnd?.Invoke();
        }
        #endregion

        #region Inits

        public virtual void Initialize()
        {
            // Hide is the one state both Show and Hide below accept.
            state = States.Hide;

            // ReferenceEquals bypasses UnityEngine.Object's overloaded equality, so only a truly
            // unassigned field creates a Body here. A reference to a destroyed Body is instead
            // replaced by the later == null checks in Show and Hide.
            if (ReferenceEquals(basics.Body, null))
            {
                basics.Body = gameObject.AddComponent<Body>();

                basics.Body.Init(overrideCanvasGroup:basics.OverrideCanvasGroup, instantiateContent:true);
            }

            // A menu without its own transitions plays the manager's defaults.
            if (basics.TransitionIn == null) basics.TransitionIn = MenuManager.Instance.DefaultTransitionIn;
            if (basics.TransitionOut == null) basics.TransitionOut = MenuManager.Instance.DefaultTransitionOut;

            // Initialize always ends with Show or Hide.
            if (basics.ShowAtStart)
                Show();
            else
                Hide();
        }

        protected virtual void OnEnable()
        {
            if (canvas == null)
            {
                Debug.LogErrorFormat(gameObject, "<b>{0}</b> has <b>no Canvas</b> component on it!", name);
                return;
            }

            // Managed menus return here and keep whatever camera their canvas already has.
            if (basics.InstanceMode == MenuManager.EMenuInstanceMode.Managed)
            {
                return;
            }

            // Each enable of an unmanaged WorldSpace or ScreenSpaceCamera canvas points it at
            // Camera.main.
            if (canvas.renderMode == RenderMode.WorldSpace || canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                canvas.worldCamera = Camera.main;
            }
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Destroys the menu once its running show or hide has ended.
        /// </summary>
        public IEnumerator WaitBeforeDestruction()
        {
            // Polls once per frame while the state is Show or Hide. A menu already Shown, Hidden
            // or NotInit is destroyed on the first step, and the method must be run as a
            // coroutine.
            while (IsOpening || IsClosing)
                yield return null;

            Destroy(gameObject);
        }

        #endregion

        #region Show
        /// <summary>
        /// Show the menu without any animation
        /// </summary>
        public void ShowImmediately(Action callback = null, bool closeShownMenus = false)
        {
            // Debug.Assert only logs, so a second call on a Shown menu still goes on past this
            // check.
            Debug.Assert(state == States.NotInit || state == States.Hidden || state == States.Hide, "Can't Show Menu " + ID + " because it is already " + state, this);

            // A menu that has not been initialized is left untouched without any message beyond
            // the assert.
            if (state == States.NotInit)
                return;

            state = States.Show;

            // Reshowing a menu that memory already tracks as shown does not add its tags a second
            // time.
            if (MenuManager.Instance.memory.IsMenuShown(this) == false)
                MenuManager.Instance.memory.AddTags(Tags);

            MenuManager.Instance.memory.Show(this, OnShown);
            OnShowStart();

            // Forces full visibility without a transition: alpha 1, scale 1 and input enabled. It
            // then sets Shown, runs the caller's callback and fires OnShowEnd.
            void OnShown()
            {
                if (basics.Body == null)
                {
                    basics.Body = gameObject.AddComponent<Body>();

                    basics.Body.Init(overrideCanvasGroup:basics.OverrideCanvasGroup, instantiateContent:false);
                }

                MenuManager.Instance.BlockInput(false);
                basics.Body.CanvasGroup.alpha = 1f;
                basics.Body.CanvasGroup.interactable = true;
                basics.Body.CanvasGroup.blocksRaycasts = true;
                basics.Body.RectTransform.localScale = Vector3.one;

                state = States.Shown;

                callback?.Invoke();
                OnShowEnd();
            }
        }

        /// <summary>
        /// Show the menu with the Transition Property
        /// </summary>
        public void Show() => Show(null, true);

        /// <summary>
        /// The menu shows with no completion callback and its own TransitionIn; onHide waits for
        /// the next completed hide.
        /// </summary>
        public void Show(Action onHide)
        {
            _onHide = onHide;
            Show(null, false, null);
        }

        public void Show(bool autoBlock) => Show(null, true, null, autoBlock);

        /// <summary>
        /// Show the menu with the Transition Property
        /// </summary>
        public void Show(Action callback, bool closeShownMenus = false, Transition transition = null, bool autoBlock = true)
        {
            Debug.Assert(state == States.NotInit || state == States.Hidden || state == States.Hide, "Can't Show Menu " + ID + " because it is already " + state, this);

            if (state == States.NotInit)
                return;

            state = States.Show;

            if (MenuManager.Instance.memory.IsMenuShown(this) == false)
                MenuManager.Instance.memory.AddTags(Tags);

            if (basics.Body == null)
            {
                basics.Body = gameObject.AddComponent<Body>();

                basics.Body.Init(overrideCanvasGroup:basics.OverrideCanvasGroup, instantiateContent:false);
            }

            MenuManager.Instance.memory.Show(this, OnShown);
            OnShowStart();

            // An explicit transition wins over basics.TransitionIn, which Initialize fills from
            // the manager defaults. When both are null the method stops here and OnShowEnd is not
            // fired by this show.
            if ((transition != null ? transition : basics.TransitionIn) == null) return;

            (transition != null ? transition : basics.TransitionIn).Play(this, () => { OnShowEnd(); });

            // Leaves alpha and scale to the transition and does not fire OnShowEnd, which comes
            // from the transition's own completion.
            void OnShown()
            {
                MenuManager.Instance.BlockInput(false);

                basics.Body.CanvasGroup.interactable = true;
                basics.Body.CanvasGroup.blocksRaycasts = true;

                state = States.Shown;

                callback?.Invoke();
            }
        }
#endregion

#region Hide
        /// <summary>
        /// Hide the menu immediately without any animation
        /// </summary>
        public void HideImmediately(Action callback = null)
        {
            // This also accepts a hide already under way and has no NotInit early return, unlike
            // the show methods.
            Debug.Assert(state == States.Shown || state == States.Show || state == States.Hide, "Can't Hide Menu " + ID + " because it is already " + state, this);
            state = States.Hide;

            MenuManager.Instance.memory.Hide(this, (() =>
            {
                // The completion forces alpha 0 and scale zero, sets Hidden and resets invisible
                // mode and MenuVisibility. It then runs the caller's callback followed by the
                // one-shot _onHide.
                if (basics.Body == null)
                {
                    basics.Body = gameObject.AddComponent<Body>();

                    basics.Body.Init(overrideCanvasGroup:basics.OverrideCanvasGroup, instantiateContent:false);
                }

                MenuManager.Instance.BlockInput(false);
                basics.Body.CanvasGroup.alpha = 0f;
                basics.Body.CanvasGroup.interactable = false;
                basics.Body.CanvasGroup.blocksRaycasts = false;

                state = States.Hidden;

                basics.Body.RectTransform.localScale = Vector3.zero;

                if (invisibleMode)
                {
                    invisibleMode = false;
                    MenuManager.Instance.memory.RemoveInvisible(this);
                }

                if (GetMenuVisibility != null) GetMenuVisibility.BackToOrigin();

                callback?.Invoke();
                _onHide?.Invoke();
                // Clearing after the call means an onHide passed to Show(Action) runs once, on the
                // first completed hide.
                _onHide = null;
            }));
        }

        /// <summary>
        /// Hide the menu with the Transition Property
        /// </summary>
        public void Hide() => Hide(null);

        public void Hide(bool autoBlock) => Hide(null, null, autoBlock);

        /// <summary>
        /// Hide the menu with the Transition Property
        /// </summary>
        public void Hide(Action callback, Transition transition = null, bool autoBlock = true)
        {
            Debug.Assert(state == States.Shown || state == States.Show || state == States.Hide, "Can't Hide Menu " + ID + " because it is already " + state, this);
            state = States.Hide;

            if (basics.Body == null)
            {
                basics.Body = gameObject.AddComponent<Body>();

                basics.Body.Init(overrideCanvasGroup:basics.OverrideCanvasGroup, instantiateContent:false);
            }

            MenuManager.Instance.memory.Hide(this, OnHidden);
            OnHideStart();

            // Here invisible mode and the visibility reset are cleared as soon as the hide starts,
            // not in the completion as in HideImmediately.
            if (invisibleMode)
            {
                invisibleMode = false;
                MenuManager.Instance.memory.RemoveInvisible(this);
            }

            if (GetMenuVisibility != null) GetMenuVisibility.BackToOrigin();

            // An explicit transition wins over TransitionOut. With neither, OnHideEnd never runs,
            // so the GameObject stays active.
            if ((transition != null ? transition : basics.TransitionOut) == null) return;

            (transition != null ? transition : basics.TransitionOut).Play(this, () => { OnHideEnd(); });

            // Leaves alpha and scale to the transition; it restores the input block, disables the
            // CanvasGroup flags, sets Hidden and then runs callback and _onHide in that order.
            void OnHidden()
            {
                MenuManager.Instance.BlockInput(false);

                basics.Body.CanvasGroup.interactable = false;
                basics.Body.CanvasGroup.blocksRaycasts = false;

                state = States.Hidden;

                callback?.Invoke();
                _onHide?.Invoke();
                _onHide = null;
            }
        }
        #endregion
    }
}
