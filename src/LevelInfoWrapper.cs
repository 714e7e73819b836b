/*
 * Keeps the game data for the loaded stage behind a static Instance: level records, stars, item
 * (daoju) counts and views, the current level's collect goals, stage art and map root, and Google
 * Play billing. Stages load in two steps. DownloadStage makes a StageItem for each
 * stageVersionArray entry and fetches each bundle's card art and level range. LoadStage on a
 * chosen StageItem then fetches that bundle again, stores its database when the saved version is
 * older, and runs InitLevelInfo, InitStarsInfo, InitDaojuArray and InitArtworkInfoList in that
 * order. During a level, CaculateCollectionCount builds the goal items and DoCollectItem counts
 * finished goals until missionComplete is set.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class LevelInfoWrapper : MonoBehaviour {

	/// <summary>
	/// PlayerPrefs key for the auto-download flag, stored as an int where 0 means false.
	/// </summary>
	public static string AutoDownloadStageKey = "auto_download_stage";
	/// <summary>
	/// Set in Awake from PlayerPrefs, and true on a first run when the key is still absent.
	/// </summary>
	public static bool AutoDownloadStage;

	/// <summary>
	/// Prefix of the per-stage PlayerPrefs keys that hold the database version last stored, e.g.
	/// stage 3 uses "StagesVersion/stage_3".
	/// </summary>
	public static string StageKeyPrefix = "StagesVersion/";
	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one others reach.
	/// </summary>
	public static LevelInfoWrapper Instance;
	
	// The stage index-islandnumber identify what stage player has arrived
	[HideInInspector]
	public int[] stageVersionArray = new int[]{-1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
	/// <summary>
	/// Stage whose bundle LoadStage last started. -1 means none, so the next LoadStage always
	/// loads; a failed bundle sets it back to -1 so the same stage can load again.
	/// </summary>
	[HideInInspector]
	public int currentStage = -1;

	[HideInInspector]
	public Sprite[] stageSpriteArray;
	// For StageData
	[HideInInspector]
	public int[] stageLevelStartEndArray;
	
	/// <summary>
	/// Filled from the stage bundle's bg_levelscene sprite by LoadStageAsync, and gameMainBg from
	/// bg_gamemain.
	/// </summary>
	[HideInInspector]
	public Sprite levelSceneBg;

	[HideInInspector]
	public Sprite gameMainBg;
	
	/// <summary>
	/// Map root object loaded from the current stage bundle; each stage load destroys the previous
	/// one with DestroyImmediate, assets allowed, before replacing it.
	/// </summary>
	[HideInInspector]
	public GameObject mapRootGameObject;

	/// <summary>
	/// Level range from the latest InitLevelInfo call; LoadStage treats both ends as inclusive.
	/// </summary>
	[HideInInspector]
	public int startLevelNumber;
	[HideInInspector]
	public int endLevelNumber;
	
	// ----------Fish sprite gameobject----------
	public Sprite[] fishSpriteArray;
	
	[HideInInspector]
	public string[] fishName = new string[]{"Charles", "Judy", "Louis", "Lisa", "Scott", "Nancy"};

	
	/// <summary>
	/// Maps a level number to a FishNoticeType; levels missing from the map have no entry. Filled
	/// by InitGuideDictionary from Awake.
	/// </summary>
	private Dictionary<int, FishNoticeType> guideDictionary;
	public Dictionary<int, FishNoticeType> GuideDictionary {
		get {
			return guideDictionary;
		}
	}
	
	/// <summary>
	/// Each call builds a new dictionary, so calling it again raises no duplicate-key error from
	/// Add, but keys within this list must stay unique.
	/// </summary>
	public void InitGuideDictionary()
	{
		guideDictionary = new Dictionary<int, FishNoticeType>();
		
		guideDictionary.Add(1, FishNoticeType.BasicMatch);
		guideDictionary.Add(2, FishNoticeType.BombGenerate);
		guideDictionary.Add(3, FishNoticeType.UseLightning);
		
		guideDictionary.Add(4, FishNoticeType.GroundBroken);
		guideDictionary.Add(5, FishNoticeType.Firework);
		guideDictionary.Add(6, FishNoticeType.LockBroken);
		
		guideDictionary.Add(21, FishNoticeType.IceBroken);
		guideDictionary.Add(22, FishNoticeType.BoxBroken);
		guideDictionary.Add(31, FishNoticeType.GraniteBroken);
		guideDictionary.Add(103, FishNoticeType.TrashBroken);
		guideDictionary.Add(161, FishNoticeType.Coral1);
		
		guideDictionary.Add(202, FishNoticeType.Haixing);
		guideDictionary.Add(303, FishNoticeType.Shuimu);
		guideDictionary.Add(354, FishNoticeType.Coral2);
	}

	/// <summary>
	/// On a first run it writes 1 to the flag key so later runs read it back; any nonzero stored
	/// value counts as true.
	/// </summary>
	void Awake()
	{
		Instance = this;
		currentStage = -1;
		
		if (!PlayerPrefs.HasKey(AutoDownloadStageKey)) {
			PlayerPrefs.SetInt(AutoDownloadStageKey, 1);
			AutoDownloadStage = true;
		} else {
			AutoDownloadStage = PlayerPrefs.GetInt(AutoDownloadStageKey) == 0? false : true;
		}
		
		InitGuideDictionary();
		
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Google Play");
	}
	
	/// <summary>
	/// Level records keyed by level number, created lazily by InitLevelInfo and kept across stage
	/// loads.
	/// </summary>
	private Dictionary<int, Level> levelDictionary;
	
	/// <summary>
	/// Preloads the range only when its start level is not cached yet, so entering a stage again
	/// reuses the records read before.
	/// </summary>
	public void InitLevelInfo(int startLevel, int endLevel)
	{
		startLevelNumber = startLevel;
		endLevelNumber = endLevel;
		if (levelDictionary == null) {
			levelDictionary = new Dictionary<int, Level>();
		}
		if (!levelDictionary.ContainsKey(startLevel)) {
			Level.PreloadLevel(DataCenter.Instance.StageDbAccess, levelDictionary, startLevel, endLevel);
		}
	}
	
	/// <summary>
	/// Returns the cached record when there is one; otherwise it reads a new Level from the stage
	/// database and does not cache it, so each miss reads again.
	/// </summary>
	public Level GetLevelInfo(int levelNumber)
	{
		if (levelDictionary.ContainsKey(levelNumber)) {
			return levelDictionary[levelNumber];
		} else {
			return new Level(DataCenter.Instance.StageDbAccess, levelNumber);
		}
	}
	
	/// <summary>
	/// Unlike GetLevelInfo, this caches a miss. A cached record with maxHeight or maxWidth of 0 is
	/// filled in by CompleteLevelInfo; any other cached record is Reset before reuse. New records
	/// are keyed by level.level.
	/// </summary>
	public Level GetCompleteLevelInfo(int levelNumber)
	{
		if (levelDictionary.ContainsKey(levelNumber)) {
			Level result = levelDictionary[levelNumber];
			if (result.maxHeight == 0 || result.maxWidth == 0) {
				Level.CompleteLevelInfo(DataCenter.Instance.StageDbAccess, result);
				return result;
			} else {
				result.Reset();
				return result;
			}
		} else {
			Level level = new Level(DataCenter.Instance.StageDbAccess, levelNumber);
			levelDictionary.Add(level.level, level);
			return level;
		}
	}
	
	private List<ArtworkInfo> artworkInfoList;
	public List<ArtworkInfo> ArtworkInfoList {
		get {
			return artworkInfoList;
		}
	}
	
	[HideInInspector]
	public GameObject[] stageArtworkArray;
	
	/// <summary>
	/// Reads the artwork list again on every call and gives stageArtworkArray one empty slot per
	/// entry.
	/// </summary>
	public void InitArtworkInfoList()
	{
		artworkInfoList = Artwork.ReadArtworkInfo();
		stageArtworkArray = new GameObject[artworkInfoList.Count];
	}
	
	private Dictionary<int, Stars> starsDictionary;
	public Dictionary<int, Stars> StarsDictionary {
		get {
			return starsDictionary;
		}
	}
	
	/// <summary>
	/// Reads once, for the profile current at that time, with 0 as the second argument; later calls
	/// keep the dictionary already read.
	/// </summary>
	public void InitStarsInfo()
	{
		if (starsDictionary == null) {
			starsDictionary = Stars.ReadStarsDictionary(DataCenter.Instance.CurrentProfile.userid, 0);
		}
	}
	
	// 道具的显示

	public Sprite[] daojuSpriteArray;
	/// <summary>
	/// Prefab that InitDaojuArray clones once per item type.
	/// </summary>
	public DaojuItem daojuItem;
	
	private List<DaojuInfo> daojuInfoList;
	public List<DaojuInfo> DaojuInfoList {
		get {
			return daojuInfoList;
		}
	}
	
	/// <summary>
	/// Reads once. Sprites are paired with info entries by index, so the info list needs at least
	/// as many entries as daojuSpriteArray.
	/// </summary>
	public void InitDaojuInfoList()
	{
		if (daojuInfoList == null) {
			daojuInfoList = DaojuManager.ReadDaojuInfoList();
			for (int i = 0; i < daojuSpriteArray.Length; i++) {
				daojuInfoList[i].daojuSprite = daojuSpriteArray[i];
			}
		}
	}
	
	public DaojuInfo GetDaojuInfo(DaojuTypeNew dtn)
	{
		// The index is the enum value's offset from BombCombination1, so the item lists follow
		// that enum's order; the type two values after BombCombination1 maps to index 2.
		int index = (int)dtn - (int)DaojuTypeNew.BombCombination1;
		return daojuInfoList[index];
	}
	
	private List<UserDaoju> userDaojuList;
	public List<UserDaoju> UserDaojuList {
		get {
			return userDaojuList;
		}
	}

	/// <summary>
	/// Uses the same offset indexing into userDaojuList, which InitDaojuArray fills.
	/// </summary>
	public UserDaoju GetUserDaoju(DaojuTypeNew dtn)
	{
		int index = (int)dtn - (int)DaojuTypeNew.BombCombination1;
		return userDaojuList[index];
	}
	
	private DaojuItem[] daojuItemArray;
	public DaojuItem[] DaojuItemArray {
		get {
			return daojuItemArray;
		}
	}
	
	/// <summary>
	/// Reloads counts when none are held or when the first entry's userid differs from the current
	/// profile's. The views are built only once, and later profile changes update the existing
	/// views in place.
	/// </summary>
	public void InitDaojuArray()
	{
		InitDaojuInfoList();
		
		if (userDaojuList == null || userDaojuList[0].userid != DataCenter.Instance.CurrentProfile.userid) {
			userDaojuList = DaojuManager.ReadUserDaojuCount(daojuInfoList.Count);
			// Items made for an earlier profile show this one's counts.
			for (int i = 0; daojuItemArray != null && i < userDaojuList.Count; i++) {
				daojuItemArray[i].AsignValue(userDaojuList[i], daojuInfoList[i]);
			}
		}
		// One hidden clone of the prefab per item type, parented under this object and paired by
		// index with userDaojuList and daojuInfoList.
		if (daojuItemArray == null) {
			daojuItemArray = new DaojuItem[daojuInfoList.Count];
		
			for (int i = 0; i < userDaojuList.Count; i++) {
				UserDaoju ud = userDaojuList[i];
				DaojuInfo di = daojuInfoList[i];
				DaojuItem dti = DaojuItem.Instantiate(daojuItem);
				
				dti.AsignValue(ud, di);
				dti.transform.SetParent(transform);
				dti.gameObject.SetActive(false);
				
				daojuItemArray[i] = dti;
			}
		}
	}
	
	/// <summary>
	/// Returns, in list order, the user item records whose view is Selected; daojuItemArray and
	/// userDaojuList must already be built by InitDaojuArray.
	/// </summary>
	public List<UserDaoju> GetStartDaojuList()
	{
		List<UserDaoju> result = new List<UserDaoju>();
		for (int i = 0; i < daojuItemArray.Length; i++) {
			if (daojuItemArray[i].Selected) {
				result.Add(userDaojuList[i]);
			}
		}
		return result;
	}
	
	/// <summary>
	/// Uses the same offset from BombCombination1 as GetUserDaoju.
	/// </summary>
	public int GetDaojuCount(DaojuTypeNew type)
	{
		UserDaoju ud = userDaojuList[(int)type - (int)DaojuTypeNew.BombCombination1];
		return ud.count;
	}
	
	// ---------- Collect Item ----------
	
	public CollectItem collectItemPrefab;
	
	/// <summary>
	/// Sprites indexed by goal slot as CaculateCollectionCount uses them: shell 0, diamond 1,
	/// haixing 2, jellyfish 3.
	/// </summary>
	public Sprite[] collectItemSpriteList;
	
	//-----------Some logic-----------
	private int collectSuccessType;
	/// <summary>
	/// Count of goals the current level has, i.e. the non-null slots in collectItemArray;
	/// collectSuccessType counts the goals finished so far.
	/// </summary>
	private int totalCollectType;
	private bool missionComplete;
	
	public int TotalCollectType {
		get {
			return totalCollectType;
		}
	}
	
	public bool MissionComplete {
		get {
			return missionComplete;
		}
	}

	/// <summary>
	/// One slot per CollectItemType below Max; a null slot means the level has no goal of that
	/// type.
	/// </summary>
	private CollectItem[] collectItemArray;
	public CollectItem[] CollectItemArray {
		get {
			return collectItemArray;
		}
	}

	/// <summary>
	/// Resets the counters and builds a new array on each call. For example, a level needing 20
	/// shells and 5 haixing fills slots 0 and 2 and sets totalCollectType to 2. Each goal is a new
	/// hidden clone under this object.
	/// </summary>
	public void CaculateCollectionCount(int levelNumber, Level currentLevel = null)
	{
		collectSuccessType = 0;
		totalCollectType = 0;
		collectItemArray = new CollectItem[(int)CollectItemType.Max];
		missionComplete = false;
		
		Level currentLevelInfo;
		// With no record passed in, it falls back to GetLevelInfo, which may read an uncached
		// level again.
		if (currentLevel == null) {
			currentLevelInfo = GetLevelInfo(levelNumber);
		} else {
			currentLevelInfo = currentLevel;
		}
		
		if (currentLevelInfo.levelgoalrequired_shell > 0) {
			CollectItem shellCollect = GameObject.Instantiate(collectItemPrefab);
			shellCollect.AsignValue(collectItemSpriteList[0], currentLevelInfo.levelgoalrequired_shell);
			shellCollect.transform.SetParent(transform);
			shellCollect.gameObject.SetActive(false);
			
			collectItemArray[0] = shellCollect;
			totalCollectType++;
		} else {
			collectItemArray[0] = null;
		}
		
		if (currentLevelInfo.levelgoalrequired_diamond > 0) {
			CollectItem diamondCollect = GameObject.Instantiate(collectItemPrefab);
			diamondCollect.AsignValue(collectItemSpriteList[1], currentLevelInfo.levelgoalrequired_diamond);
			diamondCollect.transform.SetParent(transform);
			diamondCollect.gameObject.SetActive(false);
			
			collectItemArray[1] = diamondCollect;
			totalCollectType++;
		} else {
			collectItemArray[1] = null;
		}
		
		// The jellyfish goal takes slot 3 and sprite 3.
		if (currentLevelInfo.jellyfishTargetCount > 0) {
			CollectItem jellyfishCollect = GameObject.Instantiate(collectItemPrefab);
			jellyfishCollect.AsignValue(collectItemSpriteList[3], currentLevelInfo.jellyfishTargetCount);
			jellyfishCollect.transform.SetParent(transform);
			jellyfishCollect.gameObject.SetActive(false);
			
			collectItemArray[3] = jellyfishCollect;
			totalCollectType++;
		} else {
			collectItemArray[3] = null;
		}
		
		// 如果这个关卡中有海星，也加入
		if (currentLevelInfo.levelgoalrequired_haixing > 0) {
			CollectItem haixingCollect = GameObject.Instantiate(collectItemPrefab);
			haixingCollect.AsignValue(collectItemSpriteList[2], currentLevelInfo.levelgoalrequired_haixing);
			haixingCollect.transform.SetParent(transform);
			haixingCollect.gameObject.SetActive(false);
			
			collectItemArray[2] = haixingCollect;
			totalCollectType++;
		} else {
			collectItemArray[2] = null;
		}
    }

	/// <summary>
	/// Stone collects play no tone. The type's slot must hold an item. Each DoCollect that returns
	/// true counts one more finished goal, and missionComplete turns true once the finished count
	/// reaches totalCollectType, e.g. on the second finish in a two-goal level.
	/// </summary>
	public void DoCollectItem(CollectItemType type)
	{
		if (type != CollectItemType.Stone) {
			AudioManager.Instance.PlayTone(ToneType.target_collect);
		}
		
		CollectItem ci = collectItemArray[(int)type];
		if (ci.DoCollect()) {
			collectSuccessType++;
			if (collectSuccessType >= totalCollectType) 
			{
				missionComplete = true;
			}
		}
	}
	
	/// <summary>
	/// False when the Shuimu slot is empty; otherwise true once its current count reaches its
	/// total.
	/// </summary>
	public bool IsShuimuCollectEnough()
	{
		CollectItem ci = collectItemArray[(int)CollectItemType.Shuimu];
		if (ci != null) {
			return ci.currentCollectCount >= ci.totalCollectCount;
		}
		return false;
	}
	
	/// <summary>
	/// True if any of the diamond, Shuimu or haixing goals reports ChargeFlying; empty slots count
	/// as false.
	/// </summary>
	public bool HasChargeFlying()
	{
		CollectItem diamondItem = collectItemArray[(int)CollectItemType.Diamond];
		CollectItem shuimuItem = collectItemArray[(int)CollectItemType.Shuimu];
		CollectItem haixingItem = collectItemArray[(int)CollectItemType.Haixing];
		
		return (diamondItem == null? false : diamondItem.ChargeFlying) || 
				(shuimuItem == null? false: shuimuItem.ChargeFlying) || 
				(haixingItem == null? false : haixingItem.ChargeFlying);
	}
	
	// ----------Other----------
	public void StoreDaojuAndCollectItem()
	{
		// Moves every existing collect and item view back under this object and hides it. Either
		// array may still be null before its Init call, which is why each is checked.
		if (collectItemArray != null) {
			for (int i = 0; i < collectItemArray.Length; i++) {
				CollectItem ci = collectItemArray[i];
				if (ci != null) {
					GameObject ciGo = ci.gameObject;
					ciGo.transform.SetParent(transform);
					ciGo.SetActive(false);
				}
			}
		}
		
		if (daojuItemArray != null) {
			for (int i = 0; i < daojuItemArray.Length; i++) {
				DaojuItem di = daojuItemArray[i];
				if (di != null) {
					GameObject diGo = di.gameObject;
					diGo.transform.SetParent(transform);
					diGo.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null when the current level has no goal of that type.
	/// </summary>
	public CollectItem GetCollectItem(CollectItemType type)
	{
		return collectItemArray[(int)type];
	}
	
	/// <summary>
	/// Does nothing for the stage already loading or loaded. It starts the bundle load as a
	/// coroutine and, without waiting for it, picks the level to show: the profile's current level
	/// if it lies in the range, else startLevel, e.g. range 31–60 with current level 75 gives 31.
	/// </summary>
	public void LoadStage(StageItem si)
	{
		if (si.stageNumber != currentStage) {
			currentStage = si.stageNumber;
			int serverVersion = si.serverVersion;
			int currentVersion = si.currentVersion;
			int startLevel = si.startLevel;
			int endLevel = si.endLevel;
			
			// For stage 2 this gives "stage_2" and the key "StagesVersion/stage_2".
			string stageName = "stage_" + currentStage;
			string stageKey = StageKeyPrefix + stageName;
			StartCoroutine(LoadStageAsync(serverVersion, currentVersion, startLevel, endLevel, stageName, stageKey));
			
			int currentLevelNumber = DataCenter.Instance.CurrentProfile.currentLevelNumber;
			if (currentLevelNumber >= startLevel && currentLevelNumber <= endLevel) {
				DataCenter.Instance.CurrentLevelNumber = currentLevelNumber;
			} else {
				DataCenter.Instance.CurrentLevelNumber = startLevel;
			}
		}
	}
	
	/// <summary>
	/// A negative serverVersion selects the local copy, as in CoroutineDownloadStage. Once the
	/// database is opened, the Init calls run in the order below; InitStarsInfo and InitDaojuArray
	/// read the current profile.
	/// </summary>
	private IEnumerator LoadStageAsync(int serverVersion, int currentVersion, int startLevel, int endLevel, string stageName, string stageKey)
	{
		WWW wwwAsset = null;
		if (serverVersion < 0) {
			wwwAsset = ServerWrapper.Instance.LoadAssetFromLocal(stageName, currentVersion);
		} else {
			wwwAsset = ServerWrapper.Instance.LoadAssetFromServer(stageName, currentVersion);
		}
			
		yield return wwwAsset;
		
		// The bundle is taken before the request is disposed; a failed load leaves it null.
		AssetBundle stageAsset = wwwAsset.assetBundle;
		wwwAsset.Dispose();
		if (stageAsset == null) {
			// No bundle (network error or no such file): once the card's level scene is up, the
			// network-error notice takes the player back to the stages, where the card loads again.
			currentStage = -1;
			// Waits for MapRootManager to exist before showing the notice.
			while (MapRootManager.Instance == null) {
				yield return null;
			}
			TipsUIManagerNetworkError.CreateNetworkErrorNotice(SceneLoader.Instance.LoadStageScene);
			yield break;
		}
		// Writes the bundle's database only when no version is saved or the saved one is below
		// currentVersion, then records the new version.
		if (!PlayerPrefs.HasKey(stageKey) || PlayerPrefs.GetInt(stageKey) < currentVersion) {		
			TextAsset dbAsset = stageAsset.LoadAsset<TextAsset>("database");
			DataCenter.Instance.StoreDatabaseFile(stageName, dbAsset.bytes);
			PlayerPrefs.SetInt(stageKey, currentVersion);
		}

		DataCenter.Instance.LoadStageDatabase(stageName);
		
		InitLevelInfo(startLevel, endLevel);
		
		InitStarsInfo();
		
		InitDaojuArray();
		
		InitArtworkInfoList();
		
		gameMainBg = stageAsset.LoadAsset<Sprite>("bg_gamemain");
		levelSceneBg = stageAsset.LoadAsset<Sprite>("bg_levelscene");
		
		// Init the global display
		AssetBundleRequest abr = stageAsset.LoadAssetAsync<GameObject>("maproot");
		// The old map root is destroyed only after the new one has finished loading.
		yield return abr;
		if (mapRootGameObject != null) {
			DestroyImmediate(mapRootGameObject, true);
			mapRootGameObject = null;
		}
		mapRootGameObject = abr.asset as GameObject;

		
		// Unload(false) frees the bundle but keeps the sprites and map root already loaded from
		// it.
		stageAsset.Unload(false);
    }
    
    // ----------IAP----------
    public void InitIab()
	{
		GoogleIAB.init(iabKey);
	}

	string iabKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	/// <summary>
	/// Product ids are the app's bundle identifier, a dot and the pack name; only DiamondPack
	/// entries are queried, and the array has six slots.
	/// </summary>
	public void QueryInventory()
	{
		Dictionary<string, ShopObjectInfo> basicPackDict = DataCenter.Instance.BasicPackDictionary;
		string[] productArray = new string[6];
		int index = 0;
		foreach (ShopObjectInfo soi in basicPackDict.Values) {
			if (soi.type == ShopObjectType.DiamondPack) {
				productArray[index++] = Application.bundleIdentifier + "." + soi.name;
			}
		}
		GoogleIAB.queryInventory(productArray);
	}

	public void IsIabSupported()
	{
		GoogleIAB.areSubscriptionsSupported();
	}

	public void BuyProduct(string pname)
	{
		string productSku = Application.bundleIdentifier + "." + pname;
		GoogleIAB.purchaseProduct(productSku);
	}

	/// <summary>
	/// Adding the handlers in OnEnable and removing the same ones in OnDisable means they are
	/// registered only while this component is enabled.
	/// </summary>
	void OnEnable()
	{
		// Listen to all events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
	}
	
	
	void queryInventoryFailedEvent(string error)
	{
		Debug.Log("-----------query inventory fail: " + error);
	}
	
	
	/// <summary>
	/// Consumes every owned purchase returned, then copies the price text and priceAmountMicros
	/// (cast to int) onto the matching pack. The pack name is the text after the last dot of the
	/// SKU, matching the format QueryInventory builds.
	/// </summary>
	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Dictionary<string, ShopObjectInfo> basicPackDict = DataCenter.Instance.BasicPackDictionary;

		for (int i = 0; i < purchases.Count; i++) {
			GoogleIAB.consumeProduct(purchases[i].productId);
		}
		
		for (int i = 0; i < skus.Count; i++) {
			GoogleSkuInfo sku = skus[i];
			string[] productIdArray = sku.productId.Split('.');
			string productName = productIdArray[productIdArray.Length - 1];
			if (basicPackDict.ContainsKey(productName)) {
				ShopObjectInfo soi = basicPackDict[productName];
				soi.iabCostString = sku.price;
				soi.cost = (int)sku.priceAmountMicros;
			}
		}
	}
	
	/// <summary>
	/// Adds the pack's count to the profile's diamonds and refreshes the UI, then consumes the
	/// purchase whether or not a pack matched.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		string[] pidArray = purchase.productId.Split('.');
		string productName = pidArray[pidArray.Length - 1];
		Dictionary<string, ShopObjectInfo> basicPackDict = DataCenter.Instance.BasicPackDictionary;
		if (basicPackDict.ContainsKey(productName)) {
			ShopObjectInfo soi = basicPackDict[productName];
			DataCenter.Instance.CurrentProfile.SaveDiamondCount(DataCenter.Instance.CurrentProfile.diamondCount + soi.count);
		
			LevelSceneUIManager.RefreshDiamondAndCoin();
			if (ShopInfoUIManager.Instance != null) {
				ShopInfoUIManager.Instance.Refresh();
			}
		}
		
		GoogleIAB.consumeProduct(purchase.productId);
	}
	
	void purchaseFailedEvent(string error, int response)
	{
		Debug.Log("----------purchaseFailedEvent: " + error + ", response: " + response);
	}
	
	void billingSupportedEvent()
	{
		Debug.Log("----------Bill Is Support");
	}
	
	void billingNotSupportedEvent(string error)
	{
		Debug.Log("----------Bulling Is Not Support: " + error); 
	}
	
	// ---------- download stage management ----------
	private List<StageItem> stageItemList;
	
	public List<StageItem> StageItemList {
		get {
			return stageItemList;
		}
	}
	
	/// <summary>
	/// Works only once per instance; later calls return while the list exists. It makes one
	/// StageItem per stageVersionArray entry, ten as initialized, and the coroutine downloads them
	/// in order.
	/// </summary>
	public void DownloadStage()
	{
		if (stageItemList != null) {
			return;
		}
		stageItemList = new List<StageItem>();
		for (int i = 0; i < stageVersionArray.Length; i++) {
			StageItem si = new StageItem(i);
			stageItemList.Add(si);
		}
		StartCoroutine(CoroutineDownloadStage());
	}

	/// <summary>
	/// Downloads one stage at a time. A negative entry in stageVersionArray means the local copy at
	/// the app version's code; otherwise the server version is used. progressHandler gets the
	/// progress each frame while the load runs.
	/// </summary>
	private IEnumerator CoroutineDownloadStage()
	{
		for (int i = 0; i < stageItemList.Count; i++) {
			StageItem stageItem = stageItemList[i];
			string stageName = "stage_" + i;
			int serverVersion = stageVersionArray[i];
			int localVersion = DataCenter.Instance.VersionNameToVersionCode(Application.version);
			int currentVersion = serverVersion < 0? localVersion : serverVersion;
			stageItem.serverVersion = serverVersion;
			stageItem.localVersion = localVersion;
			stageItem.currentVersion = currentVersion;
			
			WWW wwwAsset = null;
			if (serverVersion < 0) {
				wwwAsset = ServerWrapper.Instance.LoadAssetFromLocal(stageName, currentVersion);
			} else {
				wwwAsset = ServerWrapper.Instance.LoadAssetFromServer(stageName, currentVersion);
			}
			
			while (!wwwAsset.isDone) {
				if (stageItem.progressHandler != null) {
					stageItem.progressHandler(wwwAsset.progress);
				}
				yield return null;
			}
			
			// On success it reads two sprites and an "info" text of the form start:end:unlock,
			// e.g. "1:30:25" gives levels 1 to 30 with unlockLevel 25. Any load error marks the
			// stage as coming soon instead.
			if (string.IsNullOrEmpty(wwwAsset.error)) {
				AssetBundle assetBundle = wwwAsset.assetBundle;
				AssetBundleRequest bgRequest = assetBundle.LoadAssetAsync<Sprite>("stage_bg");
				yield return bgRequest;
				AssetBundleRequest frontRequest = assetBundle.LoadAssetAsync<Sprite>("stage_front");
				yield return frontRequest;
				AssetBundleRequest infoRequest = assetBundle.LoadAssetAsync<TextAsset>("info");
				yield return infoRequest;
				
				stageItem.bgSprite = bgRequest.asset as Sprite;
				stageItem.frontSprite = frontRequest.asset as Sprite;
				
				TextAsset infoText = infoRequest.asset as TextAsset;
				
				string[] infoParts = infoText.ToString().Split(':');
				stageItem.startLevel = int.Parse(infoParts[0]);
				stageItem.endLevel = int.Parse(infoParts[1]);
				stageItem.unlockLevel = int.Parse(infoParts[2]);
				
				stageItem.loadComplete = true;
				
				if (stageItem.downloadCompleteCallback != null) {
					stageItem.downloadCompleteCallback(stageItem.bgSprite, stageItem.frontSprite, 
							stageItem.startLevel, stageItem.endLevel);
				}
				
				// Unload(false) keeps the two sprites usable after the bundle is freed.
				assetBundle.Unload(false);
			} else {
				// commingSoon;
				if (stageItem.setCommingSoon != null) {
					stageItem.setCommingSoon();
				}
				stageItem.isCommingSoon = true;
			}
			wwwAsset.Dispose();
		}
	}
}

/// <summary>
/// State for one stage. CoroutineDownloadStage fills it and LoadStage reads its versions and level
/// range; callers set the three delegates, each of which may be null.
/// </summary>
public class StageItem {
	public int stageNumber;
	public int startLevel;
	public int endLevel;
	public int unlockLevel;
	
	public Sprite bgSprite;
	public Sprite frontSprite;
	
	public bool loadComplete;
	
	public bool isCommingSoon;
	
	/// <summary>
	/// Called with the background, front sprite, start level and end level. A handler set after the
	/// download finishes is not called, but loadComplete and isCommingSoon keep the outcome.
	/// </summary>
	public Action<float> progressHandler;
	public Action<Sprite, Sprite, int, int> downloadCompleteCallback;
	
   	public Action setCommingSoon;
	
	/// <summary>
	/// A negative serverVersion means the local copy is loaded; currentVersion is the version
	/// actually requested.
	/// </summary>
	public int serverVersion;
	public int localVersion;
	public int currentVersion;
	
	public StageItem(int number)
	{
		stageNumber = number;
	}
}
