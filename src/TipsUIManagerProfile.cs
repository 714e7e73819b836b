/*
 * Fills a profile panel for either the player or a given friend: level, stars, xp, achievements,
 * name, picture and fish sprite. For a player without a Facebook login, the name button becomes a
 * login button that shows a mask and reloads the start scene on success. Init then shows the
 * artwork of the first stage whose unlock level is at or above the shown level, in place of the
 * default next-goal object. CreateProfile builds the panel and calls Init only when animation is
 * on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;

public class TipsUIManagerProfile : TipsUIManager {

    public Image fishPicImg;
	public GameObject nextGoalDefault;
	public Text levelText;
	public Text startText;	
	public Text xpText;	
	public Text achievementText;
	public Text loginButtonText;
    public Button loginButton;
    public Image headePic;

    public Transform nextGoalRootTransform;
	private GameObject nextGoal;

	private int currentUnlockLevelNumber;

	/// <summary>
	/// A null friend means the current user; otherwise every value comes from friend and
	/// userProfile is not read.
	/// </summary>
	public void Init(Profile userProfile,Friend friend=null){
        if (friend == null)
        {
            currentUnlockLevelNumber = userProfile.currentLevelNumber;
            // Appending string.Empty turns each number into its text form.
            levelText.text = currentUnlockLevelNumber + string.Empty;
            startText.text = userProfile.stars + string.Empty;
            xpText.text = userProfile.xp + string.Empty;
            achievementText.text = userProfile.achievements + string.Empty;
            if (FB.IsLoggedIn)
            {
                loginButtonText.text = userProfile.name;
                loginButton.enabled = false;
                Texture2D texture2D = DataCenter.Instance.CurrentProfilePicture;
                // The sprite covers the whole texture with a centred pivot.
                headePic.sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                loginButtonText.text = "Login";
                headePic.gameObject.SetActive(false);
                loginButton.onClick.AddListener(() =>
                {
                    // The mask is created before login starts and is only removed by hand on
                    // failure.
                    GameObject loadingObject = MaskUIManager.CreatMask(transform, false, true);
                    FacebookManager.Instance.LoginFB(()=> {
                        if (FB.IsLoggedIn)
                        {
                            // A successful login reloads the start scene instead of refreshing
                            // this panel; a failed one only removes the mask.
                            SceneLoader.Instance.LoadStartGameScene();
                        }else
                        {
                            Destroy(loadingObject);
                        }
                    });
                });
            }
            LoadFish(userProfile.fish);
        }
        else {
            currentUnlockLevelNumber = friend.currentLevelNumber;
            levelText.text = currentUnlockLevelNumber + string.Empty;
            startText.text = friend.stars + string.Empty;
            xpText.text = friend.xp + string.Empty;
            achievementText.text = friend.achievements + string.Empty;
            loginButtonText.text = friend.name;
            loginButton.enabled = false;
            Texture2D texture2D = friend.picture;
            headePic.sprite = Sprite.Create(texture2D,new Rect(0,0,texture2D.width,texture2D.height),new Vector2(0.5f,0.5f));
            LoadFish(friend.fish);
        }
        

        List<ArtworkInfo> artworkInfoList = LevelInfoWrapper.Instance.ArtworkInfoList;
        GameObject[] artworkPrefArray = LevelInfoWrapper.Instance.stageArtworkArray;
        // The two lists are read in parallel by index. With unlock levels 10, 20 and 30 and level
        // 15, index 1 is picked. A level above every unlock level, or below MapRootManager's
        // StartLevel, picks none, and the default stays shown.
        for (int i = 0; i < artworkInfoList.Count; i++)
        {
            int artworkUnlockLevel = artworkInfoList[i].unlock_level;
            if (currentUnlockLevelNumber <= artworkUnlockLevel && currentUnlockLevelNumber >= MapRootManager.Instance.StartLevel)
            {
                GameObject artworkClone = Instantiate(artworkPrefArray[i]);
                nextGoalDefault.SetActive(false);
                artworkClone.transform.SetParent(nextGoalRootTransform);
                // The clone's qipao child is hidden and its artwork tint is forced to white; the
                // break keeps the panel to one artwork.
                artworkClone.transform.Find("qipao").gameObject.SetActive(false);
                artworkClone.transform.localPosition = Vector3.zero;
                artworkClone.transform.localScale = Vector3.one;
                artworkClone.transform.Find("artwork").GetComponent<Image>().color = Color.white;
                break;
            }
        }
     }

    void OnDestroy()
    {
        if (nextGoal != null)
        {
            nextGoal.transform.SetParent(LevelInfoWrapper.Instance.transform);
            nextGoal.SetActive(false);
        }
    }

    void LoadFish(int fishId)
    {
        Sprite[] fishSpriteArray = LevelInfoWrapper.Instance.fishSpriteArray;

        // fishId is 1-based: with 5 sprites, ids 1 to 5 map to indexes 0 to 4, while 0 or 6 leave
        // the prefab's sprite in place.
        if (fishId > 0 && fishId <= fishSpriteArray.Length)
        {
            fishPicImg.sprite = fishSpriteArray[fishId - 1];
            fishPicImg.SetNativeSize();
        }
    }

    public static TipsUIManagerProfile CreateProfile(Profile userProfile,Friend friend = null,bool showUIAnimation =true){
		GameObject prefab = Resources.Load ("Prefab/UI/tips_profile") as GameObject;
		GameObject go = Instantiate(prefab);
		TipsUIManagerProfile profileTips = go.GetComponent<TipsUIManagerProfile> ();
		profileTips.transform.SetParent (UnityEngine.GameObject.FindGameObjectWithTag ("UIRoot").transform);
		profileTips.transform.localScale = Vector3.zero;
		profileTips.transform.localPosition = Vector3.zero;
        profileTips.showUIAnimation = showUIAnimation;
        // With showUIAnimation false, Init is skipped, so the caller must call Init or the panel
        // keeps its prefab values.
        if (showUIAnimation) {
            profileTips.Init(userProfile, friend);
        }

		return profileTips;
	}
}
