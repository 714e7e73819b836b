/*
 * Drives one booster slot. AsignValue binds the user's owned record and the booster's static info,
 * and must run before the slot is enabled, because OnEnable does nothing while either is unbound.
 * Each time the slot is enabled, it chooses between locked and usable, shows the count, a plus
 * sign when none are owned, or a check mark, and rewires the button. OnClick opens a buy prompt
 * when none are owned. Otherwise it toggles Selected for most types, or asks for confirmation for
 * the hammer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.Events;

public class DaojuItem : MonoBehaviour
{
	public GameObject countRoot;
	public Text countText;
	public Image imgPic;
	public GameObject jiahao;
	public GameObject duihao;
	public Button btn;
	public GameObject lockObject;
	DaojuTypeNew type;
	[HideInInspector]
	public bool Selected = false;


	UserDaoju userDaoju;
	DaojuInfo daojuInfo;
	/// <summary>
	/// SetNativeSize resizes the image to the new sprite's own pixel size.
	/// </summary>
	public void AsignValue(UserDaoju ud, DaojuInfo di)
	{
		type = ud.type;
		imgPic.sprite = di.daojuSprite;
		imgPic.SetNativeSize();
		userDaoju = ud;
		daojuInfo = di;

	}

	private void OnClick()
	{
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);


		// The buy callback reads userDaoju.count when it runs, so the label shows the count as it
		// stands after the purchase.
		if (userDaoju.count <= 0)
		{
			TipsUIManagerBuyDaoju.CreateBuyDaojuTips (userDaoju, daojuInfo, (buySuccessed) => {
				if ( buySuccessed)
				{
					countText.text = (userDaoju.count) + "";
					jiahao.SetActive(false);
				}
			});
			return;
		}


		switch (type)
		{

		// The six types from here through Add30s only flip Selected and the check mark. No count
		// is spent at this point.
		case DaojuTypeNew.BombCombination1:

			if (Selected)
			{
				duihao.SetActive(false);
				Selected = false;
			}
			else
			{
				duihao.SetActive(true);
				Selected = true;

			}
			break;

		case DaojuTypeNew.BombCombination2:
			if (Selected)
			{
				duihao.SetActive(false);
				Selected = false;
			}
			else
			{
				duihao.SetActive(true);
				Selected = true;
			}
			break;

		case DaojuTypeNew.Lightning:
			if (Selected) {
				duihao.SetActive (false);
				Selected = false;
			} else {
				duihao.SetActive (true);
				Selected = true;
			}
			break;

		case DaojuTypeNew.AtomBomb:
			if (Selected) {
				duihao.SetActive (false);
				Selected = false;
			} else {
				duihao.SetActive (true);
				Selected = true;
			}
			break;
		case DaojuTypeNew.Add5Moves:
			if (Selected) {
				duihao.SetActive (false);
				Selected = false;
			} else {
				duihao.SetActive (true);
				Selected = true;
			}
			break;
		case DaojuTypeNew.Add30s:
			if (Selected) {
				duihao.SetActive (false);
				Selected = false;
			} else {
				duihao.SetActive (true);
				Selected = true;
			}
			break;

		case DaojuTypeNew.Hammer:

			// On confirm, the start-game window is closed and given a new close callback. That
			// callback unlocks the current level's portal, returns the fish to idle swimming, and
			// then spends one hammer and saves the count.
			TipsUIManagerStartGame_HammerConfirm.CreateTips (() => {
				
				TipsUIManagerStartGame.Instance.OnCloseClick();
				TipsUIManagerStartGame.Instance.OkCallback = null;
				TipsUIManagerStartGame.Instance.CloseCallback = () => {
					MapRootManager.Instance.StartCoroutine (MapRootManager.Instance.UnlockLevelPortal (DataCenter.Instance.CurrentLevelNumber));
					FishHome.Instance.MainFishDoIdleSwim ();
					userDaoju.count--;
					userDaoju.SaveToDatabase ();
				};
			});
			break;
		// Fireworks only respond to a click through the buy prompt above.
		case DaojuTypeNew.FireWork:
			break;

		}

	}

	void OnEnable()
	{

		if ( daojuInfo == null || userDaoju == null )
			return;

		int maxLevel = DataCenter.Instance.CurrentProfile.currentLevelNumber; 
		int currentLevel = DataCenter.Instance.CurrentLevelNumber;

        // Clearing listeners first keeps repeated enables from adding OnClick more than once.
        btn.onClick.RemoveAllListeners();
		imgPic.color = Color.white;

        // Unlocking needs the profile's level to be strictly above unlockLevel. With an
        // unlockLevel of 5, a profile at level 5 is locked and one at level 6 is not.
        if (maxLevel <= daojuInfo.unlockLevel) {
			lockObject.SetActive(true);
            countRoot.SetActive(false);
            jiahao.SetActive(false);
            duihao.SetActive(false);
            imgPic.color = new Color(1, 1, 1, 0.5f);
            btn.enabled = false;
            return;
        }
		
		Selected = false;
		duihao.SetActive(false);
 
		switch (type)
		{
		case DaojuTypeNew.BombCombination1:
		case DaojuTypeNew.BombCombination2:
			case DaojuTypeNew.Lightning:
			case DaojuTypeNew.AtomBomb:
				
				lockObject.SetActive (false);
				countRoot.SetActive (true);

			countText.text =  userDaoju.count + "";
			btn.enabled = true;
			btn.onClick.AddListener(OnClick);
			if (userDaoju.count <= 0)
			{ 
				jiahao.SetActive (true);
			}
			else 
			{  
				jiahao.SetActive (false);
			}
			break;
		case DaojuTypeNew.Add5Moves:

			// Add5Moves is offered only on levels with no time limit, and Add30s only on timed
			// levels. So on any one level at most one of the two is usable.
			Level movesLevelInfo = LevelInfoWrapper.Instance.GetLevelInfo (currentLevel);
			if (movesLevelInfo.timeLimit > 0)
			{
				lockObject.SetActive (true);
				countRoot.SetActive(false);
				jiahao.SetActive(false);
				imgPic.color = new Color(1, 1, 1, 0.5f);
				btn.enabled = false;

			}
			else
			{
				lockObject.SetActive (false);
				countRoot.SetActive (true);

				countText.text =  userDaoju.count + "";
				btn.enabled = true;
				btn.onClick.AddListener(OnClick);
				if (userDaoju.count <= 0)
				{ 
					jiahao.SetActive (true);
				}
				else 
				{  
					jiahao.SetActive (false);
				}
			}
			break;
		case DaojuTypeNew.Add30s:
			
			Level timeLevelInfo = LevelInfoWrapper.Instance.GetLevelInfo (currentLevel);
			if (timeLevelInfo.timeLimit <= 0)
			{
			lockObject.SetActive (true);
			countRoot.SetActive(false);
			jiahao.SetActive(false);
			imgPic.color = new Color(1, 1, 1, 0.5f);
			btn.enabled = false;

			}
			else
			{
			lockObject.SetActive (false);
			countRoot.SetActive (true);

			countText.text =  userDaoju.count + "";
			btn.enabled = true;
			btn.onClick.AddListener(OnClick);
			Selected = false;
			if (userDaoju.count <= 0)
			{ 
			jiahao.SetActive (true);
			}
			else 
			{  
			jiahao.SetActive (false);
			}
			}
			break;
		case DaojuTypeNew.Hammer:
			// The hammer is usable only on the profile's current level and only in the level
			// scene.
			if (currentLevel != maxLevel || SceneManager.GetActiveScene().name != Utility.LevelSceneName) 
			{
				lockObject.SetActive(true);
				jiahao.SetActive(false);
				imgPic.color = new Color(1, 1, 1, 0.5f);
				btn.enabled = false;
				countRoot.SetActive(false);
			}
            else
            {
				lockObject.SetActive (false);
				countRoot.SetActive (true);
                
				countText.text =  userDaoju.count + "";
				btn.enabled = true;
				btn.onClick.AddListener (OnClick);
				if (userDaoju.count <= 0) { 
					jiahao.SetActive (true);
				} else {  
					jiahao.SetActive (false);
				}
            }
			break;

		case DaojuTypeNew.FireWork:

			// Fireworks are clickable only when none are owned, which opens the buy prompt. When
			// some are owned, the slot shows the check mark with the button disabled, and
			// countRoot is left as it was.
			countText.text = userDaoju.count + "";
			lockObject.SetActive (false);
			if (userDaoju.count <= 0) { 
				jiahao.SetActive (true);
				duihao.SetActive (false);
				btn.enabled = true;
				btn.onClick.AddListener (OnClick);
			} else {  
				duihao.SetActive (true);
				btn.enabled = false;
				jiahao.SetActive (false);
			}
			break;
		

		}
	}

}
