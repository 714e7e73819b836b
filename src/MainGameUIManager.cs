/*
 * Runs the in-level HUD: the level number, the move or countdown display, the collection targets,
 * and the firework item that the player arms with a button and then fires at a tapped board cell.
 * Start reads the current level from DataCenter and LevelInfoWrapper. OnStage spawns the firework
 * object, and Update launches it along a DOTween path; when the flight completes it hits the chip
 * or gem block on that cell. DoUserMove, TimerTick and CanUserMove share the level's move and time
 * counters with the board. The level ends through ShowLevelComplete or MainGameHideFail, and
 * OnOutStage then branches on gameSuccess before destroying the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ProgressBar;

public class MainGameUIManager : MonoBehaviour {

	public static MainGameUIManager Instance;
	/// <summary>
	/// Base local scale of the firework object; the flight grows it to twice this and then shrinks
	/// it to 0.8 times this.
	/// </summary>
	private static float FireworkScale = 100;
	/// <summary>
	/// Flight speed in world units per second; each leg's duration is its length divided by this.
	/// </summary>
	private static float FireworkSpeed = 10;
	/// <summary>
	/// One chip width straight up; a launch rises 5 to 8 of these before turning toward the target.
	/// </summary>
	private static Vector3 FireworkRiseStep = new Vector3(0, Utility.ChipWidthInWorldSpace, 0);
	/// <summary>
	/// Background tint while the firework is armed; BackgroundLight restores it.
	/// </summary>
	private static Color BackgroundDark = new Color (0.2f, 0.2f, 0.2f);
	private static Color BackgroundLight = new Color (1f, 1f, 1f);

	public RectTransform levelRt;
	public RectTransform collectionRt;
	public RectTransform lightningRt;
	public GridLayoutGroup collectionGridLayout;


	public RectTransform levelTextRt;
	public Text levelText;
	public GameObject fireworkCountObject;
	public Text fireworkCountText;
	public GameObject fireworkJiahao;
	public Text moveAndTimeTitle;
	public Text moveText;
	public Text timeText;
	public GameObject fireworkPrefab;
	public Transform fireworkRoot;
	public Button fireworkButton;

	private Animator winAnimator;
	private Animator nomoveAnimator;
	public GameObject shuimuHome;
	public Transform collectItemRootTransform;

	//time limit
	bool useTimeLimit = false;
	public bool UseTimeLimit {
		get { return useTimeLimit; }
	}


	//firework
	private UserDaoju fireworkDaoju;

	private Animator animator;
	private bool fireworkButtonClicked = false;
	public bool FireworkButtonClicked {
		get { return fireworkButtonClicked; }
	}

	private GameObject fireworkGameobject;
	public GameObject FireworkGameobject {
		get { return fireworkGameobject; }
	}
	/// <summary>
	/// Chip struck by the last firework, kept so that RemoveLightningHitChip can finish it 0.3
	/// seconds later.
	/// </summary>
	private Chip lightningHitChip = null;

	/// <summary>
	/// True from launch until the flight sequence completes; it blocks both new launches and
	/// toggling the button.
	/// </summary>
	private bool fireworkFlying = false;

	/// <summary>
	/// Set only by HideMainGame; OnOutStage reads it to choose the success screen over
	/// hideCallback.
	/// </summary>
	private bool gameSuccess = false;
	System.Action hideCallback;

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Invoked 0.3 s after a firework hit: a chip that has reached Died is taken off the board, and
	/// any other chip is set back to Normal.
	/// </summary>
	private void RemoveLightningHitChip() {
		if (lightningHitChip != null) {
			if (lightningHitChip.Status == Chip.ChipStatus.Died) {
				lightningHitChip.RemoveFromGame ();
			} else {
				lightningHitChip.Status = Chip.ChipStatus.Normal;
			}
		}
	}

	void Start () {
		fireworkDaoju = LevelInfoWrapper.Instance.GetUserDaoju (DaojuTypeNew.FireWork);

		levelText.text = "" + DataCenter.Instance.CurrentLevel.level;
		// With no fireworks left, the count badge is hidden and fireworkJiahao is shown instead,
		// matching FireworkClick's purchase path.
		if (fireworkDaoju.count > 0) {
			fireworkCountText.text =  "" + fireworkDaoju.count;
			fireworkJiahao.SetActive (false);
		} else {
			fireworkJiahao.SetActive(true);
			fireworkCountObject.SetActive (false);
		}

		// A positive time limit switches the HUD to countdown mode for the whole level; moves are
		// then neither shown nor decremented.
		if (DataCenter.Instance.CurrentLevel.currentTimeLimit > 0) {
			useTimeLimit = true;
			moveAndTimeTitle.text = "time";
			int timeCount = DataCenter.Instance.CurrentLevel.currentTimeLimit;
			int timeRemainder = timeCount % 60;
			// Formats minutes and zero-padded seconds, e.g. 75 gives 1:15 and 65 gives 1:05.
			timeText.text = (timeCount / 60) + (timeRemainder < 10 ? ":0" : ":") + timeRemainder;
			Invoke ("TimerTick", 1);
			moveText.gameObject.SetActive (false);
			timeText.gameObject.SetActive (true);
		} else {
			moveAndTimeTitle.text = "move";
			moveText.text = "" + DataCenter.Instance.CurrentLevel.currentMovesLimit;
			moveText.gameObject.SetActive (true);
			timeText.gameObject.SetActive (false);
		}

		AddCollectItemToPanelAndAdjustLayout ();

		animator = GetComponent<Animator>();

		// Both animators are looked up by child name, so the prefab must contain children named
		// win and nomove.
		winAnimator = transform.Find ("win").GetComponent<Animator> ();
		nomoveAnimator = transform.Find ("nomove").GetComponent<Animator>();

		fireworkButton.onClick.AddListener (FireworkClick);
	}

	void Update () {

		// A launch needs the armed state, a fresh press, no flight in progress and at least one
		// firework.
		if (fireworkButtonClicked && Input.GetMouseButtonDown (0) && fireworkFlying == false && fireworkDaoju.count > 0) {
			Vector2Int cellIndex = DataCenter.Instance.AxisToIndexij (Input.mousePosition);


			Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;

			// Presses outside the map, or on a missing or non-existent cell, are ignored and the
			// firework stays armed.
			if (cellIndex.x < 0 || cellIndex.x >= Utility.MapWidth || cellIndex.y < 0 || cellIndex.y >= Utility.MapHeight
				|| cellMatrix [cellIndex.x, cellIndex.y] == null || cellMatrix [cellIndex.x, cellIndex.y].existence == false) {
				return;
			}
			Chip chip = GameRoot.Instance.ChipsMatrixForShow [cellIndex.x, cellIndex.y];
			// Because && binds before ||, this reads: a Normal non-bomb chip, or a gem block whose
			// chip is absent or not a bomb. A bomb chip on the cell is never a target.
			if (chip != null && chip.Status == Chip.ChipStatus.Normal && (chip.category != ChipCategory.ChipBomb)
			    || GameRoot.Instance.GemBlockMatrix[cellIndex.x, cellIndex.y] != null && (chip == null || chip.category != ChipCategory.ChipBomb)) {

				fireworkFlying = true;
				fireworkDaoju.count--;
				fireworkCountText.text = "" + fireworkDaoju.count;
				// The firework is deducted and saved at launch, before it lands.
				fireworkDaoju.SaveToDatabase ();
				fireworkGameobject.GetComponent<Animator> ().Play ("FireworkFly");


				Vector3 pStart = fireworkGameobject.transform.position;
				// The middle waypoint sits 5 to 8 chip widths above the start, which gives the
				// rise-then-dive arc.
				Vector3 pMiddle = pStart + FireworkRiseStep * Random.Range (5f, 8f);

				Vector3 localPosition = DataCenter.Instance.ChipPositionMatrix [cellIndex.x, cellIndex.y];

				Vector3 pEnd = GameRoot.Instance.transform.TransformPoint (localPosition);

				// With speed 10, a 6-unit rise and a 4-unit dive take 0.6 s and 0.4 s, 1.0 s in
				// total.
				float duration1 = Vector3.Distance (pStart, pMiddle) / FireworkSpeed;
				float duration2 = Vector3.Distance (pMiddle, pEnd) / FireworkSpeed;
				float duration = duration1 + duration2;

				// Angles from world up are unsigned, 0 to 180 degrees, and are used as the z
				// rotation for each leg.
				float angle1 = Vector3.Angle (Vector3.up, pMiddle - pStart);
				float angle2 = Vector3.Angle (Vector3.up, pEnd - pMiddle);

				Vector3[] waypoints = new Vector3[3]{ pStart, pMiddle, pEnd };

				AudioManager.Instance.PlayTone (ToneType.firework_shot);

				// The path spans the whole duration; the scale and rotation tweens run in parallel
				// with it, the first pair during the rise from 0 to duration1 and the second
				// during the dive.
				Sequence sequence = DOTween.Sequence();
				sequence.Append(fireworkGameobject.transform.DOPath (waypoints, duration, PathType.CatmullRom).SetEase(Ease.InSine))
					.Insert(0, fireworkGameobject.transform.DOScale (FireworkScale * 2 * Vector3.one, duration1))
					.Insert(0, fireworkGameobject.transform.DOLocalRotate (new Vector3(0, 0, angle1), duration1))
					.Insert(duration1, fireworkGameobject.transform.DOScale (FireworkScale * 0.8f * Vector3.one, duration2))
					.Insert(duration1, fireworkGameobject.transform.DOLocalRotate (new Vector3(0, 0, angle2), duration2))
					.OnComplete(() => {

						AudioManager.Instance.PlayTone (ToneType.firework_explode);
						fireworkFlying = false;
						//播特效
						if (chip == null) {
							// With no chip only the gem block is there, so the effect is placed by
							// position instead.
							EffectManager.Instance.PlayFireworkHitEffectWhenChipIsNull (pEnd, localPosition);
						} else {
							EffectManager.Instance.PlayFireworkHitEffect (chip);
						}

						//火花归位
						fireworkGameobject.transform.localScale = FireworkScale * Vector3.one;
						// Puts the firework back at its resting spot under
						// RightPanel/firework/fireworkroot.
						fireworkGameobject.transform.position = transform.Find ("RightPanel/firework/fireworkroot").gameObject.transform.position;
						fireworkGameobject.transform.rotation = Quaternion.identity;

						if (chip != null ) {
							// Basic and bomb chips are marked Explode and parked in
							// lightningHitChip for the delayed cleanup; other categories only get
							// ExplodeByLightning.
							if (chip.category == ChipCategory.ChipBasic
							    || chip.category == ChipCategory.ChipBomb) {

								chip.Status = Chip.ChipStatus.Explode;
								chip.ExplodeByLightning ();

								lightningHitChip = chip;
								Invoke ("RemoveLightningHitChip", 0.3f);

							} else if(chip != null) {
								chip.ExplodeByLightning ();
							}
						}

						GemBlock gemBlock = GameRoot.Instance.GemBlockMatrix [cellIndex.x, cellIndex.y];

						if (gemBlock != null) {
							

							// The gem block on the cell is affected whether or not a chip was also
							// hit.
							gemBlock.Affected();
						}

						// Disarms the firework and restores the background; when the last firework
						// is spent, the badge swaps to fireworkJiahao.
						fireworkButtonClicked = false;
						GameSceneUIManager.Instance.Background.color = BackgroundLight;
						fireworkGameobject.GetComponent<Animator> ().Play ("FireworkDefault");
						if (fireworkDaoju.count <= 0) {
							fireworkCountObject.SetActive (false);
							fireworkJiahao.SetActive (true);
						}
					});
			}
		}
	}

	/// <summary>
	/// Returns without rescheduling once the mission is complete, which stops the countdown.
	/// </summary>
	private void TimerTick() {
		if(LevelInfoWrapper.Instance.MissionComplete){
			return;
		}
		// Decrements the level's stored time limit itself, so CanUserMove reads the same value.
		int seconds = --DataCenter.Instance.CurrentLevel.currentTimeLimit;
		int remainder = (seconds%60);
		if (remainder < 10) {
			timeText.text = seconds / 60 + ":0" + remainder;
		} else {
			timeText.text = seconds / 60 + ":" + remainder;
		}
		// At 0 the chain stops; RestartTimer starts it again.
		if (seconds > 0) {
			Invoke ("TimerTick", 1);
		}

	}

	/// <summary>
	/// Only move-limited levels decrement, and the count never goes below 0.
	/// </summary>
	public void DoUserMove () {
		if (!useTimeLimit && DataCenter.Instance.CurrentLevel.currentMovesLimit > 0) {
			DataCenter.Instance.CurrentLevel.currentMovesLimit--;
			moveText.text = "" + DataCenter.Instance.CurrentLevel.currentMovesLimit;
		}
	}

	public void UpdateMoveLimitText () {
		if (!useTimeLimit) {
			moveText.text = "" + DataCenter.Instance.CurrentLevel.currentMovesLimit;
		}
	}

	/// <summary>
	/// In countdown mode moves are allowed while time remains; otherwise they are allowed while at
	/// least one move remains.
	/// </summary>
	public bool CanUserMove () {
		if (useTimeLimit) {
			if (DataCenter.Instance.CurrentLevel.currentTimeLimit <= 0) {
				return false;
			} else {
				return true;
			}
		} else {
			if (DataCenter.Instance.CurrentLevel.currentMovesLimit > 0) {
				return true;
			} else {
				return false;
			}

		}
	}

	/// <summary>
	/// Reparents each non-null collect item into the panel and resets its local transform so that
	/// it sits in the grid.
	/// </summary>
	private void AddCollectItemToPanelAndAdjustLayout () {
		int count = 0;
		foreach (CollectItem collectItem in LevelInfoWrapper.Instance.CollectItemArray) {
			if (collectItem != null) {
				count++;
				collectItem.transform.SetParent (collectItemRootTransform);
				collectItem.gameObject.SetActive (true);
				collectItem.transform.localPosition = Vector3.zero;
				collectItem.transform.localScale = Vector3.one;
				collectItem.ShowInMainGameUI ();
			}
		}

		// Height and spacing are set per item count, e.g. 3 items give height 420 and row spacing
		// 20. A count of 0 or more than 4 keeps the prefab layout, and only 4 items move the level
		// block.
		switch (count) {
		case 1:
			collectionRt.sizeDelta = new Vector2 (collectionRt.sizeDelta.x, 350f);
			lightningRt.localPosition = new Vector3 (0, -300, 0);
			collectionGridLayout.spacing = new Vector2 (collectionGridLayout.spacing.x, 60f);
			break;
		case 2:
			collectionRt.sizeDelta = new Vector2 (collectionRt.sizeDelta.x, 420f);
			lightningRt.localPosition = new Vector3 (0, -300, 0);
			collectionGridLayout.spacing = new Vector2 (collectionGridLayout.spacing.x, 60f);
			break;
		case 3:
			collectionRt.sizeDelta = new Vector2 (collectionRt.sizeDelta.x, 420f);
			lightningRt.localPosition = new Vector3 (0, -306, 0);
			collectionGridLayout.spacing = new Vector2 (collectionGridLayout.spacing.x, 20f);
			break;
		case 4:
			levelRt.localPosition = new Vector3 (0, 260, 0);
			collectionRt.sizeDelta = new Vector2 (collectionRt.sizeDelta.x, 500f);
			lightningRt.localPosition = new Vector3 (0, -280, 0);
			collectionGridLayout.spacing = new Vector2 (collectionGridLayout.spacing.x, 10f);
			break;
		}

	
	}

	/// <summary>
	/// Places a mask under the win panel, mutes the music, and schedules bomb clearing after 3.8 s.
	/// </summary>
	public void ShowLevelComplete () {
		MaskUIManager.CreatMask(winAnimator.transform, transform);
		winAnimator.Play ("win_show");

		Invoke ("GameRootClearBomb", 3.8f);
		AudioManager.Instance.SetMatch3MusicVolume(0);

		AudioManager.Instance.PlayTone (ToneType.level_complete);
	}

	public void GameRootClearBomb() {
		if (MaskUIManager.Instance != null) {
			MaskUIManager.Instance.SetMaskColor (Color.clear);
		}
		// When ClearAllBomb returns false, hiding follows after 0.3 s plus MainGameHideSuccess's
		// 1.2 s, 5.3 s after ShowLevelComplete in all; when it returns true, nothing is scheduled
		// here.
		if (!GameRoot.Instance.ClearAllBomb ()) {
			Invoke ("MainGameHideSuccess", 0.3f);
		}
	}

	public void ShowNoPossibleMove () {
		nomoveAnimator.Play ("nomove_show");
	}

	public void HideNoPossibleMove () {
		nomoveAnimator.Play ("nomove_hide");
	}

	public void MainGameHideSuccess() {
		Invoke ("HideMainGame", 1.2f);

	}

	/// <summary>
	/// Hides the lightning and the firework, plays the hide animation, and marks the outcome as
	/// success for OnOutStage.
	/// </summary>
	private void HideMainGame () {
		LightningManager.Instance.HideLightningChip();
		fireworkGameobject.SetActive (false);
		animator.Play ("MainGameHide");
		Root.Instance.Hide ();
		gameSuccess = true;
	}

	/// <summary>
	/// Runs the same hide steps as HideMainGame but records failure; the callback is stored and run
	/// later by OnOutStage.
	/// </summary>
	public void MainGameHideFail (System.Action callback) {
		hideCallback = callback;
		LightningManager.Instance.HideLightningChip();
		fireworkGameobject.SetActive (false);
		animator.Play ("MainGameHide");
		Root.Instance.Hide ();
		gameSuccess = false;
	}

	public void SetShuimuHomePositionX (float positionx) {
		shuimuHome.SetActive (true);
		shuimuHome.transform.position = new Vector3 (positionx, shuimuHome.transform.position.y, 0);
	}

	public void SetShuimuHomeInvisible () {
		shuimuHome.SetActive (false);
	}


	/// <summary>
	/// Guards in order: ignore the click during a flight or while chips move, and with no fireworks
	/// open the purchase tips instead. Otherwise each click toggles armed mode, which Update
	/// requires before any launch.
	/// </summary>
	public void FireworkClick () {
		if (fireworkFlying) {
			return;
		} else if (!GameRoot.Instance.AllChipSteady) {
			return;
		} else if(fireworkDaoju.count <= 0){
			OnClickBuyFirework ();
			return;
		}

		fireworkButtonClicked = !fireworkButtonClicked;
		if (fireworkButtonClicked) {
			GameSceneUIManager.Instance.Background.color = BackgroundDark;
			fireworkGameobject.GetComponent<Animator> ().Play ("FireworkSelected");
		} else {
			GameSceneUIManager.Instance.Background.color = BackgroundLight;
			fireworkGameobject.GetComponent<Animator> ().Play ("FireworkDefault");
		}
		AudioManager.Instance.PlayTone (ToneType.ButtonClick);
	}

	/// <summary>
	/// Saves items and collections, then shows the success screen or calls the callback stored by
	/// MainGameHideFail, and destroys this panel.
	/// </summary>
	public void OnOutStage() {
		LevelInfoWrapper.Instance.StoreDaojuAndCollectItem ();
		if (gameSuccess) {
			GameSceneUIManager.Instance.ShowEndGameSuccessUI ();
		} else {
			
			hideCallback ();
		}
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Creates the firework object that Update's launch and the hide methods use. The firework UI
	/// is disabled at or below its unlock level.
	/// </summary>
	public void OnStage() {
		LightningManager lightningManager = transform.Find("LeftPanel/Lightning").gameObject.GetComponent<LightningManager>();
		lightningManager.Init();

		fireworkGameobject = Instantiate (fireworkPrefab);
		fireworkGameobject.transform.SetParent (fireworkRoot.Find("fireworkroot"));
		fireworkGameobject.transform.localScale = Vector3.one * FireworkScale;
		fireworkGameobject.transform.localPosition = Vector3.zero;

		GameSceneUIManager.Instance.StartToPlay ();

		DaojuInfo fireworkInfo = LevelInfoWrapper.Instance.GetDaojuInfo (DaojuTypeNew.FireWork);
		if (DataCenter.Instance.CurrentLevelNumber <= fireworkInfo.unlockLevel) {

			Utility.SetUIDisable (fireworkRoot.gameObject);
		}

		// Levels listed in GuideDictionary show their guide notice.
		if (LevelInfoWrapper.Instance.GuideDictionary.ContainsKey (DataCenter.Instance.CurrentLevelNumber)) {
			FishNoticeType noticeType = LevelInfoWrapper.Instance.GuideDictionary [DataCenter.Instance.CurrentLevelNumber];
			FishNoticeUIManager.CreateMainGameNotice (noticeType);

		}

	}

	/// <summary>
	/// Board touch stays off while the purchase tips are open; the callback turns it back on and,
	/// if the purchase went through, refreshes the badge.
	/// </summary>
	public void OnClickBuyFirework() {

		if (!GameRoot.Instance.AllChipSteady) {
			return;
		}

		DaojuInfo fireworkInfo = LevelInfoWrapper.Instance.GetDaojuInfo (DaojuTypeNew.FireWork);
		TipsUIManagerBuyDaoju.CreateBuyDaojuTips(fireworkDaoju, fireworkInfo, bought=>{
			BuyFireworkTipsClose();
			if(bought){
			BuyFireworkSuccess();
			}
		});
		GameRoot.Instance.DisableTouch();

	}

	public void BuyFireworkTipsClose () {
		GameRoot.Instance.EnableTouch ();
	}

	public void BuyFireworkSuccess () {

		fireworkCountObject.SetActive (true);
		fireworkCountObject.GetComponent<Text>().text = "" + fireworkDaoju.count;
		fireworkJiahao.SetActive (false);
	}


	public void RestartTimer () {
		Invoke ("TimerTick", 1);
	}

	public void RestartMoveCounter() {
		moveText.text = "" + DataCenter.Instance.CurrentLevel.currentMovesLimit;
	}



	/// <summary>
	/// Loads the maingame prefab, parents it, and stretches it over the parent by zeroing both
	/// offsets; Awake on the new instance sets Instance.
	/// </summary>
	public static void CreatMainGameUI(Transform parent) {
		GameObject prefab = Resources.Load ("Prefab/UI/maingame") as GameObject;
		GameObject ins = Instantiate (prefab);

		MainGameUIManager mainGameUI = ins.GetComponent<MainGameUIManager>();
		mainGameUI.transform.SetParent (parent);

		RectTransform insRT = mainGameUI.GetComponent<RectTransform>();
		insRT.localScale = Vector3.one;
		insRT.localPosition = Vector3.zero;
		insRT.offsetMax = Vector2.zero;
		insRT.offsetMin = Vector2.zero;
	}

	public void SettingCloseCallback() {

		GameRoot.Instance.StartGame ();
	}


	/// <summary>
	/// Restores the match-3 music volume that ShowLevelComplete muted, stops the music, then clears
	/// Instance.
	/// </summary>
	void OnDestroy () {
		if (AudioManager.Instance != null) {
			AudioManager.Instance.SetMatch3MusicVolume (1);
			AudioManager.Instance.StopMatch3Music ();
		}
		Instance = null;
	}
}
