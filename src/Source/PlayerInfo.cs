/*
 * Keeps the player's saved progress in one MonoBehaviour instance that lasts across scene loads,
 * and exposes it through static members that forward to that instance. Awake builds the
 * collections and calls _Init. _Init does nothing until the "Levels" data is loaded; then it sizes
 * the per-level arrays from LevelInfo, fills them from PlayerPrefs through _Load, and calls _Reset
 * if nothing was saved before. Many mutators end by calling Save, which rewrites the whole state
 * into PlayerPrefs as strings: entries separated by ';', with '=' or ',' inside each entry. Items
 * are keyed by item id plus "_" plus slot name. Levels track a current day index, and stars and
 * retries for each day.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PlayerInfo : MonoBehaviour {
	
	/// <summary>
	/// Set by the first Awake to run. Every static member dereferences it, so calling one before
	/// Awake throws a NullReferenceException.
	/// </summary>
	private static PlayerInfo _instance = null;
	
	/// <summary>
	/// Each entry is itemId + "_" + slot name, for example "anti_infantry_gun_MACHINE_GUN_L".
	/// </summary>
	public HashSet<string> unlockedItems;
	/// <summary>
	/// Holds slot names produced by SlotEnum.ToString.
	/// </summary>
	public HashSet<string> unlockedSlots;
	/// <summary>
	/// Maps an itemId_slot key to the purchased upgrade level; GetItemLevel returns -1 for keys not
	/// present here.
	/// </summary>
	public Dictionary<string, int> purchasedItems;
	/// <summary>
	/// Holds the equipped item id for each slot, at most one per slot.
	/// </summary>
	public Dictionary<SlotEnum, string> bunkerItems;
	public Dictionary<string, bool> tutorialDone;		// record which tutorials have been viewed
	public Dictionary<string, bool> popupDone;			// record which popups have been viewed
	
	/// <summary>
	/// Current day index for each level. -1 means locked; IsLevelUnlocked tests for a value greater
	/// than -1.
	/// </summary>
	public int[] levelDays;
	/// <summary>
	/// Indexed [level][day]; _Init sizes each inner array to that level's day count.
	/// </summary>
	public int[][] levelRetries;
	/// <summary>
	/// Best star count for each [level][day]. _UpdateStars only ever raises it; _ResetStars and
	/// _Reset zero it.
	/// </summary>
	public int[][] levelStars;
	public bool[] levelFinished;
	protected int score;
	protected int purchasedMedals;
	/// <summary>
	/// Keyed by level id string rather than by level index.
	/// </summary>
	public Dictionary<string, int> survivalBest;
	
	// the level we came from if the user chooses to play survival
	protected int prevLevel;
	/// <summary>
	/// Highest index passed to UnlockLevel. After loading it is at least currentLevel.
	/// </summary>
	protected int maxUnlockedLevel;
	
	/// <summary>
	/// _Save always writes 1 for this flag, so it is false only when nothing has been saved yet;
	/// _Init uses that to run _Reset once.
	/// </summary>
	protected bool wasAlreadyRun;
	
	protected bool survivalPurchased;
	protected bool missionsPurchased;
	protected bool multiplier3xPurchased;
	
	protected float soundVolume = 1.0f;
	
	/// <summary>
	/// Countdown that _UpdateRateApp decrements; _Load replaces this default with the stored value,
	/// or 3 when none is stored.
	/// </summary>
	protected int daysToRateApp = 2;
	
	protected bool alreadyRated;
	protected bool shouldRateApp;
	
	protected bool gameFinished;
	
	/// <summary>
	/// When true, MissionsPurchased and SurvivalPurchased report true whatever was bought.
	/// </summary>
	static bool DEBUG = false;
	
	/// <summary>
	/// Stays -1 until _Load or _Reset assigns it. LevelDay(-1) would index levelDays with -1 and
	/// throw.
	/// </summary>
	protected int currentLevel = -1;
	
	protected bool isRepeatingLevel = false;
	
	// day where last time the user watched an ad
	protected int lastAdPhase = -999;
	
	protected bool isPublishingFacebook = false;
	protected bool isPublishingTwitter = false;
	
	/// <summary>
	/// A second copy destroys its own GameObject and returns, so the first instance and its loaded
	/// state are kept. The collections are built before _Init because _Load clears and fills them.
	/// </summary>
	void Awake () {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		
		Go.validateTargetObjectsEachTick = false;
		
		DontDestroyOnLoad(gameObject);
		
		unlockedItems = new HashSet<string>();
		unlockedSlots = new HashSet<string>();
		purchasedItems = new Dictionary<string, int>();
		bunkerItems = new Dictionary<SlotEnum, string>();
		tutorialDone = new Dictionary<string, bool>();
		popupDone = new Dictionary<string, bool>();
		survivalBest = new Dictionary<string, int>();
		
		// Loaded here as well as in _Load, so the sound setting applies even when _Init returns
		// early because the level data is not loaded yet.
		LoadSoundInfo();
		
		_Init();
	}
	
	/// <summary>
	/// Re-runs the loading sequence, for example once the level data has become available after
	/// Awake.
	/// </summary>
	public static void Init () {
		_instance._Init();
	}
	
	public void _Init () {
		
		// The arrays are sized from LevelInfo, so nothing can be built without the level data.
		// Until this check passes, levelDays, levelStars and the other arrays stay null and the
		// level methods throw.
		if(!XmlNetLoader.IsLoaded("Levels")){
			return;
		}
		
		levelDays = new int[LevelInfo.LevelCount];
		
		// Every level starts locked at -1; _Load then overwrites the levels that have saved
		// values.
		for(int i = 0; i < levelDays.Length; i ++) {
			levelDays[i] = -1;
		}
		levelFinished = new bool[LevelInfo.LevelCount];
		
		for(int i = 0; i < levelFinished.Length; i ++) {
			levelFinished[i] = false;
		}
		
		levelStars = new int[LevelInfo.LevelCount][];
		for(int i = 0; i < levelStars.Length; i ++) {
			// Each inner array has one slot per day of that level.
			levelStars[i] = new int[LevelInfo.Get(i).days.Count];
		}
		
		levelRetries = new int[LevelInfo.LevelCount][];
		
		for(int i = 0; i < levelRetries.Length; i ++) {
			levelRetries[i] = new int[LevelInfo.Get(i).days.Count];
		}
		
		// _Load writes into the arrays by index, so they must be sized before it runs.
		_Load();
		
		_LoadGameCenter();
		
		// On a first run _Reset replaces whatever _Load produced with the starter state and saves
		// it.
		if(!wasAlreadyRun) {
			_Reset();
		}
	}
	
	private void _LoadGameCenter() {
	}
	
	public static bool ShouldRateApp{
		get { 
			return _instance.shouldRateApp; 
		} 
		set { 
			_instance.shouldRateApp = true; _instance.alreadyRated = false;
		} 
		
		
	}
		
	
	public static void RateApp() {		
		if(!_instance.shouldRateApp || _instance.alreadyRated) {
			return;
		}
		
		Debugger.Log("rate app");
		
		_instance.shouldRateApp = false;
		_instance.alreadyRated = true;
		Save();
		
		Application.OpenURL("market://details?id=" + GameManager.PRODUCT_ID);
	}
	
	/// <summary>
	/// Clears the pending flag but does not set alreadyRated, so _UpdateRateApp can raise the
	/// prompt again after the next countdown. shouldRateApp is not written by _Save, so this needs
	/// no save.
	/// </summary>
	public static void DontRateApp() {
		if(!_instance.shouldRateApp || _instance.alreadyRated) {
			return;
		}
		_instance.shouldRateApp = false;
	}
	
	// report the score to gamecenter / google play services
	public static void SetScoreToGameCenter(int score, string leaderBoardId) {
		// Forwards to the instance method, which passes the score straight on to
		// SocialManager.ReportScore.
		_instance._SetScoreToGameCenter(score, leaderBoardId);
	}
	
	private void _SetScoreToGameCenter(int score, string leaderBoardId) {
		SocialManager.ReportScore(score, leaderBoardId);
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Providers are compared by toInt. Providers other than Facebook and Twitter change nothing,
	/// but Save still runs.
	/// </summary>
	public static void SetIsPublishing(Soomla.Profile.Provider provider) {
		if(provider.toInt() == Soomla.Profile.Provider.FACEBOOK.toInt()) {
			_instance.isPublishingFacebook = true;
		}
		
		if(provider.toInt() == Soomla.Profile.Provider.TWITTER.toInt()) {
			_instance.isPublishingTwitter = true;	
		}
		
		Save();
	}
	
	/// <summary>
	/// Only Facebook and Twitter are tracked; any other provider reports false.
	/// </summary>
	public static bool IsPublishing(Soomla.Profile.Provider provider) {
		if(provider.toInt() == Soomla.Profile.Provider.FACEBOOK.toInt()) {
			return _instance.isPublishingFacebook;
		}
		
		if(provider.toInt() == Soomla.Profile.Provider.TWITTER.toInt()) {
			return _instance.isPublishingTwitter;	
		}
		
		return false;
	}
	
	/// <summary>
	/// A level is unlocked once its day index is 0 or more. Indexes at or past levelDays.Length
	/// also report false, because LevelDay returns -1 for them.
	/// </summary>
	public static bool IsLevelUnlocked(int levelNo) {
		return LevelDay(levelNo) > -1;
	}
	
	/// <summary>
	/// levelNo must be a valid index into levelFinished; unlike SetLevelFinished, this getter does
	/// no range check.
	/// </summary>
	public static bool IsLevelFinished(int levelNo) {
		return _instance.levelFinished[levelNo];
	}
	
	public static void SetLevelFinished(int levelNo, bool val) {
		// Out-of-range level numbers are ignored and nothing is saved.
		if(levelNo >= 0 && levelNo < _instance.levelFinished.Length) {
			_instance.levelFinished[levelNo] = val;
			Save();
		}
	}
	
	/// <summary>
	/// The max only grows. A level that is already unlocked keeps its day: if levelDays[2] is 3, it
	/// stays 3, and only -1 becomes 0.
	/// </summary>
	public static void UnlockLevel(int levelNo) {
		_instance.maxUnlockedLevel = Math.Max(_instance.maxUnlockedLevel, levelNo);
		
		if(_instance.levelDays[levelNo] < 0) {
			_instance.levelDays[levelNo] = 0;
		}
		Save();
	}
	
	public static bool IsSurvival {
		get {
			// Survival is decided by the current Level object; a null object counts as not
			// survival.
			return CurrentLevelObj != null && LevelInfo.IsSurvival(CurrentLevelObj);
		}
	}
	
	public static Day CurrentLevelDayObj {
		get {
			int index = LevelDay(_instance.currentLevel);
			// A negative day index means the level is locked. Survival levels then fall back to
			// their first day; any other level returns null.
			if(index < 0) {
				// hack
				if(IsSurvival) {
					return LevelInfo.Get(_instance.currentLevel).days[0];
				}
				return null;
			}
			return LevelInfo.Get(_instance.currentLevel).days[index];
		}
	}
	
	public static int CurrentLevelDay {
		get {
			return LevelDay(_instance.currentLevel);
		}
	}
	
	public static int MaxUnlockedLevelDay {
		get {
			// Clamped so that a locked max level gives 0 rather than -1.
			return Math.Max(0, LevelDay(_instance.maxUnlockedLevel));
		}
	}
	
	public static int LevelDay(int levelNo) {
		// Only the upper bound is checked; a negative levelNo throws.
		if(levelNo >= _instance.levelDays.Length) {
			return -1;
		}
		return _instance.levelDays[levelNo];
	}
	
	public static void SetLevelDay(int levelNo, int day) {
		// Writes the day without a range check, so a negative value locks the level again.
		_instance.levelDays[levelNo] = day;	
		Save();
	}
	
	public static void NextLevelDay() {
		int i = _instance.levelDays[CurrentLevel];
		
		// Advances only while another day remains. With 5 days, index 4 stays at 4.
		if(i < LevelInfo.LevelDayCount(CurrentLevel) - 1) {
			_instance.levelDays[CurrentLevel] ++;
			Save();
		}
	}
	
	public static int GetItemLevel(string itemId, SlotEnum slot) {
		// Looks up the same itemId_slot key that PurchaseItem writes.
		if (_instance.purchasedItems.ContainsKey(itemId + "_" + slot)) {
			return _instance.purchasedItems[itemId + "_" + slot];
		}
		return -1;
	}
	
	public static ShopItem GetItem(SlotEnum slot) {
		if (_instance.bunkerItems.ContainsKey(slot)) {
			// Returns the ShopItem for the equipped id, or null when the slot is empty.
			return ItemInfo.GetById(_instance.bunkerItems[slot]);
		}
		return null;
	}
	
	public static bool IsItemUnlocked(string itemId, SlotEnum slot) {
		bool ret = _instance.unlockedItems.Contains(itemId + "_" + slot);
		
		// Once the game is finished, querying an item unlocks it and saves it, so this getter can
		// write to PlayerPrefs.
		if(!ret && GameFinished) {
			UnlockItem(itemId, slot);
			ret = true;
		}

		return ret;
	}
	
	public static bool IsItemPurchased(string itemId, SlotEnum slot) {
		return _instance.purchasedItems.ContainsKey(itemId + "_" + slot);
	}
	
	public static bool IsItemEquipped(string itemId, SlotEnum slot) {
		if (_instance.bunkerItems.ContainsKey(slot)) {
			return _instance.bunkerItems[slot] == itemId;
		}
		return false;
	}
	
	public static bool CanAffordItem(ShopItem item, int level) {
		// An item is affordable when its price at that level is at most the current Score.
		return item.PriceAtLevel(level) <= Score;
	}
	
	public static void EquipItem(string itemId, SlotEnum slot) {
		// Replaces whatever item was equipped in the slot before.
		_instance.bunkerItems[slot] = itemId;
		Save();
	}
	
	public static void PurchaseItem (ShopItem item, int level, SlotEnum slot, bool decreaseScore) {
		// Passing false grants the level for free, as _Reset does for the starter gun. Buying
		// again overwrites the stored level.
		if(decreaseScore) {
			PlayerInfo.Score -= item.PriceAtLevel(level);
		}
		
		_instance.purchasedItems[item.id + "_" + slot] = level;
		
		Save();
	}
	
	public static void PurchaseItem (ShopItem item, int level, SlotEnum slot) {
		PurchaseItem(item, level, slot, true);
	}
	
	public static void UnlockItem(string itemId, SlotEnum slot) {
		// Adding a key the set already holds changes nothing, but Save still runs.
		_instance.unlockedItems.Add(itemId + "_" + slot);
		Save();
	}
	
	public static void UnlockSlot(SlotEnum slot) {
		// Uses the same enum-name form that IsSlotUnlocked looks up.
		_instance.unlockedSlots.Add(slot.ToString());
		Save();
	}
	
	public static bool IsSlotUnlocked(SlotEnum slot) {
		return _instance.unlockedSlots.Contains(slot.ToString());
	}
	
	public static void UpdateStars(int starCount) {
		_instance._UpdateStars(starCount);
	}

	public void _UpdateStars(int starCount) {
		// Indexes by CurrentLevel and CurrentLevelDay, so the current level must be unlocked (day
		// ≥ 0). Lower or equal counts are not stored.
		if(starCount > levelStars[CurrentLevel][CurrentLevelDay]) {
			levelStars[CurrentLevel][CurrentLevelDay] = starCount;
			Save();
		}
	}
	
	public static void UpdateRateApp() {
		_instance._UpdateRateApp();
	}
	
	public void _UpdateRateApp() {
		// After the player has rated, the countdown stops for good.
		if(this.alreadyRated) {
			return;
		}
		
		// With the loaded default of 3, the third call reaches 0, turns the prompt on and starts a
		// new countdown of 3.
		this.daysToRateApp --;
		if(this.daysToRateApp <= 0) {
			// every 3 days set the shouldRateApp to true
			this.daysToRateApp = 3;
			this.shouldRateApp = true;
		}
		
		Save();
	}
	
	public static void UpdateRetries() {
		// Survival runs keep no retry counts.
		if(IsSurvival) {
			return;
		}
		
		_instance.levelRetries[CurrentLevel][CurrentLevelDay] ++;
		Save();
	}
	
	public static void ResetRetries(int lev, int day) {
		// The survival check looks at the current level, not at lev.
		if(IsSurvival) {
			return;
		}
		
		_instance.levelRetries[lev][day] = 0;
		Save();
	}
	
	public static int GetRetries(int lev, int day) {
		if(IsSurvival) {
			return 0;
		}		
		
		return _instance.levelRetries[lev][day];
	}
	
	public static int GetRetries() {
		// In survival this returns 0 without reading the arrays, where the survival day index may
		// be negative.
		if(IsSurvival) {
			return 0;
		}
		
		return GetRetries(CurrentLevel, CurrentLevelDay);
	}
	
	public static bool IsTutorialDone(string tutId) {
		return _instance._IsTutorialDone(tutId);
	}
	
	public bool _IsTutorialDone(string tutId) {
		// Tutorials never recorded count as not done.
		if(tutorialDone.ContainsKey(tutId)) {
			return tutorialDone[tutId];
		}
		
		return false;
	}
	
	public static void SetTutorialDone(string tutId, bool val) {
		_instance.tutorialDone[tutId] = val;
		Save();
	}
	
	public static bool IsPopupDone(string unitId) {
		return _instance._IsPopupDone(unitId);
	}
	
	public bool _IsPopupDone(string unitId) {
		// Popups never recorded count as not done.
		if(popupDone.ContainsKey(unitId)) {
			return popupDone[unitId];
		}
		
		return false;
	}
	
	public static void SetPopupDone(string unitId, bool val) {
		_instance.popupDone[unitId] = val;
		Save();
	}
	
	public static int GetStarCountForLevel (int levelNo) {
		return _instance._GetStarCountForLevel(levelNo);
	}
	
	/// <summary>
	/// Averages stars over the days already passed: the current day index for an unfinished level,
	/// or every day once it is finished. Example: index 3 with stars 3, 2, 2 gives 7 / 3 = 2.33,
	/// truncated to 2. A locked level (-1) runs no loop iterations and returns 0.
	/// </summary>
	public int _GetStarCountForLevel (int levelNo) {
		float starSum = 0;
		
		int filledLevelsCount = 0;
		
		int days = levelDays[levelNo];
		
		if(IsLevelFinished(levelNo)) {
			days = LevelInfo.LevelDayCount(levelNo);
		}

		for(int i = 0; i < days; i ++) {
			starSum += levelStars[levelNo][i];
			filledLevelsCount ++;
		}
		
		if(filledLevelsCount == 0) {
			return 0;
		}
		
		return (int)(starSum / filledLevelsCount);
	}
	
	public static int GetStarCountForDay (int levelNo, int day) {
		return _instance._GetStarCountForDay(levelNo, day);
	}
	
	public int _GetStarCountForDay (int levelNo, int day) {
		// No range checks; both indexes must be valid.
		return levelStars[levelNo][day];
	}
	
	public static void ResetStars(int levelNo) {
		_instance._ResetStars(levelNo);
	}
	
	public void _ResetStars(int levelNo) {
		// Clears every day of the level but leaves its day index and finished flag alone.
		for(int i = 0; i < levelStars[levelNo].Length; i ++) {
			levelStars[levelNo][i] = 0;
		}
		
		Save();
	}
	
	public static void ResetLevelDays(int levelNo) {
		_instance._ResetLevelDays(levelNo);
	}
	
	public void _ResetLevelDays(int levelNo) {
		// Setting the day to 0 also unlocks a locked level.
		levelDays[levelNo] = 0;
		Save();
	}
	
	public static int Score {
		get { 
			return _instance.score;
		} 
		set {
			// The score is capped at 9999999 and shown on the display. The setter does not save;
			// the new value is persisted by the next Save.
			if(value > 9999999){
				_instance.score = 9999999;
			}else{
				_instance.score = value;
			}
			
			ScoreDisplay.SetScore(_instance.score);
		}
	}
	
	///this is the score the player has purchased for real with $$$
	public static int PurchasedMedals {
		get {
			return _instance.purchasedMedals;
		}
		// Not saved here; the value reaches PlayerPrefs on the next Save, and _Reset restores
		// Score from it.
		set {
			_instance.purchasedMedals = value;
		}
	}
	
	public static bool GameFinished {
		get {
			return _instance.gameFinished;
		}
		// Not saved by the setter; the value is persisted on the next Save.
		set {
			_instance.gameFinished = value;
		}
	}
	
	public static int SurvivalBest (string levelId) {
		// Levels without a record report 0.
		if (_instance.survivalBest.ContainsKey(levelId)) {
			return _instance.survivalBest[levelId];
		}
		return 0;
	}
	
	/// <summary>
	/// save this if it's the highest score
	/// </summary>
	public static bool UpdateSurvivalBest (int points, string levelId) {
		// Only strictly higher points replace the record, so a tie returns false and saves
		// nothing.
		if (points > SurvivalBest(levelId)) {
			_instance.survivalBest[levelId] = points;
			Save();
			return true;
		}		
		return false;
	}
	
	public static bool SoundEnabled {
		get {
			return _instance.soundVolume > 0.0f;
		}
		set {
			// Stored as a volume of exactly 1 or 0, which is what _Load and LoadSoundInfo test
			// against.
			_instance.soundVolume = value ? 1: 0;
			SoundManager.SetEnabled(value);
			
			Save();
		}
	}
	
	public static int CurrentLevel {
		get { 
			return _instance.currentLevel;
		} 
		set {
			
			//save current selection if selecting survival
			if(LevelInfo.IsSurvivalInt(value) && !LevelInfo.IsSurvivalInt(_instance.currentLevel)) {
				_instance.prevLevel = _instance.currentLevel;
			}
			
			_instance.currentLevel = value;
			
			// dont save for survival
			if(!LevelInfo.IsSurvival(CurrentLevelObj)) {
				Save();
			}
		}
	}
	
	/// <summary>
	/// Setting this neither saves nor checks it against currentLevel.
	/// </summary>
	public static int MaxUnlockedLevel {
		get {
			return _instance.maxUnlockedLevel;
		}
		set {
			_instance.maxUnlockedLevel = value;
		}
	}
	
	public static Level CurrentLevelObj {
		get {
			return LevelInfo.Get(_instance.currentLevel);
		}
	}
	
	public static bool IsRepeatingLevel {
		get {
			return _instance.isRepeatingLevel;
		}
		set {
			_instance.isRepeatingLevel = value;
		}
	}
	
	public static void RestoreCurrentLevel() {
		// Also restores when the index lies beyond the regular level count.
		if((CurrentLevelObj != null && LevelInfo.IsSurvival(CurrentLevelObj)) || CurrentLevel >= LevelInfo.LevelCount) {
			_instance.currentLevel = _instance.prevLevel;
		}
	}
	
	// if has missions dlc enabled
	public static bool MissionsPurchased {
		get {
			// True from the stored flag, from the store reporting either pack, or from DEBUG.
			return _instance.missionsPurchased || D39StoreAssets.ItemExists("missions") || 
						D39StoreAssets.ItemExists("missions_survival") || DEBUG;
		}
		set {
			_instance.missionsPurchased = value;
		}
	}
	
	// if has survival dlc enabled
	public static bool SurvivalPurchased {
		get {
			// True from the stored flag, from the store reporting either pack, or from DEBUG.
			return _instance.survivalPurchased || D39StoreAssets.ItemExists("survival") || 
						D39StoreAssets.ItemExists("missions_survival") || DEBUG;
		}
		set {
			_instance.survivalPurchased = value;
		}
	}
	
	// if has multiplier level 1 enabled
	public static bool Multiplier3xPurchased {
		get {
			// DEBUG does not affect this one.
			return _instance.multiplier3xPurchased || D39StoreAssets.ItemExists("multiplier_3x");
		}
		set {
			_instance.multiplier3xPurchased = value;
		}
	}
	
	public static int LastAdPhase {
		get {
			return _instance.lastAdPhase;
		}
		set {
			_instance.lastAdPhase = value;
		}
	}
	
	public static void Load() {
		_instance._Load();
	}
	
	/// <summary>
	/// Reads each PlayerPrefs key in the format _Save writes. Entries that do not split into
	/// exactly two '='-separated parts are skipped, which covers the single empty entry an empty
	/// string produces.
	/// </summary>
	protected void _Load() {
		
		// Load items
		
		unlockedItems.Clear();
		string ui = PlayerPrefs.GetString("unlockedItems", string.Empty);
		foreach (string i in ui.Split(new char[] { ';' })) {
			unlockedItems.Add(i);
		}
		
		unlockedSlots.Clear();
		string us = PlayerPrefs.GetString("unlockedSlots", string.Empty);
		foreach (string i in us.Split(new char[] { ';' })) {
			unlockedSlots.Add(i);
		}

		purchasedItems.Clear();
		string pi = PlayerPrefs.GetString("purchasedItems", string.Empty);		
		foreach (string i in pi.Split(new char[] { ';' })) {
			string[] nameLevel = i.Split(new char[] { '=' });
			if (nameLevel.Length == 2) {
				// Add and int.Parse throw on a duplicate key or a non-numeric level, so the stored
				// string must come from _Save.
				purchasedItems.Add(nameLevel[0], int.Parse(nameLevel[1]));
			}
		}

		bunkerItems.Clear();
		string ip = PlayerPrefs.GetString("bunkerItems", string.Empty);
		foreach (string i in ip.Split(new char[] { ';' })) {
			string[] name = i.Split(new char[] {'='});
			if (name.Length == 2) {
				// The slot name must match a current SlotEnum member; Enum.Parse throws otherwise.
				bunkerItems.Add((SlotEnum)Enum.Parse(typeof(SlotEnum), name[0]), name[1]);
			}
		}
		
		tutorialDone.Clear();
		string tut = PlayerPrefs.GetString("tutorialDone", string.Empty);
		foreach (string i in tut.Split(new char[] { ';' })) {
			string[] nameVal = i.Split(new char[] { '=' });
			if (nameVal.Length == 2) {
				tutorialDone.Add(nameVal[0], int.Parse(nameVal[1]) == 1);
			}
		}
		
		popupDone.Clear();
		string pop = PlayerPrefs.GetString("popupDone", string.Empty);
		foreach (string i in pop.Split(new char[] { ';' })) {
			string[] nameVal = i.Split(new char[] { '=' });
			if (nameVal.Length == 2) {
				popupDone.Add(nameVal[0], int.Parse(nameVal[1]) == 1);
			}
		}

		// Load level days
		
		string savedDays = PlayerPrefs.GetString("levelDays", string.Empty);
		
		foreach (string i in savedDays.Split(new char[] { ';' })) {
			string[] nameVal = i.Split(new char[] { '=' });
			if (nameVal.Length == 2) {
				int l = int.Parse(nameVal[0]);
				int d = int.Parse(nameVal[1]);
				
				// The stored level index must be below the current LevelCount.
				levelDays[l] = d;
			}
		}
		
		// level finished
		
		string savedFinished = PlayerPrefs.GetString("levelFinished", string.Empty);
		
		foreach (string i in savedFinished.Split(new char[] { ';' })) {
			string[] nameVal = i.Split(new char[] { '=' });
			if (nameVal.Length == 2) {
				int l = int.Parse(nameVal[0]);
				int val = int.Parse(nameVal[1]);
				
				levelFinished[l] = val == 1;
			}
		}

		// Load level stars
		
		string savedStars = PlayerPrefs.GetString("levelStars", string.Empty);
		
		// Stars are stored by position, one ';' group per level with ',' between days. "3,2,0;0,0"
		// fills level 0 with 3, 2, 0 and level 1 with 0, 0. Days beyond the array are dropped, and
		// empty groups are skipped without advancing levelNo.
		int levelNo = 0;
		foreach (string levelStr in savedStars.Split(new char[] { ';' })) {
			if(levelStr.Length == 0) {
				continue;
			}
			
			string[] day = levelStr.Split(new char[]{','});
			
			for(int i = 0; i < day.Length; i ++) {
				int s = int.Parse(day[i]);
				
				if(i < levelStars[levelNo].Length) {
					levelStars[levelNo][i] = s;
				}
			}
			
			levelNo ++;
		}
		
		// Load level retries
		
		string savedRetries = PlayerPrefs.GetString("levelRetries", string.Empty);
		
		// Retries use the same positional format as stars.
		levelNo = 0;
		foreach (string levelStr in savedRetries.Split(new char[] { ';' })) {
			if(levelStr.Length == 0) {
				continue;
			}
			
			string[] day = levelStr.Split(new char[]{','});
			
			for(int i = 0; i < day.Length; i ++) {
				int s = int.Parse(day[i]);
				
				if(i < levelRetries[levelNo].Length) {
					levelRetries[levelNo][i] = s;
				}
			}
			
			levelNo ++;
		}
		
		// Load score
		
		Score = PlayerPrefs.GetInt("score", 0);
		
		PurchasedMedals = PlayerPrefs.GetInt("purchasedMedals", 0);
		
		// load survival bests
		survivalBest.Clear();
		string bests = PlayerPrefs.GetString("survivalBest", string.Empty);
		foreach (string i in bests.Split(new char[] { ';' })) {
			string[] nameVal = i.Split(new char[] { '=' });
			if (nameVal.Length == 2) {
				survivalBest.Add(nameVal[0], int.Parse(nameVal[1]));
			}
		}
		
		_instance.currentLevel = PlayerPrefs.GetInt("currentLevel", 0);
		// Ensures the saved current level never counts above the max unlocked level.
		_instance.maxUnlockedLevel = Math.Max(PlayerPrefs.GetInt("maxUnlockedLevel", 0), _instance.currentLevel);
		
		// sound volume
		_instance.soundVolume = PlayerPrefs.GetFloat("soundVolume", 1.0f);
		// Sound counts as enabled only when the stored volume is exactly 1.
		SoundManager.SetEnabled(_instance.soundVolume == 1.0f);

		// -1 marks a missing value, which becomes a 3-day countdown.
		_instance.daysToRateApp = PlayerPrefs.GetInt("daysToRateApp", -1);
		if(_instance.daysToRateApp < 0) {
			_instance.daysToRateApp = 3;
		}
		
		_instance.alreadyRated = PlayerPrefs.GetInt("alreadyRated", 0) == 1;
		
		// Stays false until _Save has run at least once.
		wasAlreadyRun = PlayerPrefs.GetInt("wasAlreadyRun", 0) == 1;
		
		// The store's item records can also set these flags, even when PlayerPrefs holds 0.
		missionsPurchased = PlayerPrefs.GetInt("missionsPurchased", 0) == 1 || D39StoreAssets.ItemExists("missions") || 
				D39StoreAssets.ItemExists("missions_survival");
		
		survivalPurchased = PlayerPrefs.GetInt("survivalPurchased", 0) == 1 || D39StoreAssets.ItemExists("survival") || 
				D39StoreAssets.ItemExists("missions_survival");
		
		multiplier3xPurchased = PlayerPrefs.GetInt("multiplier3xPurchased", 0) == 1 || D39StoreAssets.ItemExists("multiplier_3x");
		
		gameFinished = PlayerPrefs.GetInt("gameFinished", 0) == 1;
		
		isPublishingTwitter = PlayerPrefs.GetInt("IsPublishingTwitter", 0) == 1;
		isPublishingFacebook = PlayerPrefs.GetInt("IsPublishingFacebook", 0) == 1;
		
		lastAdPhase = PlayerPrefs.GetInt("lastAdPhase", -999);
	}
	
	/// <summary>
	/// Called from Awake before the levels load, so it only touches the sound setting.
	/// </summary>
	public static void LoadSoundInfo() {
		//load sound volume
		_instance.soundVolume = PlayerPrefs.GetFloat("soundVolume", 1.0f);
		SoundManager.SetEnabled(_instance.soundVolume == 1.0f);
	}
	
	public static void Save() {
		_instance._Save();
	}
	
	/// <summary>
	/// Rebuilds every key from scratch on each call, using the format _Load parses.
	/// </summary>
	protected void _Save() {
		
		// save items
		
		string ui = string.Empty;
		foreach (string i in unlockedItems) {
			if (ui == string.Empty) {
				ui += i;
			}
			else {
				ui += ";" + i;
			}
		}
		PlayerPrefs.SetString("unlockedItems", ui);
		
		string us = string.Empty;
		foreach (string i in unlockedSlots) {
			if (us == string.Empty) {
				us += i;
			}
			else {
				us += ";" + i;
			}
		}
		PlayerPrefs.SetString("unlockedSlots", us);
		
		string pi = string.Empty;
		foreach (string i in purchasedItems.Keys) {
			string entry = i + "=" + purchasedItems[i];
			if (pi == string.Empty) {
				pi += entry;
			}
			else {
				pi += ";" + entry;
			}
		}
		PlayerPrefs.SetString("purchasedItems", pi);

		string tut = string.Empty;
		foreach (string i in tutorialDone.Keys) {
			string entry = i + "=" + (tutorialDone[i] ? "1" : "0");
			if (tut == string.Empty) {
				tut += entry;
			}
			else {
				tut += ";" + entry;
			}
		}
		PlayerPrefs.SetString("tutorialDone", tut);
		
		string pop = string.Empty;
		foreach (string i in popupDone.Keys) {
			string entry = i + "=" + (popupDone[i] ? "1" : "0");
			if (pop == string.Empty) {
				pop += entry;
			}
			else {
				pop += ";" + entry;
			}
		}
		PlayerPrefs.SetString("popupDone", pop);
		
		string ip = string.Empty;
		foreach (SlotEnum i in bunkerItems.Keys) {
			string entry = i.ToString() + "=" + bunkerItems[i];
			if (ip == string.Empty) {
				ip += entry;
			}
			else {
				ip += ";" + entry;
			}
		}
		PlayerPrefs.SetString("bunkerItems", ip);
		
		// save level days
		
		string savedDays = string.Empty;
		
		// Every level is written as "index=day", for example "0=2;1=-1".
		for(int i = 0; i < levelDays.Length; i ++) {
			string entry = i + "=" + levelDays[i];
			if (savedDays == string.Empty) {
				savedDays += entry;
			}
			else {
				savedDays += ";" + entry;
			}
		}
		
		PlayerPrefs.SetString("levelDays", savedDays);
		
		// save level finished
		
		string savedFinished = string.Empty;
		
		for(int i = 0; i < levelFinished.Length; i ++) {
			string entry = i + "=" + (levelFinished[i] ? 1 : 0);
			if (savedFinished == string.Empty) {
				savedFinished += entry;
			}
			else {
				savedFinished += ";" + entry;
			}
		}
		
		PlayerPrefs.SetString("levelFinished", savedFinished);
		
		// save level stars
		
		string savedStars = string.Empty;
		
		// Each level becomes one ','-joined group of day values, and groups are joined with ';'.
		for(int i = 0; levelStars != null && i < levelStars.Length; i ++) {
			string days = string.Empty;
			
			for(int j = 0; levelStars != null && j < levelStars[i].Length; j ++) {
				if(days != string.Empty) {
					days += ",";
				}
				days += levelStars[i][j];
			}
			
			if(savedStars == string.Empty) {
				savedStars += days;
			} else {
				savedStars += ";" + days;
			}
		}

		PlayerPrefs.SetString("levelStars", savedStars);

		// save level retries
		
		string savedRetries = string.Empty;
		
		for(int i = 0; levelRetries != null && i < levelRetries.Length; i ++) {
			string days = string.Empty;
			
			for(int j = 0; j < levelRetries[i].Length; j ++) {
				if(days != string.Empty) {
					days += ",";
				}
				days += levelRetries[i][j];
			}
			
			if(savedRetries == string.Empty) {
				savedRetries += days;
			} else {
				savedRetries += ";" + days;
			}
		}
		
		PlayerPrefs.SetString("levelRetries", savedRetries);
		
		// save score
		
		PlayerPrefs.SetInt("score", Score);
		
		PlayerPrefs.SetInt("purchasedMedals", PurchasedMedals);
		
		// save survival bests
		string bests = string.Empty;
		foreach (string i in survivalBest.Keys) {
			string entry = i + "=" + survivalBest[i];
			if (bests == string.Empty) {
				bests += entry;
			}
			else {
				bests += ";" + entry;
			}
		}
		PlayerPrefs.SetString("survivalBest", bests);
		
		// do not store current level if in survival mode
		if(CurrentLevelObj != null && !LevelInfo.IsSurvival(CurrentLevelObj)) {
			PlayerPrefs.SetInt("currentLevel", currentLevel);
		} else {
			PlayerPrefs.SetInt("currentLevel", prevLevel);
		}
		
		PlayerPrefs.SetInt("maxUnlockedLevel", maxUnlockedLevel);
		
		PlayerPrefs.SetFloat("soundVolume", _instance.soundVolume);
		
		// Marks that a save exists, so later _Init calls skip _Reset.
		PlayerPrefs.SetInt("wasAlreadyRun", 1);
		
		PlayerPrefs.SetInt("daysToRateApp", daysToRateApp);
		
		PlayerPrefs.SetInt("alreadyRated", alreadyRated ? 1 : 0);
		
		PlayerPrefs.SetInt("gameFinished", gameFinished ? 1 : 0);
		
		// Stores each pack flag combined with what the store reports.
		PlayerPrefs.SetInt("missionsPurchased", missionsPurchased || D39StoreAssets.ItemExists("missions") || 
				D39StoreAssets.ItemExists("missions_survival") ? 1 : 0);
		PlayerPrefs.SetInt("survivalPurchased", survivalPurchased || D39StoreAssets.ItemExists("survival") || 
				D39StoreAssets.ItemExists("missions_survival") ? 1 : 0);
		PlayerPrefs.SetInt("multiplier3xPurchased", multiplier3xPurchased || D39StoreAssets.ItemExists("multiplier_3x")? 1 : 0);
		
		PlayerPrefs.SetInt("IsPublishingTwitter", isPublishingTwitter? 1 : 0);
		PlayerPrefs.SetInt("IsPublishingFacebook", isPublishingFacebook? 1 : 0);
		
		PlayerPrefs.SetInt("lastAdPhase", lastAdPhase);
		
		// finally save
		PlayerPrefs.Save();
	}
	
	public static void Reset() {
		_instance._Reset();
	}
	
	/// <summary>
	/// Wipes progress back to the starter state. levelDays is rebuilt before UnlockLevel(0) writes
	/// to it; levelFinished and levelStars are zeroed in place, so _Init must already have created
	/// them. Score is set from PurchasedMedals, so bought medals survive a reset.
	/// </summary>
	protected void _Reset() {
		this.unlockedItems = new HashSet<string>();
		this.unlockedSlots = new HashSet<string>();
		this.purchasedItems = new Dictionary<string, int>();
		this.tutorialDone = new Dictionary<string, bool>();
		this.popupDone = new Dictionary<string, bool>();
		this.bunkerItems = new Dictionary<SlotEnum, string>();
		
		this.levelDays = new int[LevelInfo.LevelCount];
		
		for(int i = 0; i < levelDays.Length; i ++) {
			levelDays[i] = -1;
		}
		
		for(int i = 0; i < levelFinished.Length; i ++) {
			levelFinished[i] = false;
		}
		
		for(int i = 0; i < levelStars.Length; i ++) {
			for(int j = 0; j < levelStars[i].Length; j ++) {
				levelStars[i][j] = 0;
			}
		}
		
		this.levelRetries = new int[LevelInfo.LevelCount][];
		
		for(int i = 0; i < levelRetries.Length; i ++) {
			levelRetries[i] = new int[LevelInfo.Get(i).days.Count];
		}
		
		this.tutorialDone = new Dictionary<string, bool>();
		
		gameFinished = false;
		isRepeatingLevel = false;
		
		Score = PurchasedMedals;
		
		this.survivalBest = new Dictionary<string, int>();
		
		this.currentLevel = 0;
		
		this.maxUnlockedLevel = 0;
		
		this.soundVolume = 1.0f;
		
		this.lastAdPhase = -1;

		// Level 0 gets day 0, so the first level is unlocked.
		UnlockLevel(0);
		
		// make sure player has one item
		UnlockSlot(SlotEnum.MACHINE_GUN_L);
		UnlockItem("anti_infantry_gun", SlotEnum.MACHINE_GUN_L);
		PurchaseItem(ItemInfo.GetById("anti_infantry_gun"), 0, SlotEnum.MACHINE_GUN_L, false);
		EquipItem("anti_infantry_gun", SlotEnum.MACHINE_GUN_L);
		
		this.isPublishingFacebook = false;
		this.isPublishingTwitter = false;
		
		// Also resets the active Level object, if one is set.
		if(LevelInfo.currentLevel != null) {
			LevelInfo.currentLevel.Reset();
		}
		
		Save();
	}
}
