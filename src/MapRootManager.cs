/*
 * Builds the level map for one stage and handles taps on it. LoadStage waits until
 * LevelInfoWrapper has the stage root object, then clones it and sets up the map. It shows
 * unlocked entries with their numbers and stars, updates artworks, drops reward coins and marks
 * the open level with an active portal. It then spawns item boxes or tips and initialises
 * FishHome, MoveCamera and LevelSceneUIManager, which read cameraRange and portal positions from
 * here. Update sends each mouse-up to a handler chosen by the layer of the topmost UI hit.
 * UnlockLevelPortal advances the profile one level and moves the portal forward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapRootManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; MoveCamera.Init reaches this object through it.
	/// </summary>
	public static MapRootManager Instance;
	/// <summary>
	/// Horizontal camera limits set by LoadStage: x is the first entry's x minus 5 and y is the
	/// last entry's x plus 5.
	/// </summary>
	public Vector2 cameraRange;

	/// <summary>
	/// Half-widths of the random area a reward coin lands in: x spreads around the entry's x, y
	/// around coinPositionY.
	/// </summary>
	public Vector2 coinPositionRange;
	public float coinPositionY;

	public GameObject levelNumberTextPrefab;

	/// <summary>
	/// Child k of this root is the entry for level startLevel + k; every entry lookup in this class
	/// relies on that indexing.
	/// </summary>
	private Transform levelRoot;
	/// <summary>
	/// Holds the level number labels and the "artwork" child that carries the artworks and spawned
	/// boxes.
	/// </summary>
	private Transform numberRoot;

	public GameObject coinPrefab;

	public GameObject activeLevelEntryPrefab;
	public GameObject activeLevelEntryParticlePrefab;

	public BoxManager boxInScene;
	public GameObject unlockArtworkParticle;

	public Sprite levelUnlock;

	public GameObject leveTypePrefab;
	public GameObject starRoot;

	public Vector2 fishShadowRange;

	public RuntimeAnimatorController artworkAnimator;

	/// <summary>
	/// Copied from LevelInfoWrapper in Start before LoadStage is started.
	/// </summary>
	int startLevel;
	int endLevel;

	/// <summary>
	/// Stays null when the open level lies outside this stage.
	/// </summary>
	GameObject currentActiveLevelPortal;

	int levelEntryLayer, artworkLayer, boxLayer, fishLayer, defaultLayer;

	/// <summary>
	/// Null until LoadStage finds the bubble sources.
	/// </summary>
	AudioSource[] bubbleAudioSourceArray;

	void Awake ()
	{
		Instance = this;
	}

	public Transform NumberRoot {
		get {
			return this.numberRoot;
		}
	}

	public int StartLevel {
		get {
			return this.startLevel;
		}
	}

	public int EndLevel {
		get {
			return this.endLevel;
		}
	}

	public GameObject CurrentActiveLevelPortal {
		get {
			return this.currentActiveLevelPortal;
		}
	}

	// Use this for initialization
	void Start ()
	{
		Application.targetFrameRate = 30;
		// The 500 coin grant runs only while the flag is set, and clearing it first keeps this
		// branch from running again.
		if (FacebookManager.Instance.IsFBFirstLogin) {
			FacebookManager.Instance.IsFBFirstLogin = false;
			DataCenter.Instance.CurrentProfile.SaveRewardToCoin (500);
		}
			
		startLevel = LevelInfoWrapper.Instance.startLevelNumber;
		endLevel = LevelInfoWrapper.Instance.endLevelNumber;

		// StartCoroutine runs LoadStage synchronously up to its first yield, so if the map root is
		// already loaded the whole stage is built before the layer lookups below.
		StartCoroutine (LoadStage ());
		levelEntryLayer = LayerMask.NameToLayer ("LevelEntry");
		artworkLayer = LayerMask.NameToLayer ("Artwork");
		boxLayer = LayerMask.NameToLayer ("Box");
		fishLayer = LayerMask.NameToLayer ("Fish");
		defaultLayer = LayerMask.NameToLayer ("Default");
	}

	void Update ()
	{
		// Only the first raycast result is used; RaycastAll sorts results, so that is the topmost
		// hit.
		if (Input.GetMouseButtonUp (0)) {
			PointerEventData tempPointerEventData = new PointerEventData (EventSystem.current);
			tempPointerEventData.position = Input.mousePosition;
			List<RaycastResult> tempResultList = new List<RaycastResult> ();
			EventSystem.current.RaycastAll (tempPointerEventData, tempResultList);

			if (tempResultList.Count > 0) {
				GameObject tempGameObject = tempResultList [0].gameObject;
				int tempLayer = tempGameObject.layer;
				if (tempLayer == levelEntryLayer) {
					AudioManager.Instance.PlayTone (ToneType.ButtonClick);
					// The level number is read back from the entry's Text label, so that label
					// must hold a plain integer for int.Parse.
					Transform textTransform = tempResultList [0].gameObject.transform.Find ("Text");
					Text text = textTransform.GetComponent<Text> ();
					LevelSceneUIManager.Instance.PlayGame (int.Parse (text.text));
				} else if (tempLayer == artworkLayer) {
					AudioManager.Instance.PlayTone (ToneType.ButtonClick);

					// The hit is the image at root/artwork, so its parent is that root and the
					// root's parent is the artwork child whose name is its index in
					// ArtworkInfoList.
					Transform artworkTransform = tempResultList [0].gameObject.transform.parent;



					//取得作品level
					string tempName = artworkTransform.parent.name;
					int tempArtworkIndex = int.Parse (tempName);
					//获取作品信息
					ArtworkInfo artworkInfo = LevelInfoWrapper.Instance.ArtworkInfoList [tempArtworkIndex];
					//获取解锁所需关卡信息
					Level tempLevel = LevelInfoWrapper.Instance.GetLevelInfo (artworkInfo.unlock_level);
					//生成作品描述对话框
					ArtworkDialogUIManager.CreateDialog (tempArtworkIndex, numberRoot.Find ("artwork"), artworkTransform.position,
					                                    artworkInfo.description, tempLevel.xpReward, tempLevel.levelReward);
				} else if (tempLayer == boxLayer) {
					AudioManager.Instance.PlayTone (ToneType.ButtonClick);
					// The box is opened and then destroyed, so each box reacts to one tap only.
					BoxManager bm = tempResultList [0].gameObject.GetComponentInParent<BoxManager> ();
					bm.OnClick ();
					Destroy (bm.gameObject);
				} else if (tempLayer == fishLayer) {
					AudioManager.Instance.PlayTone (ToneType.ButtonClick);
					FishHeadPicUIManager fish = tempResultList [0].gameObject.GetComponentInParent<FishHeadPicUIManager> ();
					fish.onClick ();
				}
			}

		}
	}

	void PutRewardCoin (Vector3 entryPosition, int rewardCoinCount)
	{
		// One coin per full hundred plus one: 50 gives 1 coin, 250 gives 3.
		int tempCount = rewardCoinCount / 100 + 1;

		for (int i = 0; i < tempCount; i++) {
			GameObject tempCoin = Instantiate (coinPrefab);
			// The height comes from coinPositionY, not from the entry, and z matches the entry.
			tempCoin.transform.position = new Vector3 (UnityEngine.Random.Range (-coinPositionRange.x + entryPosition.x, 
				coinPositionRange.x + entryPosition.x),
			                                           UnityEngine.Random.Range (-coinPositionRange.y + coinPositionY, 
				coinPositionRange.y + coinPositionY),
			                                           entryPosition.z);
		}
	}

	public Vector3 GetLevelPortalPosition (int levelNumber)
	{
		// Levels at or below the start map to the first entry and levels past the end map to the
		// last; e.g. with startLevel 21, level 25 gives child 4.
		if (levelNumber <= startLevel) {
			return levelRoot.GetChild (0).transform.position;
		} else if (levelNumber > endLevel) {
			
			return levelRoot.GetChild (levelRoot.childCount - 1).transform.position;
		} else {
			return levelRoot.GetChild (levelNumber - startLevel).transform.position;
		}
	}

	void OnDestroy ()
	{
		DataCenter.Instance.CurrentProfile.ResetFlag ();
		// Cleared so the static reference does not outlive this object.
		Instance = null;
	}

	/// <summary>
	/// Longer numbers get a smaller scale; four digits also sit lower. Lengths outside 1 to 4 keep
	/// the prefab's scale and position.
	/// </summary>
	private void SetTextSize (Transform numberTextTransform, int length)
	{
		RectTransform numberTextRectTransform = numberTextTransform.GetComponent<RectTransform> ();
		switch (length) {
		case 1:
			numberTextRectTransform.localScale = new Vector3 (0.009f, 0.009f, 0);
			numberTextTransform.localPosition = new Vector3 (0, 0.118f, 0);
			break;
		case 2:
			numberTextRectTransform.localScale = new Vector3 (0.007f, 0.007f, 0);
			numberTextTransform.localPosition = new Vector3 (0, 0.118f, 0);
			break;
		case 3:
			numberTextRectTransform.localScale = new Vector3 (0.005f, 0.005f, 0);
			numberTextTransform.localPosition = new Vector3 (0, 0.1f, 0);
			break;
		case 4:
			numberTextRectTransform.localScale = new Vector3 (0.004f, 0.004f, 0);
			numberTextTransform.localPosition = new Vector3 (0, 0.083f, 0);
			break;
		}
	}

	/// <summary>
	/// All work after the wait happens in one frame, in this order: later steps need levelRoot and
	/// numberRoot, and MoveCamera.Init at the end needs cameraRange.
	/// </summary>
	public IEnumerator LoadStage ()
	{
		// The level selected in DataCenter only places the coin drop; the profile's open level
		// decides what counts as unlocked.
		int currentLevelNumber = DataCenter.Instance.CurrentLevelNumber;
		Profile tempProfile = DataCenter.Instance.CurrentProfile;
		int unlockLevelNumber = tempProfile.currentLevelNumber;

		while (LevelInfoWrapper.Instance.mapRootGameObject == null) {
			yield return null;
		}
			

		GameObject rootObject = Instantiate (LevelInfoWrapper.Instance.mapRootGameObject);
		rootObject.transform.SetParent (this.transform);
		rootObject.transform.localPosition = Vector3.zero;
		rootObject.transform.localScale = Vector3.one;		
		levelRoot = rootObject.transform.Find ("LayerNear/level");
		numberRoot = rootObject.transform.Find ("LayerNear/number");



		bubbleAudioSourceArray = rootObject.transform.Find ("LayerNear/bubble_root").GetComponentsInChildren<AudioSource> ();
		UpdateBubbleSoundStatus ();

		// E.g. entries from x 0 to x 40 give a camera range of -5 to 45.
		cameraRange.x = levelRoot.GetChild (0).position.x - 5;
		cameraRange.y = levelRoot.GetChild (levelRoot.childCount - 1).position.x + 5;

		// Entries are unlocked up to the lower of the open level and the stage end. E.g. start 21,
		// end 40 and open level 25 handle 21 to 25; an open level below startLevel skips the loop.
		int tempEnd = endLevel < unlockLevelNumber ? endLevel : unlockLevelNumber;
		for (int i = startLevel; i <= tempEnd; i++) {
			int tempIndex = i - startLevel;
			GameObject tempLevelEntry = levelRoot.GetChild (tempIndex).gameObject;
			tempLevelEntry.GetComponent<SpriteRenderer> ().sprite = levelUnlock;


			// The open level gets no label because the active portal covers its entry.
			if (i != unlockLevelNumber) {
				GameObject number = Instantiate (levelNumberTextPrefab);
				number.transform.SetParent (numberRoot);
				number.transform.localPosition = tempLevelEntry.transform.localPosition;
				Transform numberTextTransform = number.transform.Find ("Text");
				Text numberText = numberTextTransform.GetComponent<Text> ();
				// The text length selects the size, so level 7 gets the one-digit scale and level
				// 125 the three-digit one.
				numberText.text = i + string.Empty; 
				SetTextSize (numberTextTransform, numberText.text.Length);
			}

			Dictionary<int, Stars> starsDic = LevelInfoWrapper.Instance.StarsDictionary;
			// Only levels with a stars record get a star group; a star value outside 0 to 3 leaves
			// the prefab's stars unchanged.
			if (starsDic.ContainsKey (i)) {
				Stars tempStars = starsDic [i];

				GameObject stars = Instantiate (starRoot);
				switch (tempStars.star) {
				case 0:
					stars.transform.Find ("star1").gameObject.SetActive (false);
					stars.transform.Find ("star2").gameObject.SetActive (false);
					stars.transform.Find ("star3").gameObject.SetActive (false);					
					break;
				case 1:
					stars.transform.Find ("star1").gameObject.SetActive (true);
					stars.transform.Find ("star2").gameObject.SetActive (false);
					stars.transform.Find ("star3").gameObject.SetActive (false);
					break;
				case 2:
					stars.transform.Find ("star1").gameObject.SetActive (true);
					stars.transform.Find ("star2").gameObject.SetActive (true);
					stars.transform.Find ("star3").gameObject.SetActive (false);
					break;
				case 3:
					stars.transform.Find ("star1").gameObject.SetActive (true);
					stars.transform.Find ("star2").gameObject.SetActive (true);
					stars.transform.Find ("star3").gameObject.SetActive (true);
					break;
				}
				stars.transform.SetParent (tempLevelEntry.transform);
				stars.transform.localPosition = Vector3.zero;
			}
		}

		//与作品有关的代码
		List<ArtworkInfo> artworkInfoList = LevelInfoWrapper.Instance.ArtworkInfoList;
		Transform artworkRootTransform = numberRoot.Find ("artwork");
		GameObject[] tempStageArtworkArray= LevelInfoWrapper.Instance.stageArtworkArray;
		// Stops at the shorter of the scene's artwork children and stageArtworkArray, and stores
		// each artwork's root in that shared array. ArtworkInfoList is read with the same index.
		for (int i = 0; i < artworkRootTransform.childCount && i < tempStageArtworkArray.Length; i++) {
			Transform tempArtwork = artworkRootTransform.GetChild (i);
			tempStageArtworkArray [i] = tempArtwork.transform.Find ("root").gameObject;
			// The artwork tied to the level now open is animated. Earlier artworks get their full
			// colour; later ones stay as they are, still locked.
			if (artworkInfoList [i].unlock_level == unlockLevelNumber) {
				Animator tempAnimator= tempArtwork.gameObject.AddComponent<Animator>();
				tempAnimator.runtimeAnimatorController = artworkAnimator;

			} else if (artworkInfoList [i].unlock_level < unlockLevelNumber) {
				tempArtwork.Find ("root/artwork").GetComponent<Image> ().color = Color.white;

				// The particle plays only after a won level, on the artwork unlocked by the level
				// just passed; e.g. open level 12 after a win lights the artwork with unlock level
				// 11.
				if (tempProfile.levelSuccess && artworkInfoList [i].unlock_level == unlockLevelNumber - 1) {
					unlockArtworkParticle.transform.position = tempArtwork.transform.position;
					unlockArtworkParticle.SetActive (true);
					unlockArtworkParticle.GetComponent<ParticleSystem> ().Play ();
					AudioManager.Instance.PlayTone (ToneType.artwork_unlock);
				}

				if (artworkInfoList [i].unlock_level < unlockLevelNumber) {
					tempArtwork.Find ("root/qipao").gameObject.SetActive (false);
					tempArtwork.transform.localScale = Vector3.one * 0.8f;
					tempArtwork.transform.localPosition += new Vector3 (0, 10, 0);
					// On the default layer the image no longer matches the artwork branch in
					// Update, so tapping an unlocked artwork does not open its dialog.
					tempArtwork.Find ("root/artwork").gameObject.layer = defaultLayer;
				}
			}
		}

		//显示入口后的代码
		int rewardCoinCount = tempProfile.currentRewardCoinCount;

		// The coins drop at the entry of the level selected in DataCenter, indexed from startLevel
		// like every entry.
		if (rewardCoinCount > 0) {
			Transform tempEntry = levelRoot.GetChild (currentLevelNumber - startLevel);
			PutRewardCoin (tempEntry.position, rewardCoinCount);
		}

		if (unlockLevelNumber >= startLevel && unlockLevelNumber <= endLevel) {
			
			Transform tempEntryNew = levelRoot.GetChild (unlockLevelNumber - startLevel);
			currentActiveLevelPortal = Instantiate (activeLevelEntryPrefab);
			// Passing false for worldPositionStays and copying the entry's local position puts the
			// portal exactly where the hidden entry was.
			currentActiveLevelPortal.transform.SetParent (tempEntryNew.parent, false);
			currentActiveLevelPortal.transform.localPosition = tempEntryNew.localPosition;

			// UnlockLevelPortal shows this entry again once the level is unlocked.
			tempEntryNew.gameObject.SetActive (false);

			GameObject particleObject = Instantiate (activeLevelEntryParticlePrefab);
			particleObject.transform.SetParent (currentActiveLevelPortal.transform);
			particleObject.transform.localScale = Vector3.one;
			particleObject.transform.localPosition = new Vector3 (0, 0.2f, 0);
		}


		List<UserDaoju> userDaojuList = LevelInfoWrapper.Instance.UserDaojuList;
		List<DaojuInfo> daojuInfoList = LevelInfoWrapper.Instance.DaojuInfoList;

		// Both lists are read with the same index, so their items must line up.
		for (int i = 0; i < userDaojuList.Count; i++) {
			UserDaoju ud = userDaojuList [i];
			DaojuInfo di = daojuInfoList [i];
			// An item is skipped if it was already got free, if its unlock level is at or above
			// the open level, or if it lies outside this stage.
			if (ud.isGetFree || di.unlockLevel >= unlockLevelNumber || di.unlockLevel < startLevel || di.unlockLevel > endLevel) {
				continue;
			}

			if (ud.type == DaojuTypeNew.FireWork) {
				TipsUIManagerGetDaoju.CreateTips (ud, di, di.daojuSprite);
			} else {
				BoxManager bm = Instantiate (boxInScene);
				bm.transform.SetParent (artworkRootTransform, false);
				// The box is placed at the entry after its unlock level (at the stage's last entry when
				// the unlock level is the last), at a fixed height of -3.
				Vector3 tempPosition = levelRoot.GetChild (System.Math.Min (di.unlockLevel - startLevel + 1, levelRoot.childCount - 1)).position;
				bm.transform.position = new Vector3 (tempPosition.x, -3, 0);

				bm.AsignValue (ud, di, di.daojuSprite);
			}
		}

		//fish
		if (DataCenter.Instance.CurrentProfile.fish != 0) {
			FishHome.Instance.Init ();
		}

		// Runs last because MoveCamera.Init reads cameraRange and entry positions set up above.
		MoveCamera.Instance.Init ();
		LevelSceneUIManager.Instance.Init ();
	}

	/// <summary>
	/// Expects the active portal to exist and levelNumber to lie in this stage. After a three
	/// second hammer animation, the entry gets its number and the portal moves one entry on.
	/// </summary>
	public IEnumerator UnlockLevelPortal (int levelNumber)
	{
		currentActiveLevelPortal.gameObject.SetActive (false);

		Transform rootTransform = levelRoot.GetChild (levelNumber - startLevel);

		GameObject prefab = Resources.Load ("Prefab/UI/hammer") as GameObject;
		GameObject hammerObject = Instantiate (prefab);
		hammerObject.transform.SetParent (rootTransform.parent);
		hammerObject.transform.localScale = Vector3.one;
		hammerObject.transform.position = rootTransform.position;
		hammerObject.GetComponent<Animator> ().Play ("hammer_hit");
		Profile tempUserProfile = DataCenter.Instance.CurrentProfile;
		// The profile and DataCenter's selected level move on together, so the refreshed play
		// button and MoveToCurrentLevel both target the new level.
		tempUserProfile.UpdateLevelNumber (levelNumber + 1);
		DataCenter.Instance.CurrentLevelNumber = tempUserProfile.currentLevelNumber;

		LevelSceneUIManager.Instance.RefreshPlayButtonText ();

		Achievements.AddAchievements (Achievements.AchievementId.BigWinner, 1);
		rootTransform.GetComponent<SpriteRenderer> ().sprite = levelUnlock;

		// At the stage's last level the portal is not moved and stays hidden.
		if (levelNumber + 1 <= endLevel) {
			currentActiveLevelPortal.transform.localPosition = levelRoot.GetChild (levelNumber - startLevel + 1).localPosition;
		}

		yield return new WaitForSeconds (3f);
		rootTransform.gameObject.SetActive (true);
		Destroy (hammerObject);
		GameObject number = Instantiate (levelNumberTextPrefab);
		number.transform.SetParent (numberRoot);
		// Destroy takes effect at the end of the frame, so the hammer's local position, which
		// equals the entry's, can still be read.
		number.transform.localPosition = hammerObject.transform.localPosition;
		Transform numberTextTransform = number.transform.Find ("Text");
		Text numberText = numberTextTransform.GetComponent<Text> ();
		numberText.text = levelNumber + string.Empty;
		SetTextSize (numberTextTransform, numberText.text.Length);

		if (levelNumber + 1 <= endLevel) {
			// Hides the next entry and shows the portal over it, the same state LoadStage sets up
			// for the open level.
			levelRoot.GetChild (levelNumber - startLevel + 1).gameObject.SetActive (false);
			currentActiveLevelPortal.SetActive (true);
		}

		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Bubbles sound only when both music and sound are on; before LoadStage finds the sources this
	/// does nothing.
	/// </summary>
	public void UpdateBubbleSoundStatus ()
	{
		if (bubbleAudioSourceArray != null) {
			bool isOpen = AudioManager.Instance.MusicStatus && AudioManager.Instance.SoundStatus;
			for (int i = 0; i < bubbleAudioSourceArray.Length; i++) {
				bubbleAudioSourceArray [i].enabled = isOpen;
			}
		}
	}

}
