/*
 * Six menus for a level-based game's interface: a currency counter, a level progress gauge, a
 * start screen, defeat and victory screens, and an in-game menu. Each one sets its static Instance
 * in Awake, so Instance is null until that runs and returns the last object awakened. The currency
 * and progress menus animate their display with a coroutine that lerps from the shown value to the
 * target over a fixed time, and they stop any running coroutine first so only one runs. The start,
 * defeat and victory screens take input only between the end of showing and the start of hiding:
 * defeat reloads the active level and victory loads the next index.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Utils;
using DalbeNix.LevelManager;
using DalbeNix.LevelManager.Levels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class MenuCurrencyInfo : Menu
    {
	    private static MenuCurrencyInfo m_instance;
	    public static MenuCurrencyInfo Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }
	    
	    [SerializeField]
	    private TMP_Text _valueText;
	    [SerializeField, Header("Collect")]
	    private UiCollectData _collectData;
	    [SerializeField]
	    private RectTransform _collectStart;
	    [SerializeField]
	    private RectTransform _collectTarget;
	    [SerializeField, Header("Bouncer")]
	    private RectTransform _bounceTransform;
	    [SerializeField]
	    private AnimationSettings _bouncerAnimation;
	    private Coroutine _refresher;
	    /// <summary>
	    /// The number the counter currently shows, kept as a float so the count-up can pass
	    /// fractional steps; the text truncates it through the int cast, so 12.9 shows as 12.
	    /// </summary>
	    private float _value;
	    private const float REFRESH_TIME = 0.5f;
	    private Camera m_camera;
	    public Camera Camera
	    {
		    get
		    {
			    // Cached on first access; while the cache compares equal to null, for example
			    // after the camera is destroyed, Camera.main is queried again.
			    if (m_camera == null)
				    m_camera = Camera.main;
			    return m_camera;
		    }
	    }

	    private void Awake()
	    {
		    m_instance = this;
	    }

	    /// <summary>
	    /// Stops any running count first, otherwise its next frame would overwrite the value set
	    /// here.
	    /// </summary>
	    public void SetInstantly(float value)
	    {
		    if (_refresher != null)
			    StopCoroutine(_refresher);
		    _value = value;
		    _valueText.text = ((int)value).ToString();
	    }

	    /// <summary>
	    /// The new count starts from whatever _value holds now, so a second call during a count
	    /// continues from the partly counted number instead of jumping back.
	    /// </summary>
	    public void Refresh(float value)
	    {
		    if (_refresher != null)
			    StopCoroutine(_refresher);
		    _refresher = StartCoroutine(Refreshing(value));
	    }
	    
	    /// <summary>
	    /// The collect icons fly from the world position's place on screen to the counter, which
	    /// counts once they have all landed.
	    /// </summary>
	    public void Refresh(float value, Vector3 fromWorldPosition)
	    {
		    // Converts the world point to screen space so the start anchor sits where the object
		    // appears on screen.
		    _collectStart.position = Camera.WorldToScreenPoint(fromWorldPosition);
		    // The amount passed is the difference from the shown value when this is called, so
		    // shown 40 and value 55 gives 15; when the callback runs, Refresh(value) counts the
		    // display up to 55.
		    uiCollect.Play(_collectData, value - _value, _collectStart, _collectTarget, () => Refresh(value));
	    }

	    private IEnumerator Refreshing(float value)
	    {
		    // Example: from 10 to 20 with REFRESH_TIME 0.5, after 0.25 s the ratio is 0.5 and the
		    // text shows 15; Mathf.Lerp clamps the ratio to 1, so a frame that overshoots the time
		    // does not pass the target.
		    float from = _value;
		    float time = 0;
		    while (time < REFRESH_TIME)
		    {
			    // Yields before the first update, so the display starts changing on the next
			    // frame.
			    yield return null;
			    time += Time.deltaTime;
			    _value = Mathf.Lerp(from, value, time / REFRESH_TIME);
			    _valueText.text = ((int)_value).ToString();
		    }

		    // Cleared before SetInstantly so that it finds no running count to stop. The exact
		    // target is then written, which removes any fraction left by the last frame, and the
		    // bounce plays.
		    _refresher = null;
		    SetInstantly(value);
		    Bounce();
	    }

	    private void Bounce()
	    {
		    _bounceTransform.PlayAnimation(_bouncerAnimation);
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
	    }

	    protected override void OnHideStart()
	    {
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}


namespace Menus
{
    public class MenuDefeat : Menu
    {
	    private static MenuDefeat m_instance;
	    public static MenuDefeat Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }
	    
	    [SerializeField]
	    private MenuButton _button;

	    private void Awake()
	    {
		    m_instance = this;
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
		    // Subscribing here and unsubscribing in OnHideStart ignores clicks made while the show
		    // animation runs and pairs one subscription with each show and hide cycle.
		    _button.Clicked += End;
	    }

	    private void End()
	    {
		    Hide();
		    // Retry: the level is unloaded, then loaded again from its start.
		    LevelData level = LevelManager.Instance.ActiveLevelData;
		    // The level is kept in a local before unloading, so the callback loads that level's
		    // Index whatever ActiveLevelData holds once unloading completes.
		    LevelManager.Instance.Unload(level, _ => LevelManager.Instance.LoadLevel(level.Index));
	    }

	    protected override void OnHideStart()
	    {
		    _button.Clicked -= End;
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}

namespace Menus
{
    public class MenuLevelProgress : Menu
    {
	    private static MenuLevelProgress m_instance;
	    public static MenuLevelProgress Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }
	    
	    [SerializeField]
	    private TMP_Text _levelInfoText;
	    /// <summary>
	    /// Format string that receives the level number as argument 0; for example "Level {0}" with
	    /// 3 gives "Level 3".
	    /// </summary>
	    [SerializeField]
	    private string _levelStringFormat;
	    [SerializeField]
	    private Image _fillMask;
	    private float _currentValue;
	    private Coroutine _refresher;
	    private const float REFRESH_TIME = 0.15f;

	    private void Awake()
	    {
		    m_instance = this;
	    }

	    /// <summary>
	    /// Resets the gauge to empty at once, without animation; level defaults to 0.
	    /// </summary>
	    public void Setup(int level = 0)
	    {
		    _levelInfoText.text = GetLevelString(level);
		    _currentValue = 0;
		    _fillMask.fillAmount = 0;
	    }

	    private string GetLevelString(int level)
	    {
		    return string.Format(_levelStringFormat, level);
	    }

	    /// <summary>
	    /// Fills the gauge from the shown progress to value (0 to 1) over REFRESH_TIME.
	    /// </summary>
	    public void Refresh(float value)
	    {
		    if (_refresher != null)
			    StopCoroutine(_refresher);
		    _refresher = StartCoroutine(Refreshing(value));
	    }

	    private IEnumerator Refreshing(float value)
	    {
		    // Same lerp as the currency counter but over 0.15 s; Image.fillAmount uses 0 to 1, and
		    // because Lerp clamps, the last frame lands on value without a separate snap.
		    float from = _currentValue;
		    float time = 0;
		    while (time < REFRESH_TIME)
		    {
			    yield return null;
			    time += Time.deltaTime;
			    _currentValue = Mathf.Lerp(from, value, time / REFRESH_TIME);
			    _fillMask.fillAmount = _currentValue;
		    }

		    _refresher = null;
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
	    }

	    protected override void OnHideStart()
	    {
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}


namespace Menus
{
    public class MenuStart : Menu
    {
	    /// <summary>
	    /// Chooses which control ends the start screen: a click on _button or the Down event of
	    /// _inputDown.
	    /// </summary>
	    public enum EInputType
	    {
		    Button = 0,
		    OnDown = 1,
	    }
	    
	    private static MenuStart m_instance;
	    public static MenuStart Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }
	    
	    [SerializeField]
	    private EInputType _inputType;
	    [SerializeField]
	    private InputDownOverGraphic _inputDown;
	    [SerializeField]
	    private Button _button;

	    private void Awake()
	    {
		    m_instance = this;
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
		    // The same _inputType test decides both subscribing here and unsubscribing in
		    // OnHideStart, so each listener is removed from the control it was added to.
		    if (_inputType == EInputType.Button)
			    _button.onClick.AddListener(End);
		    else
			    _inputDown.Down += End;
	    }

	    private void End()
	    {
		    Hide();
	    }

	    protected override void OnHideStart()
	    {
		    if (_inputType == EInputType.Button)
			    _button.onClick.RemoveListener(End);
		    else
			    _inputDown.Down -= End;
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}

namespace Menus
{
    public class MenuVictory : Menu
    {
	    private static MenuVictory m_instance;
	    public static MenuVictory Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }
	    
	    [SerializeField]
	    private MenuButton _button;

	    private void Awake()
	    {
		    m_instance = this;
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
		    _button.Clicked += End;
	    }

	    private void End()
	    {
		    Hide();
		    // Loads the level whose index is one past the active level's.
		    LevelManager.Instance.LoadLevel(LevelManager.Instance.ActiveLevelData.Index + 1);
	    }

	    protected override void OnHideStart()
	    {
		    _button.Clicked -= End;
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}

namespace Menus
{
    public class InGameMenu : Menu
    {
	    private static InGameMenu m_instance;
	    public static InGameMenu Instance
	    {
		    get
		    {
			    return m_instance;
		    }
	    }

	    [SerializeField]
	    private DalbeNix.Vault.VaultDrawer _vaultDrawer;
	    /// <summary>
	    /// Read-only access to the serialized drawer for code outside this menu.
	    /// </summary>
	    public DalbeNix.Vault.VaultDrawer VaultDrawer
	    {
		    get
		    {
			    return _vaultDrawer;
		    }
	    }
	    
	    private void Awake()
	    {
		    m_instance = this;
	    }

	    protected override void OnShowStart()
	    {
		    base.OnShowStart();
	    }

	    protected override void OnShowEnd()
	    {
		    base.OnShowEnd();
	    }

	    protected override void OnHideStart()
	    {
		    base.OnHideStart();
	    }

	    protected override void OnHideEnd()
	    {
		    base.OnHideEnd();
	    }
    }
}
