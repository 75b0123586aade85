/*
 * Draws an in-game debug menu with immediate-mode GUI. DebugMenuController starts with a single
 * Menu button, then swaps its OnGUI delegate to a row with an X and one button per option. Picking
 * an option hides the one shown before; X hides them all and restores the single button. Each
 * option draws its own panel in its own OnGUI, and only while showing.
 */
using UnityEngine;


/// <summary>
/// Subclasses set dispName and updateGUIDelegate; nothing is drawn until SetShowing(true).
/// </summary>
public class BaseDOController : MonoBehaviour 
{
	protected delegate void UpdateGUIDelegate();
	protected UpdateGUIDelegate updateGUIDelegate;
	protected GUISkin skin;
	protected bool showing = false;
	protected Rect screenRect;
	protected string dispName = string.Empty;

	public string GetName()
	{
		return dispName;
	}

	public void SetSkin(GUISkin val)
	{
		skin = val;
	}

	public void SetShowing(bool val)
	{
		showing = val;
		
		// OnShow runs every time showing is set true, even if it already was.
		if (showing)
			OnShow();
	}

	protected virtual void OnShow()
	{

	}

	protected void Awake()
	{
		screenRect = new Rect();
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;

		// Awake order across objects is not fixed: a skin already pushed in by DebugMenuController
		// is kept, otherwise a blank one is made here and later replaced by SetSkin.
		if (skin == null)
			skin = ScriptableObject.CreateInstance<GUISkin>();
	}
		
	void OnGUI()
	{
		if( showing && updateGUIDelegate != null )
			updateGUIDelegate();
	}
}

public class DebugMenuController : MonoBehaviour 
{
	public GUISkin skin;
	public GUISkin skinMobile;
	public BaseDOController[] options;

	protected delegate void DelegateVoid();
	protected Rect screenRect;
	protected DelegateVoid updateGUIDelegate;
	protected BaseDOController curr;


	// Use this for initialization
	void Awake () 
	{
		screenRect = new Rect();
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;

		// The skin field is always replaced by skinMobile, falling back to an empty skin.
		skin = skinMobile;
		if (skin == null)
			skin = new GUISkin();

		foreach (BaseDOController opt in options)
		{
			opt.SetSkin(skin);
		}

		// When dev menus are off the object is deactivated, after the options have received their
		// skin.
		if (!GlobalSettings.enableDevMenu)
			this.gameObject.SetActive(false);
	}

	void Start()
	{
		updateGUIDelegate = UpdateInGame;
	}

	void OnGUI()
	{
		if (updateGUIDelegate != null)
			updateGUIDelegate();
	}

	private void UpdateInGame()
	{
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();		
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Menu", skin.button))
		{
			updateGUIDelegate = UpdateShowingOptions;
		}
		GUILayout.EndHorizontal();		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	private void UpdateShowingOptions()
	{
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();	
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("X", skin.button))
		{
			Close();
		}
		
		if (options != null)
		{
			foreach (BaseDOController opt in options)
			{
				if (GUILayout.Button(opt.GetName(), skin.button))
				{
					ShowOption(opt);
				}
			}
		}
		
		GUILayout.EndHorizontal();		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	private void ShowOption(BaseDOController opt)
	{
		if (curr != null)
			curr.SetShowing(false);
		
		opt.SetShowing(true);
		curr = opt;
	}

	private void Close()
	{
		if (options != null)
		{
			foreach (BaseDOController opt in options)
			{
				opt.SetShowing(false);
			}
		}
		
		curr = null;
		updateGUIDelegate = UpdateInGame;
	}
}
