/*
 * Draws an immediate-mode menu for tuning a session and starting it. OnGUI draws whichever screen
 * is in updateGUIDelegate. The settings screen is shown first, with fields for timing and speed
 * values and three mode buttons. The in-game bar has a Menu button and a spawner cycler. StartGame
 * copies the edited values into the boat, the breathing calculator, the global settings and the
 * finish-line module, resets the win conditions and switches to the in-game bar. Prev and Next
 * wrap spawner.nextSpawn around its prefab array, and Update refreshes the shown name when the
 * index changes elsewhere.
 */
using UnityEngine;

public class PrototypeMenu : MonoBehaviour
{
	protected delegate void UpdateGUIDelegate();

	public GUISkin skin;
	public GUISkin skinMobile;

	protected Rect screenRect;

	protected UpdateGUIDelegate updateGUIDelegate;

	public PlayerBoatMovement boat;
	public ModuleFinishLine module;
	public PrefabSpawner spawner;

	public float smallWidth = 50;
	public float bigWidth = 80;

	protected float sideSpeed = 7;
	protected float upSpeed = 3;
	protected float maxSpeed = 100;
	protected float scrollSpeed = 4;
	protected float inhaleTime = 3;
	
	protected float spdScroll = 20;
	protected float spdScrollIncrement = 5;

	protected string nextSpawnName = string.Empty;

	protected int nextSpawnIdx;

	protected bool stopOnFinish = true;

	protected void Awake()
	{
		// The area takes the screen size once at Awake and is not updated afterwards.
		screenRect = new Rect();
		screenRect.width = Screen.width;
		screenRect.height = Screen.height;

		// skin is always replaced by skinMobile; an empty GUISkin is created when that is missing,
		// so skin.button and skin.label are never null.
		skin = skinMobile;
		if(skin == null)
		{
			skin = (GUISkin)ScriptableObject.CreateInstance("GUISkin");
		}

		updateGUIDelegate = UpdateGUIShowSelection;

      if(spawner != null)
      {
         // Reads the prefab at the spawner's current index and caches both its name and the index.
         nextSpawnName = spawner.prefabs[spawner.nextSpawn].name;
         nextSpawnIdx = spawner.nextSpawn;
      }
	}

   // Update is called once per frame
   void Update()
   {
      if(spawner != null)
      {
         // Comparing against the cached index reloads the label only when the spawner's index has
         // changed outside this menu.
         if(nextSpawnIdx != spawner.nextSpawn)
         {
            nextSpawnName = spawner.prefabs[spawner.nextSpawn].name;
            nextSpawnIdx = spawner.nextSpawn;
         }
      }
   }

	void OnGUI()
	{
		if(updateGUIDelegate != null)
		{
			updateGUIDelegate();
		}
	}

	protected void UpdateGUIShowBtn()
	{
		GUILayout.BeginArea(screenRect);
      GUILayout.BeginVertical();

      GUILayout.BeginHorizontal();
      //menu
		GUILayout.BeginVertical();
		// Going back to the settings screen leaves the applied values in place until the next
		// StartGame.
		if(GUILayout.Button("Menu", skin.button))
		{
			updateGUIDelegate = UpdateGUIShowSelection;
		}
      GUILayout.Label(nextSpawnName, skin.label);
      GUILayout.BeginHorizontal();
		if(GUILayout.Button("Prev", skin.button))
		{
         PrevSpawner();
		}
      if(GUILayout.Button("Next", skin.button))
		{
         NextSpawner();
		}
      GUILayout.EndHorizontal();
      GUILayout.EndVertical();

		GUILayout.EndHorizontal();
      GUILayout.EndVertical();

		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	protected void UpdateGUIShowSelection()
	{
		GUILayout.BeginArea(screenRect);
		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Inhale time ", skin.label);
      // Each field allows five characters; when the text does not parse, for example when it is
      // empty, TryParse writes 0 into the field.
      float.TryParse(GUILayout.TextField(inhaleTime.ToString(), 5, skin.textField), out inhaleTime);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("1to1 Speed ", skin.label);
      float.TryParse(GUILayout.TextField(maxSpeed.ToString(), 5, skin.textField), out maxSpeed);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Scroll Speed ", skin.label);
      float.TryParse(GUILayout.TextField(scrollSpeed.ToString(), 5, skin.textField), out scrollSpeed);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("+Scroll Speed ", skin.label);
      float.TryParse(GUILayout.TextField(spdScroll.ToString(), 5, skin.textField), out spdScroll);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("+Speed Increment ", skin.label);
      float.TryParse(GUILayout.TextField(spdScrollIncrement.ToString(), 5, skin.textField), out spdScrollIncrement);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("Stop on Finish ", skin.label);
      // The toggle has no label of its own, so the label beside it names it.
      stopOnFinish = GUILayout.Toggle(stopOnFinish, string.Empty);
      GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		// Each button passes an index that StartGame maps to a game type: 0 follow, 1 joystick, 2
		// route.
		if(GUILayout.Button("1 to 1", skin.button))
		{
			StartGame(0);
		}
		if(GUILayout.Button("Joystick", skin.button))
		{
			StartGame(1);
		}
		if(GUILayout.Button("Waypoint", skin.button))
		{
			StartGame(2);
		}


		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}

	protected void StartGame(int type)
	{
		//set global values
		switch(type)
		{
		// Any other value leaves ModuleFinishLine.gameType unchanged.
		case 0:
			ModuleFinishLine.gameType = ModuleFinishLine.TYPE.FOLLOW;
			break;
		case 1:
			ModuleFinishLine.gameType = ModuleFinishLine.TYPE.JOYSTICK;
			break;
		case 2:
			ModuleFinishLine.gameType = ModuleFinishLine.TYPE.ROUTE;
			break;
		}

		//set boat values
		boat.maxSpeed = maxSpeed;
		// sideSpeed and upSpeed have no field on the settings screen, so they pass whatever they
		// hold, initially 7 and 3.
		boat.sideSpeed = sideSpeed;
		boat.upSpeed = upSpeed;

		//set breathcontorller values
		BreathingCalculator.SetCalibratedTime(inhaleTime);
		BreathingCalculator.Reset();

		//score
		GlobalSettings.bgScrollSpeed = scrollSpeed;

      WinConController.Reset();

      //win con values
      module.stopPlayerOnFinish = stopOnFinish;

		// Switches OnGUI to the in-game bar.
		updateGUIDelegate = UpdateGUIShowBtn;
	}

   protected void NextSpawner()
   {
      if(spawner == null)
      {
         return;
      }

      // With 4 prefabs, index 3 moves to 4 and wraps to 0.
      spawner.nextSpawn += 1;
      if(spawner.nextSpawn >= spawner.prefabs.Length)
      {
         spawner.nextSpawn = 0;
      }

      nextSpawnName = spawner.prefabs[spawner.nextSpawn].name;
      nextSpawnIdx = spawner.nextSpawn;
   }

   protected void PrevSpawner()
   {
      if(spawner == null)
      {
         return;
      }

      // With 4 prefabs, index 0 moves to -1 and wraps to 3.
      spawner.nextSpawn -= 1;
      if(spawner.nextSpawn < 0)
      {
         spawner.nextSpawn = spawner.prefabs.Length - 1;
      }

      nextSpawnName = spawner.prefabs[spawner.nextSpawn].name;
      nextSpawnIdx = spawner.nextSpawn;
   }

}
