/*
 * Keeps state shared across scenes in one ScriptableObject singleton: the selected aya range, user
 * info, the database connection, the daily-plan picker mode and a stack of visited scene names.
 * Instance() hands out the object held by the nested class, which is created on first access and
 * reused after that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// Singleton object
public sealed class GameManager: ScriptableObject
{
	public int data1;
	public int data2;
	public string data3;

	public AyaRange selectedAyaRange;
	public MemorizeNavigationItem selectedNavigationItem;
	public CategorizeType categorizeType;
	public PostMemorizeType postMemorizeType;
	public Config config;
	public QuranDBConnect quranDB;
	public UserInfo currentUserInfo;
	public int selectedUserNameIndex;
	public bool considerUserReciter;
	public DailyPlanUserSelectingType dailyPlanUserSelectingType;
	public Stack<string> scenesStack;
	public bool lastSceneIsPoppedByBackButton;

	private GameManager() {
		this.selectedUserNameIndex = 0;
		this.considerUserReciter = false;
		this.quranDB = new QuranDBConnect();
		this.currentUserInfo = new UserInfo();
		this.dailyPlanUserSelectingType = DailyPlanUserSelectingType.UserSelectingStartSura; 
		this.scenesStack = new Stack<string>();
		this.lastSceneIsPoppedByBackButton = false;
  	}
	
	public void AllowAllOrientations() {
		bool enableOrientation = true;      
		Screen.autorotateToPortraitUpsideDown = enableOrientation;
		Screen.autorotateToPortrait = enableOrientation;
		Screen.autorotateToLandscapeRight = enableOrientation;
		Screen.autorotateToLandscapeLeft = enableOrientation;
	}
	
	public void PreventAllOrientations() {
		bool disableOrientation = false;      
		Screen.autorotateToPortraitUpsideDown = disableOrientation;
		Screen.autorotateToPortrait = disableOrientation;
		Screen.autorotateToLandscapeRight = disableOrientation;
		Screen.autorotateToLandscapeLeft = disableOrientation;
	}

	void Start () {
	}

	public void PushScene(string scene) {
		// A scene is pushed only when the stack is empty or its top differs, so repeat visits
		// don't pile up back to back.
		if (this.scenesStack.Count < 1 || this.scenesStack.Peek() != scene)
			this.scenesStack.Push(scene);
	}

	public void Init() {
	}

	void Update () {
	}
	
	void Awake() {
		DontDestroyOnLoad(this);
		// Config reads the screen size, which the engine allows from Awake but not from a constructor.
		this.config = new Config ();
	}

    public static GameManager Instance()
    {
		return Nested.instance;
    }

	class Nested
	{
		/// <summary>
		/// CreateInstance runs the private constructor and then Awake, which sets config before the
		/// instance is first returned.
		/// </summary>
		internal static readonly GameManager instance = (GameManager) ScriptableObject.CreateInstance("GameManager");

		/// <summary>
		/// The explicit static constructor keeps the field from being initialized before Nested is
		/// first used.
		/// </summary>
		static Nested()
		{
		}
	
	}
}
