/*
 * Shows the pre-level dialog with the level number, the goals and items supplied by
 * LevelInfoWrapper, and either the time limit or the move limit. CreatStartGameUI builds it from a
 * prefab and refuses to create a second one while Instance is set. Awake sets Instance, and
 * OnOutStage clears it after calling StoreDaojuAndCollectItem. Start moves the item objects into
 * the dialog, wires the play button and sets the close behaviour before base.Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TipsUIManagerStartGame : TipsUIManager
{
 	public static TipsUIManagerStartGame Instance;
 	
 	public Button playButton;
 	public Transform collectionTransform;
 	public Transform daojuTransform;
 	public RectTransform textRt;
 	public Text levelText;
 	public GameObject panelPrefab;
 	public Text titleText;
 	public Text moveText;
  	public Text timeText;
 	
 	///////////////////////////////////////////////////////////
	private void Awake()
	{
		Instance = this;
	}

	
 protected override void Start ()
 {		
		AddCollectItem();
		AddDaojuItem();
		
		int level = DataCenter.Instance.CurrentLevelNumber;
		levelText.text = level+"";
		Utility.SetLevelTextSize(textRt, levelText);
		
		playButton.onClick.AddListener(OnOkClick);
		onMaskTouchClose = false;
		// closeCallback runs when the dialog closes: in the game scene it fades out and then reloads
		// the level; elsewhere it sends the home fish back to idle.
		closeCallback = delegate(){
			// 如果是关卡则调用 scene loader，如果是 npc则调用npc 移动
			if(SceneManager.GetActiveScene().name == Utility.GameSceneName){
				FadeScreenManager.CreateFadeOut(delegate(){
						closeCallback =null;
						SceneLoader.Instance.LoadLevelScene();
				});
			}else if(FishHome.Instance != null){
					FishHome.Instance.MainFishDoIdleSwim();
			}
		};

		Level levelInfo = LevelInfoWrapper.Instance.GetLevelInfo(level);
		// A positive timeLimit selects the timer view; otherwise the move limit is shown.
		if(levelInfo.timeLimit>0){
			titleText.text = "time";
			timeText.gameObject.SetActive(true);
			moveText.gameObject.SetActive(false);
			// Seconds are zero-padded: 125 shows "2:05".
			timeText.text = (levelInfo.timeLimit/60) + ":" + (levelInfo.timeLimit%60).ToString("00");
		}else{
			titleText.text = "move";
			timeText.gameObject.SetActive(false);
			moveText.gameObject.SetActive(true);
			moveText.text = levelInfo.movesLimit + "";
		}
		
		base.Start();
 }
	
 /// <summary>
 /// Removes the runtime listeners, including the one added in Start, before the base handling, so
 /// further taps on the play button do nothing.
 /// </summary>
 public override void OnOkClick()
 {
 		playButton.onClick.RemoveAllListeners();
 		base.OnOkClick();
 }
 
 /////////////////////////////////////////////////////////
 private void AddCollectItem()
 {
 	// The item objects themselves are reparented, not copied, each into a new panel; null entries
 	// get no panel.
 	CollectItem[] items = LevelInfoWrapper.Instance.CollectItemArray;
	if (items == null){
		return;
	}
	
	for (int index = 0; index < items.Length; index++) {
		CollectItem item = items[index];
		if(item!=null){
			// panel
			GameObject panelGo = Instantiate(panelPrefab);
			panelGo.transform.SetParent(collectionTransform);
			panelGo.transform.localPosition = Vector3.zero;
			panelGo.transform.localScale = Vector3.one;
			
			// item
			GameObject itemGo = item.gameObject;
			itemGo.transform.SetParent(panelGo.transform);
			itemGo.SetActive(true);
			itemGo.GetComponent<RectTransform>().localPosition = Vector3.zero;
			itemGo.transform.localScale = Vector3.one;
			item.ShowInStartGameUI();
		}
	}
 }
 
 private void AddDaojuItem()
 {
 		// Unlike AddCollectItem, entries are not null-checked, and each item goes directly under
 		// daojuTransform.
 		DaojuItem[] items = LevelInfoWrapper.Instance.DaojuItemArray;
		if (items == null){
			return;
		}
		
		for (int index = 0; index < items.Length; index++) {
			DaojuItem item = items[index];
			item.transform.SetParent(daojuTransform);
			item.gameObject.SetActive(true);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
		}
 }
 
 public override void OnOutStage()
 {
 		LevelInfoWrapper.Instance.StoreDaojuAndCollectItem();
 		Instance = null;
 		base.OnOutStage();
 }
 
 /////////////////////////////////////////////////////////
 public static TipsUIManagerStartGame CreatStartGameUI(System.Action okcallback=null, bool showStartAnimation=true)
 {
 		// Returns null while a start dialog exists, so callers must handle a null result.
 		if(Instance!=null){
 			return null;
 		}
 		
		GameObject prefab = Resources.Load("Prefab/UI/tips_startgame") as GameObject;
		GameObject go = Instantiate(prefab);
		TipsUIManagerStartGame script = go.GetComponent<TipsUIManagerStartGame>();
		script.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
		// Created at zero scale; showStartAnimation is stored as showUIAnimation for the base
		// dialog.
		script.transform.localScale = Vector3.zero;
		script.transform.localPosition = Vector3.zero;
		script.showUIAnimation = showStartAnimation;
		script.okCallback = okcallback;
		return script;
 }
}
