using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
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
			    return null;
		    }
	    }
	    
	    [SerializeField]
	    private TMP_Text _valueText;
	    /// <summary>
	    /// The Header attribute only groups the fields below it in the Inspector. It has no effect
	    /// at runtime.
	    /// </summary>
	    [SerializeField, Header("Collect")]
	    private UiCollectData _collectData;
	    [SerializeField]
	    private RectTransform _collectStart;
	    [SerializeField]
	    private RectTransform _collectTarget;
	    /// <summary>
	    /// This starts the Inspector group for the bounce settings.
	    /// </summary>
	    [SerializeField, Header("Bouncer")]
	    private RectTransform _bounceTransform;
	    [SerializeField]
	    private AnimationSettings _bouncerAnimation;
	    private Coroutine _refresher;
	    private float _value;
	    /// <summary>
	    /// The time is in seconds and is kept separate from the progress screen's own constant of
	    /// the same name.
	    /// </summary>
	    private const float REFRESH_TIME = 0.5f;
	    private Camera m_camera;
	    public Camera Camera
	    {
		    get
		    {
			    return null;
		    }
	    }

	    private void Awake()
	    {
	    }

	    public void SetInstantly(float value)
	    {
	    }

	    public void Refresh(float value)
	    {
	    }
	    
	    public void Refresh(float value, Vector3 fromWorldPosition)
	    {
	    }

	    private IEnumerator Refreshing(float value)
	    {
		    return null;
	    }

	    private void Bounce()
	    {
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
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
			    return null;
		    }
	    }
	    
	    [SerializeField]
	    private MenuButton _button;

	    private void Awake()
	    {
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    private void End()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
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
			    return null;
		    }
	    }
	    
	    [SerializeField]
	    private TMP_Text _levelInfoText;
	    /// <summary>
	    /// This format string is assigned in the Inspector. Renaming the field loses the value
	    /// already assigned there.
	    /// </summary>
	    [SerializeField]
	    private string _levelStringFormat;
	    [SerializeField]
	    private Image _fillMask;
	    private float _currentValue;
	    private Coroutine _refresher;
	    /// <summary>
	    /// This is in seconds. It is a separate constant from the currency counter's 0.5 value.
	    /// </summary>
	    private const float REFRESH_TIME = 0.15f;

	    private void Awake()
	    {
	    }

	    public void Setup(int level = 0)
	    {
	    }

	    private string GetLevelString(int level)
	    {
		    return null;
	    }

	    public void Refresh(float value)
	    {
	    }

	    private IEnumerator Refreshing(float value)
	    {
		    return null;
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
	    }
    }
}


namespace Menus
{
    public class MenuStart : Menu
    {
	    /// <summary>
	    /// Unity stores the chosen value as its integer, so renumbering or reordering these members
	    /// changes what existing scenes and prefabs select.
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
			    return null;
		    }
	    }
	    
	    /// <summary>
	    /// This value is set in the Inspector per scene or prefab, so renaming the field drops the
	    /// stored choice.
	    /// </summary>
	    [SerializeField]
	    private EInputType _inputType;
	    [SerializeField]
	    private InputDownOverGraphic _inputDown;
	    [SerializeField]
	    private Button _button;

	    private void Awake()
	    {
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    private void End()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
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
			    return null;
		    }
	    }
	    
	    [SerializeField]
	    private MenuButton _button;

	    private void Awake()
	    {
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    private void End()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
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
			    return null;
		    }
	    }

	    /// <summary>
	    /// This is a private serialized reference. Code outside the class reaches it only through
	    /// the VaultDrawer property.
	    /// </summary>
	    [SerializeField]
	    private DalbeNix.Vault.VaultDrawer _vaultDrawer;
	    public DalbeNix.Vault.VaultDrawer VaultDrawer
	    {
		    get
		    {
			    return null;
		    }
	    }
	    
	    private void Awake()
	    {
	    }

	    protected override void OnShowStart()
	    {
	    }

	    protected override void OnShowEnd()
	    {
	    }

	    protected override void OnHideStart()
	    {
	    }

	    protected override void OnHideEnd()
	    {
	    }
    }
}
