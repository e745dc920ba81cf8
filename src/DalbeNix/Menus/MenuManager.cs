/*
 * A single scene manager looks up menu prefabs by name, instantiates them under its own transform,
 * and keeps each instance in both a name-keyed dictionary and a list. Menus report back through
 * MenuWasEnabled and MenuWasDisabled, which count the screen-space menus on show and add or remove
 * a shared overlay camera in the main camera's URP stack. Prefab lookup reads a cache first, then
 * the serialized prefab list, then prefabs registered at runtime, and it yields nothing while
 * InvisibleMode is set. Input blocking is a counter backed by a lazily built blocker canvas.
 * Transitions are coroutines tracked per menu instance ID, and a queue shows menus one after
 * another as each Show callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Transitions;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace DalbeNix.Menus
{
    /// <summary>
    /// Loaded menus, and the screen-space camera, UiCollect and blocker when this class creates
    /// them, are all parented under this object's transform.
    /// </summary>
    [Singleton]
    public class MenuManager : Core.DesignPatterns.Singleton<MenuManager>
    {
        /// <summary>
        /// Within this class only Managed changes behaviour: UnloadAllManagedMenus unloads exactly
        /// the menus whose InstanceMode is Managed.
        /// </summary>
        public enum EMenuInstanceMode
        {
            Persistent,
            Transient,
            Managed,
        }

        [Serializable]
        public class NewMenuSettings
        {
            public const string DEFAULT_MENUS_PATH = "Assets/_Game/Menus";

            public string Path;

            [Tooltip("How the menu instance is created and released.")]
            public EMenuInstanceMode MenuInstanceMode;

            public int Layer;

            public bool CreateSafeArea;

            public NewCanvasSettings CanvasSettings;
        }

        #region EDITOR

        [SerializeField, Header("You will find this in your hierarchy after playing.")]
        private bool _persistent = true;

        /// <summary>
        /// Serialized though hidden in the inspector. GetMenuPrefab searches it first, matching
        /// exact GameObject names, and LogMenuPrefabs prints it.
        /// </summary>
        [HideInInspector, SerializeField] private List<GameObject> _menusPrefabs = new();

        /// <summary>
        /// Not serialized, so it starts empty in each session and holds only prefabs added through
        /// RegisterNewMenuPrefab. It is searched after _menusPrefabs.
        /// </summary>
        private List<GameObject> _registeredMenusPrefabs = new();

        /// <summary>
        /// Name-to-prefab cache filled on each successful lookup. Once a name is cached, it keeps
        /// returning that prefab even if a runtime prefab with the same name is registered later.
        /// </summary>
        private Dictionary<string, GameObject> _menusPrefabsDictionary = new();

        [SerializeField] private string[] _menusTags;

        /// <summary>
        /// Awake passes these to MenuTags.CreateFromLoad, not the serialized _menusTags.
        /// </summary>
        public static string[] DefaultMenusTags = new[] {"showOnStart", "popup", "tutorial"};

        [SerializeField] private Transition _defaultTransitionIn, _defaultTransitionOut;

        public Action<Menu> OnMenuEnabled;
        public Action<Menu> OnMenuDisabled;

        /// <summary>
        /// Number of screen-space menus that are open or opening and have a Renderer. It is
        /// recounted on every enable and disable, and only a value of zero lets MenuWasEnabled
        /// stack the camera.
        /// </summary>
        private int _screenSpaceMenusShowing;

        #endregion

        #region SCREEN SPACE CAMERA

        public const string ScreenSpaceCameraName = "ScreenSpaceCamera";

        [SerializeField] public bool UseScreenSpaceCamera = true;

        [SerializeField] private GameObject _screenSpaceCameraPrefab;

        private ScreenSpaceCamera m_screenSpaceCamera;

        /// <summary>
        /// Camera whose URP stack currently holds the screen-space camera. ScreenSpaceIsActive
        /// reads it, and MenuWasDisabled needs it non-null before unstacking.
        /// </summary>
        private Camera _screenSpaceCameraStackedIn;

        #endregion

        #region COLLECT ANIMATION

        private const string CLONE = "(Clone)";

        [SerializeField] private GameObject _uiCollectPrefab;

        private UiCollect m_uiCollect;

        private const string UI_COLLECT_NAME = "UiCollect";

        #endregion

        /// <summary>
        /// One pass of Replace collapses doubled slashes and doubled backslashes, then every
        /// backslash becomes a forward slash outside the Windows editor. For example, Assets//UI
        /// followed by two backslashes and Menu becomes Assets/UI\Menu, and elsewhere
        /// Assets/UI/Menu. Three slashes in a row only drop to two.
        /// </summary>
        public static string CheckPathForPlatform(string path)
        {
            string outPath = path.Replace("//", "/").Replace(@"\\", @"\");

            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                outPath = outPath.Replace("\\", "/");
            }

            return outPath;
        }

        #region ATTRIBUTES

        #region ACCESSORS

        public static bool Exists => Instance != null;

        /// <summary>
        /// Keyed by Menu.Name. A second menu with the same Name replaces the entry here, while both
        /// instances stay in menusInList.
        /// </summary>
        protected Dictionary<string, Menu> menusInDictionnary = new();
        protected List<Menu> menusInList = new();

        public string[] MenusTags => _menusTags;

        public Transition DefaultTransitionIn => _defaultTransitionIn;
        public Transition DefaultTransitionOut => _defaultTransitionOut;

        protected GameObject blocker;

        private MenuMemory m_memory;

        /// <summary>
        /// Created on first access and bound to this manager. Back reads LastShown from it.
        /// </summary>
        public MenuMemory memory => m_memory ??= new MenuMemory(this);

        /// <summary>
        /// Count of Block calls not yet matched by Unblock. The blocker is active while it is above
        /// zero.
        /// </summary>
        protected int block;

        #endregion

        #region SCREEN SPACE CAMERA

        public bool ScreenSpaceIsActive => _screenSpaceCameraStackedIn != null;

        /// <summary>
        /// The first access searches the scene for an existing ScreenSpaceCamera, inactive objects
        /// included, and instantiates the prefab only if none is found. The result is then cached
        /// in the field.
        /// </summary>
        public ScreenSpaceCamera ScreenSpaceCamera => m_screenSpaceCamera ??= GetScreenSpaceCamera();

        /// <summary>
        /// Approximated by whether the cached camera component is enabled; the stack's contents are
        /// not inspected. It is false before the camera has been fetched once.
        /// </summary>
        private bool _screenSpaceCameraIsInStack => m_screenSpaceCamera != null && m_screenSpaceCamera.Camera.enabled;

        private ScreenSpaceCamera GetScreenSpaceCamera()
        {
            ScreenSpaceCamera screenSpaceCamera =
                FindObjectOfType<ScreenSpaceCamera>(true);
            return screenSpaceCamera ? screenSpaceCamera : CreateScreenSpaceCamera();
        }

        /// <summary>
        /// If the prefab lacks the component it is added. The name is fixed so the object is
        /// recognisable in the hierarchy.
        /// </summary>
        private ScreenSpaceCamera CreateScreenSpaceCamera()
        {
            GameObject screenSpaceCameraObject = Instantiate(_screenSpaceCameraPrefab, transform);
            ScreenSpaceCamera screenSpaceCamera = screenSpaceCameraObject.GetComponent<ScreenSpaceCamera>();
            if (screenSpaceCamera == null)
                screenSpaceCamera = screenSpaceCameraObject.AddComponent<ScreenSpaceCamera>();

            screenSpaceCamera.name = ScreenSpaceCameraName;

            return screenSpaceCamera;
        }

        /// <summary>
        /// Called from Awake. It leaves _screenSpaceCameraStackedIn unset, so ScreenSpaceIsActive
        /// still reads false after this adds the camera.
        /// </summary>
        private void TryPutScreenSpaceCameraInStack()
        {
            if (!UseScreenSpaceCamera) return;
            if (_screenSpaceCameraIsInStack) return;

            var camData = Camera.main.GetUniversalAdditionalCameraData();

            if (camData == null) return;

            // Reading ScreenSpaceCamera here is what finds or creates the camera on first use.
            camData.cameraStack.Add(ScreenSpaceCamera.Camera);
        }

        #endregion

        #region COLLECT ANIMATION

        /// <summary>
        /// Built on first access from _uiCollectPrefab under the manager. The component may sit on
        /// the prefab root or on a child, and it is renamed to a fixed name.
        /// </summary>
        public UiCollect UiCollect => m_uiCollect ??= CreateUiCollect();

        private UiCollect CreateUiCollect()
        {
            UiCollect uiCollect =
                Instantiate(_uiCollectPrefab, transform).GetComponentInChildren<UiCollect>();
            uiCollect.name = UI_COLLECT_NAME;
            return uiCollect;
        }

        #endregion

        /// <summary>
        /// Instantiated menus
        /// </summary>
        public Dictionary<string, Menu> Menus => menusInDictionnary;

        /// <summary>
        /// Returns the live list. Code that unloads while iterating must copy it first, as
        /// UnloadAllManagedMenus does.
        /// </summary>
        public List<Menu> MenusAsList => menusInList;

        protected bool isBlocked => block > 0;

        public bool IsBlocked => isBlocked;

        #endregion

        #region CALLBACKS

        /// <summary>
        /// The base Awake runs first, then the default tags are registered, then the camera is
        /// stacked if the settings allow.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            MenuTags.CreateFromLoad(DefaultMenusTags);
            TryPutScreenSpaceCameraInStack();
        }

        // ReSharper disable Unity.PerformanceAnalysis
        public void MenuWasEnabled(Menu menu)
        {
            // Only the first screen-space menu shown triggers stacking. For example, with two
            // screen-space menus opening, the first sees a count of 0 and stacks, the count
            // becomes 1, and the second skips this block.
            if (menu.UseScreenSpace &&
                _screenSpaceMenusShowing == 0 &&
                ScreenSpaceCamera &&
                ScreenSpaceCamera.Camera != null)
            {
                // Assigned before the UseScreenSpaceCamera check, so ScreenSpaceIsActive turns
                // true whenever a main camera exists, even with stacking turned off.
                _screenSpaceCameraStackedIn = Camera.main;
                if (UseScreenSpaceCamera && _screenSpaceCameraStackedIn != null)
                {
                    UniversalAdditionalCameraData cameraData =
                        _screenSpaceCameraStackedIn.GetUniversalAdditionalCameraData();

                    // The screen-space camera becomes an overlay in the main camera's stack.
                    ScreenSpaceCamera.SetOverlay();
                    cameraData.cameraStack.Add(ScreenSpaceCamera.Camera);
                }
            }

            // Recounted after any stacking, the menu just enabled included: the camera is stacked
            // only when no other open or opening screen-space menu with a renderer exists.
            _screenSpaceMenusShowing = menusInList.Count(m => m.UseScreenSpace &&
                                                              (m.IsOpen || m.IsOpening) &&
                                                              m.Renderer != null);

            OnMenuEnabled?.Invoke(menu);
        }

        public void MenuWasDisabled(Menu menu)
        {
            // Recounted without the menu, now hiding: unstacks only when no other screen-space
            // menu is showing, and only if a camera was recorded as stacked.
            _screenSpaceMenusShowing = menusInList.Count(m => m.UseScreenSpace &&
                                                              (m.IsOpen || m.IsOpening) &&
                                                              m.Renderer != null);
            // For example, with screen-space menus A and B open, disabling A leaves a count of 1
            // and keeps the camera. Disabling B then gives 0, which removes it from the recorded
            // camera's stack.
            if (menu.UseScreenSpace &&
                _screenSpaceMenusShowing <= 0 &&
                ScreenSpaceCamera != null &&
                UseScreenSpaceCamera && _screenSpaceCameraStackedIn != null)
            {
                UniversalAdditionalCameraData cameraData =
                    _screenSpaceCameraStackedIn.GetComponent<UniversalAdditionalCameraData>();
                cameraData.cameraStack.Remove(ScreenSpaceCamera.Camera);
                _screenSpaceCameraStackedIn = null;
            }

            OnMenuDisabled?.Invoke(menu);
        }

        #endregion

        #region GET/INSTANTIATE

        /// <summary>
        /// Returns null when no prefab matches or InvisibleMode is on. Each call instantiates a
        /// fresh copy even if one is already registered.
        /// </summary>
        public Menu LoadMenu(string name)
        {
            GameObject menuPrefab = GetMenuPrefab(name);
            if (menuPrefab == null)
                return null;

            // The Menu component must sit on the prefab root.
            Menu menu = Instantiate(menuPrefab, transform).GetComponent<Menu>();
            RegisterMenu(menu);
            return menu;
        }

        public Menu GetMenu(string name)
        {
            if (menusInDictionnary.ContainsKey(name))
                return menusInDictionnary[name];

            return null;
        }

        /// <summary>
        /// Looks up by class name, so a menu's Name must equal its class name for this,
        /// CreateManagedMenu and Show&lt;T&gt; to find it.
        /// </summary>
        public T GetMenu<T>() where T : Menu
        {
            return GetMenu(typeof(T).Name) as T;
        }

        /// <summary>
        /// The dictionary key is Menu.Name, while the GameObject is renamed from its Unity name,
        /// which still carries the clone suffix. Initialize runs after the menu is in both
        /// collections, so GetMenu already returns it at that point.
        /// </summary>
        private void RegisterMenu(Menu menu)
        {
            menusInDictionnary[menu.Name] = menu;
            menusInList.Add(menu);
            menu.gameObject.name = "PERSIST_" + menu.name;
            menu.Initialize();
        }

        /// <summary>
        /// Menus with a MenuAnimationBase are destroyed by their own WaitBeforeDestruction
        /// coroutine, run on the manager; others are destroyed directly. Either way the menu leaves
        /// both collections at once, and the dictionary removal drops whatever entry holds that
        /// Name.
        /// </summary>
        public void UnloadMenu(Menu menu)
        {
            // Don't unload useless things!
            if (menu == null) return;

            if (menu.GetComponent<MenuAnimationBase>() != null)
            {
                StartCoroutine(menu.WaitBeforeDestruction());
            }
            else
            {
                Destroy(menu.gameObject);
            }


            menusInList.Remove(menu);
            menusInDictionnary.Remove(menu.Name);
        }

        public T CreateManagedMenu<T>() where T : Menu
        {
            return LoadMenu(typeof(T).Name) as T;
        }

        public void UnloadAllManagedMenus()
        {
            if (!Exists)
            {
                Debug.LogWarning("Tried to unload all managed menus, but MenuManager is null.");
                return;
            }

            // Unload managed menus
            List<Menu> menus = new(MenusAsList);
            foreach (Menu menu in menus)
            {
                if (menu.InstanceMode == EMenuInstanceMode.Managed)
                {
                    UnloadMenu(menu);
                }
            }
        }

        #endregion

        #region 404

        /// <summary>
        /// Unlike ShownOrAlmostMenus, this uses only the open, opening and closing flags, so menus
        /// on their way out count too.
        /// </summary>
        public List<Menu> DisplayedMenus =>
            menusInList.FindAll(x => x.IsOpen || x.IsClosing || x.IsOpening);

        private List<Menu> InInvisibleModeMenus => menusInList.FindAll(x => x.InInvisibleMode);

        public List<Menu> ShownOrAlmostMenus =>
            menusInList.FindAll(x => x.IsShownOrAlmost);

        public List<Menu> HiddenOrAlmostMenus =>
            menusInList.FindAll(x => x.IsHiddenOrAlmost);


        /// <summary>
        /// Exact tag match. The list overload matches menus that carry any one of the given tags.
        /// </summary>
        public List<Menu> MenusWithTag(string tag)
        {
            return menusInList.FindAll(menu => menu.TagsList.Contains(tag));
        }

        public List<Menu> MenusWithTag(List<string> tags)
        {
            return menusInList.FindAll(menu => menu.TagsList.Any(tag => tags.Contains(tag)));
        }

        public void HideAllMenusImmediately()
        {
            List<Menu> menusToHide = new(ShownOrAlmostMenus);
            foreach (var item in menusToHide)
            {
                item.HideImmediately();
            }
        }


        /// <summary>
        /// The callback fires once, after every menu's Hide callback has run, or at once when
        /// nothing is shown. For example, three menus set the counter to 3, and the third
        /// completion brings it to 0 and fires the callback.
        /// </summary>
        public void HideAllMenus(Action callback = null)
        {
            List<Menu> menusToHide = ShownOrAlmostMenus;

            if (menusToHide.Count == 0)
            {
                callback?.Invoke();
                return;
            }

            int menusLeftToHide = menusToHide.Count;

            menusToHide.ForEach(menu =>
            {
                menu.Hide(delegate
                {
                    menusLeftToHide--;
                    if (menusLeftToHide <= 0)
                        callback?.Invoke();
                });
            });
        }

        /// <summary>
        /// Shows the menu of that class, loading it first if it isn't loaded.
        /// </summary>
        public T Show<T>() where T : Menu
        {
            // The registered instance is preferred, and a new one is loaded from the prefab
            // otherwise.
            T menu = GetMenu<T>() ?? CreateManagedMenu<T>();
            menu.Show();
            return menu;
        }

        /// <summary>
        /// Hides the most recently shown menu still shown.
        /// </summary>
        public void Back()
        {
            Menu menu = memory.LastShown;
            if (menu != null)
                menu.Hide();
        }

        /// <summary>
        /// Yields one frame, then runs the action. The caller has to start it as a coroutine.
        /// </summary>
        public static IEnumerator WaitASecondFrame(Action action)
        {
            yield return null;
            action?.Invoke();
        }

        // Drag hints of the painting, washing and repair games: the project has no panel for them.
        public void OnDragPanePainting() { }

        public void OnDragDownFixing() { }

        public void OnDragDownFixingEnd() { }

        /// <summary>
        /// Hides every shown menu, not only T, and unloads T's instance once all hides finish. If T
        /// is not registered, UnloadMenu receives null and returns.
        /// </summary>
        public void HideThenUnload<T>() where T : Menu
        {
            Menu menu = GetMenu<T>();
            HideAllMenus(delegate { UnloadMenu(menu); });
        }

        #endregion

        public void LogMenuPrefabs(bool addRegistered = false)
        {
            string log = "Menu Prefabs:";
            _menusPrefabs.ForEach(delegate(GameObject x) { log += "\n" + x.name; });

            if (addRegistered)
                _registeredMenusPrefabs.ForEach(delegate(GameObject x) { log += "\n" + x.name; });

            Debug.Log(log);
        }

        private bool _invisibleMode;

        /// <summary>
        /// When true, GetMenuPrefab finds nothing and RegisterNewMenuPrefab ignores its input, so
        /// LoadMenu and Show&lt;T&gt; get no new menus.
        /// </summary>
        public bool InvisibleMode
        {
            get => _invisibleMode;
            set => _invisibleMode = value;
        }

        #region MENU PRESETUP

        /// <summary>
        /// Stack a new Menu prefab dynamically.
        /// Should be used to add modular prefab based menus.
        /// </summary>
        /// <param name="menuPrefab">The new menu prefab</param>
        public void RegisterNewMenuPrefab(GameObject menuPrefab)
        {
            if (InvisibleMode)
            {
                Debug.Log("Will not register a new menu...");
                return;
            }

            // Duplicates are detected by reference and skipped.
            if (!_registeredMenusPrefabs.Contains(menuPrefab))
                _registeredMenusPrefabs.Add(menuPrefab);
        }

        /// <summary>
        /// Lookup order is the cache, then the serialized list, then the runtime list. Misses are
        /// not cached, so an unknown name is searched again on every call.
        /// </summary>
        private GameObject GetMenuPrefab(string name)
        {
            if (InvisibleMode)
            {
                Debug.Log($"Will not seek for menu {name}, InvisibleMode is ON (testing ?).");
                return null;
            }

            if (_menusPrefabsDictionary.ContainsKey(name))
            {
                return _menusPrefabsDictionary[name];
            }

            GameObject menuPrefab = _menusPrefabs.Find(x => x.name == name);

            if (menuPrefab != null)
            {
                _menusPrefabsDictionary[name] = menuPrefab;
                return menuPrefab;
            }

            menuPrefab = _registeredMenusPrefabs.Find(x => x.name == name);

            if (menuPrefab != null)
                _menusPrefabsDictionary[name] = menuPrefab;

            return menuPrefab;
        }

        #endregion

        #region USEFUL

        /// <summary>
        /// Calls nest: for example, two Block calls followed by one Unblock leave the blocker
        /// active.
        /// </summary>
        public void Block()
        {
            block++;

            if (isBlocked)
                Blocker.SetActive(true);
        }

        /// <summary>
        /// The count is clamped at zero, and force clears every pending block. For example, with
        /// block at 2, Unblock(true) goes to 1, is forced to 0, and hides the blocker.
        /// </summary>
        public void Unblock(bool force = false)
        {
            block--;
            if (block < 0 || force)
                block = 0;

            if (!isBlocked)
                Blocker.SetActive(false);
        }

        public void BlockInput(bool value)
        {
            if (value) Block();
            else Unblock();
        }

        /// <summary>
        /// A clear full-screen image on a canvas above every menu: it takes the touches while
        /// input is blocked.
        /// </summary>
        private GameObject Blocker
        {
            get
            {
                if (blocker == null)
                {
                    // Built on first use. A sorting order of short.MaxValue, 32767, puts it above
                    // canvases with lower orders, and the fully transparent Image still receives
                    // raycasts.
                    blocker = new GameObject("Blocker", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(Image));
                    blocker.transform.SetParent(transform, false);
                    blocker.GetComponent<Canvas>().sortingOrder = short.MaxValue;
                    blocker.GetComponent<Image>().color = Color.clear;
                }

                return blocker;
            }
        }

        #endregion

        #region COROUTINES

        /// <summary>
        /// Holds one running transition coroutine per menu, keyed by the menu's instance ID.
        /// </summary>
        private Dictionary<int, Coroutine> _transitioners = new();


        /// <summary>
        /// Any earlier transition of the menu is stopped first. The coroutine runs on the menu
        /// itself, and its entry stays here after it ends on its own, so IsInTransition reports
        /// true until StopTransition is called.
        /// </summary>
        public void PlayTransition(Menu menu, IEnumerator routine)
        {
            StopTransition(menu);
            _transitioners[menu.GetInstanceID()] = menu.StartCoroutine(routine);
        }

        public bool IsInTransition(Menu menu) => _transitioners.ContainsKey(menu.GetInstanceID());

        public void StopTransition(Menu menu)
        {
            int id = menu.GetInstanceID();
            if (_transitioners.ContainsKey(id))
            {
                menu.StopCoroutine(_transitioners[id]);
                _transitioners.Remove(id);
            }
        }

        #endregion

        /// <summary>
        /// Queue of menus consumed front-first by ShowNextMenuInSequence.
        /// </summary>
        private List<Menu> _sequence = new();

        public void ClearMenusSequence()
        {
            _sequence.Clear();
        }

        public void AddInSequence(Menu menu)
        {
            _sequence.Add(menu);
        }

        public void AddInSequence<T>() where T : Menu
        {
            AddInSequence(GetMenu<T>());
        }

        public void PlayMenusSequence()
        {
            ShowNextMenuInSequence();
        }

        /// <summary>
        /// Removes the head and shows it, passing itself as the Show callback. For example, with
        /// [A, B], A is shown, B is shown when A's callback fires, and the next call logs that the
        /// queue is empty.
        /// </summary>
        private void ShowNextMenuInSequence()
        {
            if (_sequence == null || _sequence.Count == 0)
            {
                Debug.Log("No Menu in Sequence.");
                return;
            }

            Menu menu = _sequence[0];
            _sequence.RemoveAt(0);
            menu.Show(delegate { ShowNextMenuInSequence(); });
        }
    }
}
