/*
 * Holds the game's shared tuning values as statics: fixed tags and screen sizes, runtime flags,
 * time scales, breath timing, and the life, speed, fire and damage figures for each enemy type.
 * InitFromPlayerPref loads the persisted subset from PlayerPrefs, and SaveSettings writes the same
 * subset back, using each field's name as its key. Both methods pass calibratedInhaleTime on to
 * BreathingCalculator. DoInitSettings sets frame pacing, turns the dev menu off outside debug
 * builds and pushes the stored inhale time to the calculator. Other scripts read these fields
 * directly; for example, ExplosionController scales its animations and timer by moveTimescale.
 */
using UnityEngine;

/// <summary>
/// Every member is static or const, so there is one copy of each value, shared by every script that
/// reads or writes it.
/// </summary>
public class GlobalSettings {
	//all the setting are defined here

	//Tags
	public const string TAG_PLAYER = "Player";
	public const string TAG_ENEMY = "Enemy";
	public const string TAG_OBSTACLE = "Obstacle";
	public const string TAG_SHIP = "Ship";
	public const string TAG_PICKUP = "Pickup";
	public const string TAG_PATHER = "Pather";
	public const string TAG_WAYPOINTMARKER = "WaypointMarker";

	//World Dimension (common screen: iPhone)
	public const float screenHeight = 19.2f;
	public const float screenWidth = 10.8f;
	/// <summary>
	/// Half of screenWidth: 10.8 / 2 = 5.4. The two are set separately, so changing one does not
	/// change the other.
	/// </summary>
	public const float screenHalfWidth = 5.4f;
	public const float minScreenWidth = 10.4f;

	/// <summary>
	/// These runtime flags are not persisted and start from these values each run.
	/// </summary>
	public static bool gamePaused = false;
	public static bool bgMoving = false;
	public static bool enemyHold = false;//true: one shot, false: repeating

	/// <summary>
	/// FeedbackFormCacher uses this signature for its multicast per-frame updateDelegate.
	/// </summary>
	public delegate void DelegateVoid();

	public static Vector2 screenSizeInWorld; //retrieved from camera script

	//Background
	public static float bgScrollSpeed = 4f;
	public static float bgScrollSpeedDef = 4f;

	/// <summary>
	/// DoInitSettings sets this to false when the build is not a debug build, and it is never saved
	/// to PlayerPrefs.
	/// </summary>
	public static bool enableDevMenu = true;
	public static float validPressTime = 0.5f;

	//timescale
	public static float moveTimescale = 1;
	/// <summary>
	/// slowTimeScale is saved and loaded with the other settings, unlike moveTimescale and
	/// timescaleChangeRate, which always start from these defaults.
	/// </summary>
	public static float slowTimeScale = 0.1f;
	public static float timescaleChangeRate = 1f;

	//real life breath to time
	public static float playerSpeed = 1;//human pixel per second
	/// <summary>
	/// This value is used only when PlayerPrefs holds no saved value. DoInitSettings uses its own
	/// fallback for the calculator and leaves this field alone.
	/// </summary>
	public static float calibratedInhaleTime = 2.769231f;//created a point 9/11, 3.3s base
	public static float fingerYOffset = 0.7f;//spawnpoint offset from player
	public static float spawnMoreInterval = 0.5f;//interval (sec) to spawn more enemies on phase 4

	public static float maxPressTime = 4.5f;// min spawn interval is base time/time scale   // in seconds

	public static int vibrate = 0;

	//Enemy Control vars
	public static int spawnNum = 5;

	//immortal enemy
	public static float enemyLife = 0.5f;//originally oxygen
	public static float enemySpeed = 0.5f; //pixel per sec
	public static int enemyDmg = 10;//hp dec with freq. = 1.0f

	//behaviour variations
	public static float orbiterLife = 0.5f;
	public static float orbiterSpeed = 2.0f;//originally = 1s

	/// <summary>
	/// This value is paired with orbiterRadiusMax as a min and a max. The defaults of 2 and 3 keep
	/// the min below the max, and each is saved under its own key.
	/// </summary>
	public static float orbiterRadiusMin = 2;//originally 1.5f
	public static float orbiterRadiusMax = 3;//originally 2.5f

	public static float orbiterFireRateMin = 3f;//innovation = 1s
	public static float orbiterFireRateMax = 4f;//innovation = 1s
	public static float orbiterFireSpeed = 2.0f;//innovation = 1s
	public static int orbiterFireDamage = 10; //innovation = 10

	public static float boulderLife = 1.0f;
	public static float boulderSpeed = 0.5f;//innovation = 1.5f
	public static int boulderDamage = 500;//innovation = babies/toddler 363

	//b for breathing feedback on pusher
	public static float b_goodThreshold = 0.5f;
	/// <summary>
	/// The three feedback tiers pair a threshold with an XP award: good 0.5/50, great 0.35/100 and
	/// perfect 0.2/200. Each smaller threshold carries a larger award.
	/// </summary>
	public static int b_goodXP = 50;
	public static float b_greatThreshold = 0.35f;
	public static int b_greatXP = 100;
	public static float b_perfectThreshold = 0.2f;
	public static int b_perfectXP = 200;

	public static float jumperLife = 0.5f;
	public static float jumperStandTime = 2f; //Y
	public static float jumperJumpTime = 1.0f; //T
	public static float jumperJumpDistMax = 9f; //S;
	public static float jumperFireRate = 2f; //innovation = 1.0f
	public static float jumperFireSpeed = 2.0f; //original = 2
	public static float jumperScale = 1.5f;
	public static int jumperFireDamage = 10; //innovation = 10

	//spiral
	public static float spirallerLife = 0.5f;
	public static float spirallerRadiusStart = 4f;  //pixel
	public static float spirallerRadiusDecRate = 0.3f;//pixel   //pow mode = 0.6f
	public static float spirallerSpeed = 3f; //pixel per sec
	public static int spirallerCollideDmg = 10;//hp dec with freq. = 1.0f

	public static float spirallerFireRate = 3f; //1.0f
	public static float spirallerFireSpeed = 3.0f;
	public static int spirallerFireDmg = 10;
	//bouncer
	public static int bouncerDamage = 100;
	public static float bouncerSpeed = 3f; //pixel per sec //pow mode = 5.0f
	public static float bouncerLife = 1f; //time (sec) to disappear
	//directionalTarget
	//directionalTargetAngle between the player direction
	public static float directionalTargetAngle = 120f;
	public static float shielderLife = 1f;
	public static float shielderSpeed = 0.5f;
	public static float pusherLife = 1f;

	public static float timerTargetTime = 2f; //sec
	/// <summary>
	/// timerTargetTime is saved and loaded, but timerTargetLife is not, so timerTargetLife always
	/// starts from this default.
	/// </summary>
	public static float timerTargetLife = 0.1f;

	/// <summary>
	/// Each read passes the field's current value as its default, so a missing key leaves that
	/// value as it is. On a first run the compiled defaults stay, and any value set earlier in the
	/// run is kept for keys never saved.
	/// </summary>
	public static void InitFromPlayerPref() {
		//real life breath to time
		maxPressTime = PlayerPrefs.GetFloat ("maxPressTime", maxPressTime);
		playerSpeed = PlayerPrefs.GetFloat ("playerSpeed", playerSpeed);

		calibratedInhaleTime = PlayerPrefs.GetFloat ("calibratedInhaleTime", calibratedInhaleTime);
		// The calculator is updated right after the load, so it uses the stored inhale time rather
		// than the compiled default.
		BreathingCalculator.SetCalibratedTime (calibratedInhaleTime);//set it on calculator

		fingerYOffset = PlayerPrefs.GetFloat ("fingerYOffset", fingerYOffset);
		spawnMoreInterval = PlayerPrefs.GetFloat ("spawnMoreInterval", spawnMoreInterval);
		slowTimeScale = PlayerPrefs.GetFloat ("slowTimeScale", slowTimeScale);

		//Enemy Control vars
		spawnNum = PlayerPrefs.GetInt ("spawnNum", spawnNum);

		//immortal enemy
		enemyLife = PlayerPrefs.GetFloat ("enemyLife", enemyLife);
		enemySpeed = PlayerPrefs.GetFloat ("enemySpeed", enemySpeed);
		enemyDmg = PlayerPrefs.GetInt ("enemyDmg", enemyDmg);

		//behaviour variations
		orbiterLife = PlayerPrefs.GetFloat ("orbiterLife", orbiterLife);
		orbiterSpeed = PlayerPrefs.GetFloat ("orbiterSpeed", orbiterSpeed);

		orbiterRadiusMax = PlayerPrefs.GetFloat ("orbiterRadiusMax", orbiterRadiusMax);
		orbiterRadiusMin = PlayerPrefs.GetFloat ("orbiterRadiusMin", orbiterRadiusMin);

		orbiterFireRateMin = PlayerPrefs.GetFloat ("orbiterFireRateMin", orbiterFireRateMin);
		orbiterFireRateMax = PlayerPrefs.GetFloat ("orbiterFireRateMax", orbiterFireRateMax);
		orbiterFireSpeed = PlayerPrefs.GetFloat ("orbiterFireSpeed", orbiterFireSpeed);
		orbiterFireDamage = PlayerPrefs.GetInt ("orbiterFireDamage", orbiterFireDamage);

		boulderLife = PlayerPrefs.GetFloat ("boulderLife", boulderLife);
		boulderSpeed = PlayerPrefs.GetFloat ("boulderSpeed", boulderSpeed);
		boulderDamage = PlayerPrefs.GetInt ("boulderDamage", boulderDamage);

		//b
		b_goodThreshold = PlayerPrefs.GetFloat ("b_goodThreshold", b_goodThreshold);
		b_goodXP = PlayerPrefs.GetInt ("b_goodXP", b_goodXP);
		b_greatThreshold = PlayerPrefs.GetFloat ("b_greatThreshold", b_greatThreshold);
		b_greatXP = PlayerPrefs.GetInt ("b_greatXP", b_greatXP);
		b_perfectThreshold = PlayerPrefs.GetFloat ("b_perfectThreshold", b_perfectThreshold);
		b_perfectXP = PlayerPrefs.GetInt ("b_perfectXP", b_perfectXP);

		vibrate = PlayerPrefs.GetInt("vibrate", vibrate);

		jumperLife = PlayerPrefs.GetFloat ("jumperLife", jumperLife);
		jumperStandTime = PlayerPrefs.GetFloat ("jumperStandTime", jumperStandTime);
		jumperJumpTime = PlayerPrefs.GetFloat ("jumperJumpTime", jumperJumpTime);
		jumperJumpDistMax = PlayerPrefs.GetFloat ("jumperJumpDistMax", jumperJumpDistMax);
		jumperFireRate = PlayerPrefs.GetFloat ("jumperFireRate", jumperFireRate);
		jumperFireSpeed = PlayerPrefs.GetFloat ("jumperFireSpeed", jumperFireSpeed);
		jumperScale = PlayerPrefs.GetFloat ("jumperScale", jumperScale);
		jumperFireDamage = PlayerPrefs.GetInt ("jumperFireDamage", jumperFireDamage);

		//spiral
		spirallerLife = PlayerPrefs.GetFloat ("spirallerLife", spirallerLife);
		spirallerRadiusStart = PlayerPrefs.GetFloat ("spirallerRadiusStart", spirallerRadiusStart);
		spirallerRadiusDecRate = PlayerPrefs.GetFloat ("spirallerRadiusDecRate", spirallerRadiusDecRate);
		spirallerSpeed = PlayerPrefs.GetFloat ("spirallerSpeed", spirallerSpeed);
		spirallerCollideDmg = PlayerPrefs.GetInt ("spirallerCollideDmg", spirallerCollideDmg);

		spirallerFireRate = PlayerPrefs.GetFloat ("spirallerFireRate", spirallerFireRate);
		spirallerFireSpeed = PlayerPrefs.GetFloat ("spirallerFireSpeed", spirallerFireSpeed);
		spirallerFireDmg = PlayerPrefs.GetInt ("spirallerFireDmg", spirallerFireDmg);
		//bouncer
		bouncerDamage = PlayerPrefs.GetInt ("bouncerDamage", bouncerDamage);
		bouncerSpeed = PlayerPrefs.GetFloat ("bouncerSpeed", bouncerSpeed);
		bouncerLife = PlayerPrefs.GetFloat ("bouncerLife", bouncerLife);
		//directionalTarget
		//directionalTargetAngle between the player direction
		directionalTargetAngle = PlayerPrefs.GetFloat ("directionalTargetAngle", directionalTargetAngle);

		shielderSpeed = PlayerPrefs.GetFloat ("shielderSpeed", shielderSpeed);
		shielderLife = PlayerPrefs.GetFloat ("shielderLife", shielderLife);
		pusherLife = PlayerPrefs.GetFloat ("pusherLife", pusherLife);

		// Keys not read here, such as those for timerTargetLife, bgScrollSpeed and validPressTime,
		// are never loaded, so those fields always start from their defaults.
		timerTargetTime =  PlayerPrefs.GetFloat ("timerTargetTime", timerTargetTime);
	}

	/// <summary>
	/// Writes the same keys that InitFromPlayerPref reads. The two methods are linked only by
	/// matching key strings, so a key renamed in one but not the other stops that setting from
	/// persisting.
	/// </summary>
	public static void SaveSettings() {
		PlayerPrefs.SetFloat ("maxPressTime", maxPressTime);
		PlayerPrefs.SetFloat ("playerSpeed", playerSpeed);

		PlayerPrefs.SetFloat ("fingerYOffset", fingerYOffset);
		PlayerPrefs.SetFloat ("spawnMoreInterval", spawnMoreInterval);

		PlayerPrefs.SetFloat ("calibratedInhaleTime", calibratedInhaleTime);
		BreathingCalculator.SetCalibratedTime (calibratedInhaleTime);//set it on calculator
		
		//Enemy Control vars
		PlayerPrefs.SetInt ("spawnNum", spawnNum);
		// slowTimeScale is saved here among the enemy values but is loaded with the breath values
		// in InitFromPlayerPref. The key names link the two methods, not the order of the calls.
		PlayerPrefs.SetFloat ("slowTimeScale", slowTimeScale);

		//immortal enemy
		PlayerPrefs.SetFloat ("enemyLife", enemyLife);
		PlayerPrefs.SetFloat ("enemySpeed", enemySpeed);
		PlayerPrefs.SetInt ("enemyDmg", enemyDmg);
		
		//behaviour variations
		PlayerPrefs.SetFloat ("orbiterLife", orbiterLife);
		PlayerPrefs.SetFloat ("orbiterSpeed", orbiterSpeed);
		
		PlayerPrefs.SetFloat ("orbiterRadiusMax", orbiterRadiusMax);
		PlayerPrefs.SetFloat ("orbiterRadiusMin", orbiterRadiusMin);
		
		PlayerPrefs.SetFloat ("orbiterFireRateMin", orbiterFireRateMin);
		PlayerPrefs.SetFloat ("orbiterFireRateMax", orbiterFireRateMax);
		PlayerPrefs.SetFloat ("orbiterFireSpeed", orbiterFireSpeed);
		PlayerPrefs.SetInt ("orbiterFireDamage", orbiterFireDamage);
		
		PlayerPrefs.SetFloat ("boulderLife", boulderLife);
		PlayerPrefs.SetFloat ("boulderSpeed", boulderSpeed);
		PlayerPrefs.SetInt ("boulderDamage", boulderDamage);

		//b
		PlayerPrefs.SetFloat ("b_goodThreshold", b_goodThreshold);
		PlayerPrefs.SetInt ("b_goodXP", b_goodXP);
		PlayerPrefs.SetFloat ("b_greatThreshold", b_greatThreshold);
		PlayerPrefs.SetInt ("b_greatXP", b_greatXP);
		PlayerPrefs.SetFloat ("b_perfectThreshold", b_perfectThreshold);
		PlayerPrefs.SetInt ("b_perfectXP", b_perfectXP);

		PlayerPrefs.SetInt("vibrate", vibrate);

		PlayerPrefs.SetFloat ("jumperLife",jumperLife);
		PlayerPrefs.SetFloat ("jumperStandTime", jumperStandTime);
		PlayerPrefs.SetFloat ("jumperJumpTime",jumperJumpTime);
		PlayerPrefs.SetFloat ("jumperJumpDistMax", jumperJumpDistMax);
		PlayerPrefs.SetFloat ("jumperFireRate", jumperFireRate);
		PlayerPrefs.SetFloat ("jumperFireSpeed", jumperFireSpeed);
		PlayerPrefs.SetFloat ("jumperScale", jumperScale);
		PlayerPrefs.SetInt ("jumperFireDamage", jumperFireDamage);

		//spiral
		PlayerPrefs.SetFloat ("spirallerLife", spirallerLife);
		PlayerPrefs.SetFloat ("spirallerRadiusStart", spirallerRadiusStart);
		PlayerPrefs.SetFloat ("spirallerRadiusDecRate", spirallerRadiusDecRate);
		PlayerPrefs.SetFloat ("spirallerSpeed", spirallerSpeed);
		PlayerPrefs.SetInt ("spirallerCollideDmg", spirallerCollideDmg);
		
		PlayerPrefs.SetFloat ("spirallerFireRate", spirallerFireRate);
		PlayerPrefs.SetFloat ("spirallerFireSpeed", spirallerFireSpeed);
		PlayerPrefs.SetInt ("spirallerFireDmg", spirallerFireDmg);

		//bouncer
		PlayerPrefs.SetInt ("bouncerDamage", bouncerDamage);
		PlayerPrefs.SetFloat ("bouncerSpeed", bouncerSpeed);
		PlayerPrefs.SetFloat ("bouncerLife", bouncerLife);
		//directionalTarget
		//directionalTargetAngle between the player direction
		PlayerPrefs.SetFloat ("directionalTargetAngle", directionalTargetAngle);

		PlayerPrefs.SetFloat ("shielderLife", shielderLife);
		PlayerPrefs.SetFloat ("shielderSpeed", shielderSpeed);
		PlayerPrefs.SetFloat ("pusherLife", pusherLife);

		PlayerPrefs.SetFloat ("timerTargetTime", timerTargetTime);
	}

	public static void DoInitSettings() {

		QualitySettings.vSyncCount = 0;//will crash otherwise
		// With vSyncCount at 0, Unity paces frames by targetFrameRate, which here caps the game at
		// 30 frames per second.
		Application.targetFrameRate = 30;

		// Debug.isDebugBuild is true in the editor and in development builds, so there the dev
		// menu keeps its default of true.
		if (!Debug.isDebugBuild) {
			enableDevMenu = false;
		}

		// Reads the saved inhale time with a fallback of 3.0 and passes it straight to
		// BreathingCalculator. calibratedInhaleTime itself is not assigned here, so the field and
		// the calculator may differ until InitFromPlayerPref runs.
		float breathDur = PlayerPrefs.GetFloat ("calibratedInhaleTime", 3.0f);
		BreathingCalculator.SetCalibratedTime (breathDur);//set it on calculator
	}

}
