/*
 * Scene-wide singleton that holds tuning values for menu transitions and the victory/defeat
 * screen, plus the active and previous menu. Every static accessor goes through instance, so they
 * throw until Awake has run on the first MenuValues. Any later copy destroys its own game object
 * in Awake, and the survivor persists across scene loads.
 */
using UnityEngine;

public class MenuValues : MonoBehaviour 
{
	public static MenuValues instance;

    [System.Serializable]
	public class MenuVals
	{
		public float ShowTransitionTime;
		public float UnshowTransitionTime;
		
		public iTween.EaseType ShowEase;
	}

    [System.Serializable]
	public class VictoryDefeat
	{
		public float DisplayMessageHeight;
		public float PhraseDisplayHeight;
		public float HeartDepositDelay = 0.25f;
        public float LightTime;
		public float ShowDelay;
	}
	
	public MenuVals				_MenuVals;
	public VictoryDefeat		_VictDef;
	
	protected MenuComponent		mActiveMenu;
	protected MenuComponent		mPreviousMenu;


	public MenuComponent[]		AllMenus;
		
	public static MenuVals MenuV
	{
		get
		{
			return instance._MenuVals;
		}
	}

	public static VictoryDefeat VictoryD
	{
		get
		{
			return instance._VictDef;
		}
	}

	public static MenuComponent ActiveMenu
	{
		get
		{
			return instance.mActiveMenu;
		}
		set
		{
			// Each assignment, even of null or of the menu already active, first shifts the
			// current menu into PreviousMenu.
			instance.mPreviousMenu = instance.mActiveMenu;
			instance.mActiveMenu = value;
		}
	}
	
	public static MenuComponent PreviousMenu
	{
		get
		{
			return instance.mPreviousMenu;
		}
	}
	
	public static SceneView ActiveView
	{
		get
		{
			if (instance.mActiveMenu != null)
			{
				return instance.mActiveMenu.ViewType;
			}
			
			return SceneView.GAMEPLAY;
		}
	}
	
	public static SceneView PreviousView
	{
		get
		{
			if (instance.mPreviousMenu != null)
			{
				// Should be == mPreviousMenu.ViewType
				return instance.mPreviousMenu.ViewType;
			}
			
			return SceneView.GAMEPLAY;
		}
	}
	
	/// <summary>
	/// Matches the menu's game object name exactly and case-sensitively, returning the first hit.
	/// It returns null when nothing matches or before Start has built the list.
	/// </summary>
	public static MenuComponent GetMenu(string menuName)
	{
		if (instance.AllMenus == null)
		{
			return null;
		}

		foreach (MenuComponent comp in instance.AllMenus)
		{
			if (string.Equals(comp.name, menuName))
			{
				return comp;
			}
		}
		
		return null;
	}

	// Use this for initialization
	void Awake () 
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this.gameObject);
			return;
		}
		
		ResetMenuState();
		
		DontDestroyOnLoad(this);
	}
	
	void Start () 
	{
		BuildMenuList();
	}
	
	
	
	public void ResetMenuState()
	{
		mActiveMenu = null;
		mPreviousMenu = null;
	}
	
	
	
	protected void BuildMenuList()
	{
		// Collects MenuComponents on this object and its active children, replacing any list
		// assigned in the inspector.
		AllMenus = GetComponentsInChildren<MenuComponent>();
	}
}
