/*
 * Draws developer buttons over the whole screen when dev menus are enabled: one clears saved
 * player data and reloads scene 0, one adds a star, and one does the same reset but sets the
 * IsFirstTime preference to 0 before reloading.
 */
using UnityEngine;

public class ResetAndRestart : MonoBehaviour 
{
	protected delegate void UpdateGUIDelegate();

	public GUISkin skin;
	public GUISkin skinMobile;
	
	protected Rect screenRect;
	protected UpdateGUIDelegate updateGUIDelegate;
	
	public bool showing = true;
	
	protected void Awake()
	{
		screenRect = new Rect();
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;
		
		skin = skinMobile;
		if (skin == null)
			skin = ScriptableObject.CreateInstance<GUISkin>();
		
		updateGUIDelegate = UpdateGUIShowBtn;
		
		// This overrides the inspector value of showing.
		showing = GlobalSettings.enableDevMenu;
	}
	
	void OnGUI()
	{
		if( showing && updateGUIDelegate != null )
			updateGUIDelegate();
	}
	
	protected void UpdateGUIShowBtn()
	{
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();	
		
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Reset&Restart", skin.button))
		{
			PlayerMetaData.ResetPlayerPref();
			Application.LoadLevel (0);		
		}

		if (GUILayout.Button("AddStars", skin.button))
		{
			PlayerMetaData.AddStars(1);
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("UpdaterTest", skin.button))
		{
			PlayerMetaData.ResetPlayerPref ();
			// Set after the reset so that the reset does not clear it.
			PlayerPrefs.SetInt("IsFirstTime", 0);
			Application.LoadLevel(0);
		}
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
