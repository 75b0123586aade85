/*
 * A debug-menu panel that lists the configured scenes as buttons, two per row, and loads the
 * pressed scene by name.
 */
using UnityEngine;


public class LoadScenesDOController : BaseDOController 
{
	[System.Serializable]
	public class SceneSel
	{
		public string id;
	}

	public SceneSel[] scenes;

	// Use this for initialization
	void Start () 
	{
		updateGUIDelegate = UpdateShowSceneSelection;
		dispName = "SceneSelection";
	}

	private void UpdateShowSceneSelection()
	{
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();	

		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		if (scenes != null)
		{
			int ctr = 0;
			foreach (SceneSel s in scenes)
			{
				// Even indices open a row and odd ones close it; with three scenes the rows hold 0
				// and 1, then 2 alone, closed after the loop by the odd-count check.
				if (ctr%2 == 0)
				GUILayout.BeginHorizontal();

				if (GUILayout.Button(s.id, skin.button))
				{
					Application.LoadLevel(s.id);
				}
				
				if (ctr%2 == 1)
				GUILayout.EndHorizontal();		

				ctr ++;
			}

			if (ctr%2 == 1)
				GUILayout.EndHorizontal();		
		}
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		
		
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		
		GUILayout.EndArea();
	}
}
