/*
 * Drives one stage card in the stage selector carousel. AsignValue(StageItem) binds the card to
 * its data. If the stage's assets are still downloading, it shows a progress bar and registers
 * callbacks on the StageItem. Once the sprites exist, the private AsignValue sets the card's
 * status and its star and XP texts, and OnDestroy unhooks those callbacks. The selector calls
 * FrontMove while dragging, BackToPosition after a snap and OnClick on a tap; the focused card
 * pushes its texts to StageSelectorUIManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StageItemUIManager : MonoBehaviour
{
	public RectTransform frontRt;
	public Image bgImage;
	public Image frontImage;
	public GameObject playObject;
	public GameObject lockObject;
	public Text statusText;
	public GameObject progressBarRoot;
	public Image progressBar;
	public Text progressBarText;

	private int stageNumber;
	public int StageNumber { get { return stageNumber; } set { stageNumber = value; } }

	private StageItem stageItem;

	private bool focused;
	private bool loadComplete;
	private bool unlock;

	private int startLevel;
	private int endLevel;
	private string starTextString;
	private string xpTextString;

	private bool clicked;

	void OnDestroy()
	{
		if (stageItem != null)
		{
			// The callbacks are cleared so a download that finishes after the card is gone does
			// not call into a destroyed component.
			stageItem.downloadCompleteCallback = null;
			stageItem.setCommingSoon = null;
			stageItem.progressHandler = null;
		}
	}

	public void UpdateDownloadProgress(float progress)
	{
		progressBar.fillAmount = progress;
		progressBarText.text = (int)(progress * 100) + "/100";
	}

	public void BeginLoading()
	{
		progressBarRoot.SetActive(true);
		statusText.gameObject.SetActive(true);
		statusText.text = "download progress";
	}

	public void ShowCommingSoon()
	{
		progressBarRoot.SetActive(false);
		statusText.gameObject.SetActive(true);
		statusText.text = "Comming Soon";
		lockObject.SetActive(true);
		playObject.SetActive(false);
	}

	public void OnClick()
	{
		// clicked is never reset, so a card can start loading a level only once.
		if (loadComplete && !clicked && unlock)
		{
			clicked = true;
			SceneLoader.Instance.LoadLevelScene();
			LevelInfoWrapper.Instance.LoadStage(stageItem);
		}
	}

	private void AsignValue(Sprite bgSp, Sprite frontSp, int start, int end)
	{
		loadComplete = true;
		bgImage.sprite = bgSp;
		frontImage.sprite = frontSp;
		frontImage.gameObject.SetActive(true);
		startLevel = start;
		endLevel = end;
		lockObject.SetActive(false);
		playObject.SetActive(true);

		int currentLevel = DataCenter.Instance.CurrentProfile.currentLevelNumber;

		// Status is chosen in this order: past endLevel is clear; at or below unlockLevel is
		// locked and unplayable; from startLevel up shows progress; anything else is ready.
		if (currentLevel > endLevel)//已通关
		{
			progressBarRoot.SetActive(false);
			statusText.gameObject.SetActive(true);
			statusText.text = "clear";
			statusText.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
			unlock = true;
		}
		else if (currentLevel <= stageItem.unlockLevel)
		{
			progressBarRoot.SetActive(false);
			statusText.gameObject.SetActive(true);
			statusText.text = "unlock after level-" + stageItem.unlockLevel;
			statusText.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
			playObject.SetActive(false);
			lockObject.SetActive(true);
			unlock = false;
		}
		else if (currentLevel >= startLevel)
		{
			progressBarRoot.SetActive(true);
			statusText.gameObject.SetActive(true);
			statusText.text = "game progress";
			// Progress is measured across the stage's levels: start 11, end 20 and current 15 give
			// 4/9, shown as 44/100.
			float progressValue = (float)(currentLevel - startLevel) / (endLevel - startLevel);
			UpdateDownloadProgress(progressValue);
			unlock = true;
		}
		else
		{
			progressBarRoot.SetActive(false);
			statusText.gameObject.SetActive(true);
			statusText.text = "ready";
			statusText.gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
			unlock = true;
		}

		string star, xp;
		Stars.ReadStarAndXp(start, end, out star, out xp);
		// Each level is worth three stars, so a ten-level stage reads as star/30.
		starTextString = star + "/" + ((endLevel - startLevel + 1) * 3);
		xpTextString = xp;
		if (focused)
		{
			StageSelectorUIManager.Instance.SetStageText(true, startLevel + "-" + endLevel, starTextString, xpTextString);
		}
	}

	public void AsignValue(StageItem si)
	{
		// Stage 0 starts focused, matching the selector's opening index of 0.
		if (si.stageNumber == 0)
		{
			focused = true;
		}
		stageItem = si;
		stageNumber = si.stageNumber;
		si.setCommingSoon = ShowCommingSoon;
		if (si.isCommingSoon)
		{
			ShowCommingSoon();
		}
		// A loaded stage's layout runs after ShowCommingSoon and replaces its lock, play and
		// status settings.
		if (si.loadComplete)
		{
			AsignValue(si.bgSprite, si.frontSprite, si.startLevel, si.endLevel);
		}
		else
		{
			UpdateDownloadProgress(0);
			si.progressHandler = UpdateDownloadProgress;
			si.downloadCompleteCallback = AsignValue;
		}
	}

	public void FrontMove(float shift)
	{
		// Parallax for the front image: it moves a tenth of the drag and stays within ±25 units.
		float moveDis = frontRt.localPosition.x + shift * 0.1f;
		moveDis = Mathf.Clamp(moveDis, -25f, 25f);
		frontRt.localPosition = new Vector3(moveDis, 0f, 0f);
	}

	public void BackToPosition(bool isFocused)
	{
		focused = isFocused;
		float nowX = frontRt.localPosition.x;
		float moveDis = -nowX;
		// The image swings to its mirrored offset, then settles at zero; for example, 20 goes to
		// −20 and then to 0.
		frontRt.DOLocalMove(new Vector3(moveDis, 0f, 0f), 0.2f).OnComplete(() =>
		{
			frontRt.DOLocalMove(Vector3.zero, 0.1f);
		});
		if (focused)
		{
			if (loadComplete)
			{
				StageSelectorUIManager.Instance.SetStageText(true, startLevel + "-" + endLevel, starTextString, xpTextString);
			}
			else
			{
				StageSelectorUIManager.Instance.SetStageText(false);
			}
		}
	}
}
