/*
 * Runs the start-screen login. Start optionally wipes prefs and cache, disables the bubble audio,
 * wires the Facebook and guest buttons and launches CheckVersion, which then calls LoginPreDeal to
 * resume a Facebook session or a saved guest, or to show the buttons. The Facebook path syncs
 * profile, stars, achievements, server time, picture and friend scores before LoadFriendScore
 * calls UIHide. The guest path fetches only the time before UIHide. Every timed-out or failed
 * request shows a network error notice whose callback reloads the start scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using ProgressBar;

using System;

public class StartGameLoadingUIManager : MonoBehaviour {

    public GameObject loginButtonRoot;

    public GameObject progressBarRoot;
    public Button facebookButton;
    public Button guestButton;  
    public Text progressBarText;
    public ProgressRadialBehaviour progressBar;

    /// <summary>
    /// Unix epoch, used to compute a timestamp in seconds when the server time is unavailable.
    /// </summary>
    private static DateTime TimeZeroPoint = new DateTime(1970, 1, 1, 0, 0, 0);
    /// <summary>
    /// PlayerPrefs key whose positive value lets LoginPreDeal resume a guest session.
    /// </summary>
    public static string GuestLoginId = "GuestLoginId";
    /// <summary>
    /// Every guest uses this id, both as the stored PlayerPrefs value and as currentUserId.
    /// </summary>
    public static int GuestId = 1;

	/// <summary>
	/// Set by both guest paths before NonFacebookLogin, and by FacebookLoginPredeal after syncing;
	/// UIHide passes it to DataCenter.InitUserData.
	/// </summary>
	string currentUserId;

	public AudioSource bubbleAudioSource;

	/// <summary>
	/// When set in the inspector, Start deletes all PlayerPrefs and the cache before anything else
	/// runs, so no saved guest key survives.
	/// </summary>
	public bool ClearCache;

    void OnDestroy()
    {
        Utility.ReleaseUI(transform);
    }

    // Use this for initialization
    void Start () {

		if (ClearCache)
		{
			PlayerPrefs.DeleteAll();

			Caching.CleanCache();
		}

		LevelInfoWrapper.Instance.InitIab();
        
		// The bubble audio is disabled if either music or sound is off.
		if (AudioManager.Instance.MusicStatus == false || AudioManager.Instance.SoundStatus == false)
		{
			bubbleAudioSource.enabled = false;
		}


        facebookButton.onClick.AddListener(OnFacebookClick);
        guestButton.onClick.AddListener(OnGuestClick);

        // CheckVersion shows the progress bar itself and ends by calling LoginPreDeal.
        StartCoroutine(CheckVersion());
	}

    /// <summary>
    /// Initializes the SDK, then either reuses an existing login or asks the user to log in; in
    /// both cases it fetches the profile and hands it to FacebookLoginPredeal. If initialization
    /// fails, the login buttons are restored.
    /// </summary>
    public void OnFacebookClick()
    {
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);

        ShowLoading();
        FacebookManager.Instance.InitFB(delegate {
            if (Facebook.Unity.FB.IsInitialized)
            {
                if (Facebook.Unity.FB.IsLoggedIn)
                {
                    FacebookManager.Instance.GetUserProfile(result => {
                        StartCoroutine(FacebookLoginPredeal(result));
                    });
                }
                else
                {
                    FacebookManager.Instance.LoginFB(delegate {
                        FacebookManager.Instance.GetUserProfile(result => {
                            StartCoroutine(FacebookLoginPredeal(result));
                        });
                    });
                }
            }
            else
            {
                HideLoading();
            }

        });

    }

    public void OnGuestClick()
    {
		AudioManager.Instance.PlayTone(ToneType.ButtonClick);

        // All guests share the same id; the key is written only on the first guest login.
		if (!PlayerPrefs.HasKey (GuestLoginId)) {
			PlayerPrefs.SetInt (GuestLoginId, GuestId);
		}
		// Must be set before NonFacebookLogin, because the UIHide call at its end loads data for
		// this id.
		currentUserId = GuestId + "";

        ShowLoading();
        StartCoroutine(NonFacebookLogin());
    }

	/// <summary>
	/// Silent login after the version check. A live Facebook session proceeds as if the button had
	/// been clicked, and a positive guest key resumes the guest. Otherwise the buttons are shown so
	/// the user can choose.
	/// </summary>
	void LoginPreDeal()
    {
        ShowLoading();
        FacebookManager.Instance.InitFB(delegate {
            if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn)
            {
                FacebookManager.Instance.GetUserProfile(result => {
                    StartCoroutine(FacebookLoginPredeal(result));
                });
            }
            else
            {
                if (PlayerPrefs.HasKey(GuestLoginId) && PlayerPrefs.GetInt(GuestLoginId) > 0)
                {
                    currentUserId = GuestId + "";
                    StartCoroutine(NonFacebookLogin());
                }
                else
                {
                    HideLoading();
                    return;
                }
            }
        });
    }

    /// <summary>
    /// Syncs a Facebook user with the server step by step, advancing the bar after each step, and
    /// ends by chaining LoadFriendScore from the friend list callback.
    /// </summary>
    IEnumerator FacebookLoginPredeal(Facebook.Unity.IGraphResult result)
    {

        // A Graph error or a cancellation goes to the else branch, which logs the raw reply, shows
        // the error notice, restores the buttons and logs out of Facebook.
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            float networkTimer = 0;
            bool networkFail = false;

            int currentLevel = 0;
            // Assumes the Graph reply holds name, id and picture.data.url.
            string name = result.ResultDictionary["name"] as string;
            string id = result.ResultDictionary["id"] as string;
            System.Collections.IDictionary picDic = result.ResultDictionary["picture"] as System.Collections.IDictionary;
            System.Collections.IDictionary picData = picDic["data"] as System.Collections.IDictionary;
            string picURL = picData["url"] as string;

            Profile tempProfile = Profile.CreateUserProfile(id);
            ProfileModel pmSend = new ProfileModel();
            pmSend.userid = id;
            pmSend.name = name;
            pmSend.picurl = picURL;

            // When a local profile exists, its CopyToProfileModel call fills pmSend before the
            // request is sent.
            if (tempProfile != null)
            {
                tempProfile.CopyToProfileModel(pmSend);
            }

            WWW www = ServerWrapper.Instance.GetUserProfile(pmSend);

            // Polls every frame, adding Time.deltaTime until Utility.NetWorkTimeOut is exceeded,
            // then abandons the wait.
            while (!www.isDone)
            {
                if (networkTimer > Utility.NetWorkTimeOut)
                {
                    networkFail = true;
                    break;
                }
                networkTimer += Time.deltaTime;
                yield return null;
            }
            if (networkFail || !string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
            {
                www.Dispose();
                TipsUIManagerNetworkError.CreateNetworkErrorNotice(LoadStartScene);

                yield break;
            }
            networkTimer = 0f;
            networkFail = false;

            IncreaseProgressbar(0);

            ProfileModel pmRecieve = JsonUtility.FromJson<ProfileModel>(www.text);

            // No usable status: a brand-new user (no local profile) is seeded with starting
            // values; an existing local profile is left unchanged. Either way the level sent is
            // used for the friend comparison.
            if (pmRecieve == null || pmRecieve.status == ProfileModel.StatusType.None)
            {
                if (tempProfile == null)
                {
                    pmSend.currentHeart = 3;
                    pmSend.maxHeart = 4;
                    pmSend.goldCount = 2000;
                    pmSend.diamondCount = 20;
                    pmSend.stars = 0;
                    pmSend.achievements = 0;
                    pmSend.xp = 0;
                    pmSend.currentLevelNumber = 1;

                    Profile.UpdateOrInsertUserProfile(pmSend);
                }
                currentLevel = pmSend.currentLevelNumber;
            }
            else if (pmRecieve.status == ProfileModel.StatusType.UpdateClient)
            {
                Profile.UpdateOrInsertUserProfile(pmRecieve);
				currentLevel = pmRecieve.currentLevelNumber;
            }
            else if (pmRecieve.status == ProfileModel.StatusType.UpdateServer)
            {
                //the same or client updates.
				currentLevel = pmSend.currentLevelNumber;
            }

            FacebookManager.Instance.LoadInvitableFriends();

            UserIdModeLevel uiml = new UserIdModeLevel();
            uiml.userid = id;
			// The stars request sends the local level, or 0 when no local profile existed before
			// login.
			uiml.level = tempProfile == null ? 0 : tempProfile.currentLevelNumber;

            WWW wwwStars = ServerWrapper.Instance.GetUserStars(uiml);
            yield return wwwStars;

            IncreaseProgressbar(0);

            StarCollection sc = JsonUtility.FromJson<StarCollection>(wwwStars.text);

            if (sc != null)
            {
                if (sc.status)
                {
                    // Server stars are stored locally only when the reply's status is true.
                    Stars.InsertInto(sc.data);
                }


            }
            // Local stars are read against the server's max level, or against 0 when the reply did
            // not parse; any stars found are submitted, and the submit reply is not read.
            int serverMaxLevel = sc != null ? sc.maxlevel : 0;
            List<Stars> localStarsList = Stars.ReadAllStars(id, serverMaxLevel);
            if (localStarsList.Count > 0)
            {
                StarCollection scSubmit = new StarCollection();
                scSubmit.data = new StarCollection.StarModel[localStarsList.Count];

                for (int i = 0; i < localStarsList.Count; i++)
                {
                    scSubmit.data[i].userid = id;
                    scSubmit.data[i].level = localStarsList[i].level;
                    scSubmit.data[i].star = localStarsList[i].star;
                    scSubmit.data[i].xp = localStarsList[i].xp;
                }

                WWW wwwSubmitStars = ServerWrapper.Instance.SubmitStars(scSubmit);
                yield return wwwSubmitStars;
            }

            IncreaseProgressbar(0);

            int length = 0;
            int index = 0;
            // Entries with an empty userid are skipped, so the kept ones fill sendToServerArray
            // from index 0 in their original order.
            AchievementCollection.Achievement[] tempArray = Achievements.ReadAllAchievement(id, out length);
            AchievementCollection.Achievement[] sendToServerArray = new AchievementCollection.Achievement[length];
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (string.IsNullOrEmpty(tempArray[i].userid))
                    continue;
                sendToServerArray[index++] = tempArray[i];
            }

            AchievementCollection tempAc = new AchievementCollection();
            tempAc.data = sendToServerArray;
            tempAc.userid = id;

            WWW wwwAchievement = ServerWrapper.Instance.GetAchievement(tempAc);
            yield return wwwAchievement;

            AchievementCollection ac = JsonUtility.FromJson<AchievementCollection>(wwwAchievement.text);
            if (ac != null)
            {
                // Achievements in the reply are merged locally only when its status is true.
                if (ac.status)
                {
                    Achievements.UpdateOrInsert(ac.data);
                }
            }

            UserIdModel uim = new UserIdModel();
            uim.userid = id;

            // The time request gets the same timeout handling, using the timer that was reset
            // after the profile request.
            WWW wwwTime = ServerWrapper.Instance.GetTimeStamp(uim);
            while (!wwwTime.isDone)
            {
                if (networkTimer > Utility.NetWorkTimeOut)
                {
                    networkFail = true;
                    break;
                }
                networkTimer += Time.deltaTime;
                yield return null;
            }

            if (networkFail || !string.IsNullOrEmpty(wwwTime.error) || string.IsNullOrEmpty(wwwTime.text))
            {
                wwwTime.Dispose();
                TipsUIManagerNetworkError.CreateNetworkErrorNotice(LoadStartScene);

                yield break;
            }

            networkTimer = 0f;
            networkFail = false;

            IncreaseProgressbar(0);

            TimestampModel timeModel = JsonUtility.FromJson<TimestampModel>(wwwTime.text);
            if (timeModel != null && timeModel.status)
            {
                DataCenter.Instance.TimeStamp = timeModel.time;
            }
            else
            {
                // Server time unavailable: the device clock in seconds since the epoch is used,
                // computed from UTC time.
                DataCenter.Instance.TimeStamp = Convert.ToInt32((DateTime.UtcNow - TimeZeroPoint).TotalSeconds);
            }

            // The picture is downloaded only when NeedReDownloadPicture returns true for this id
            // and URL, and it is stored only when the download has no error and yields a texture.
            if (DataCenter.Instance.NeedReDownloadPicture(id, picURL))
            {
                WWW wwwHeadPicture = new WWW(picURL);
                yield return wwwHeadPicture;
                if (string.IsNullOrEmpty(wwwHeadPicture.error) && wwwHeadPicture.texture != null)
                {
                    DataCenter.Instance.CurrentProfilePicture = wwwHeadPicture.texture;
                    DataCenter.Instance.SaveProfilePicture(id, wwwHeadPicture.texture, picURL);
                }
            }


            currentUserId = id;

            // LoadFriendScore runs for either value of isSucceed.
            FacebookManager.Instance.LoadFriends(delegate (bool isSucceed)
            {
                StartCoroutine(LoadFriendScore(id, currentLevel));
            });
        }
        else
        {
            Debug.Log(result.RawResult);

            TipsUIManagerNetworkError.CreateNetworkErrorNotice(LoadStartScene);
            HideLoading();

            Facebook.Unity.FB.LogOut();
        }

        yield break;
    }


    /// <summary>
    /// Guest path: fetches only the server time, with the same timeout and fallback as the Facebook
    /// path, moves the bar by 100 in one step and finishes with UIHide.
    /// </summary>
    public IEnumerator NonFacebookLogin()
    {
        UserIdModel uim = new UserIdModel();
		// Sends the stored GuestLoginId value, which OnGuestClick writes as GuestId.
		uim.userid = PlayerPrefs.GetInt (GuestLoginId) +"";

        float networkTimer = 0;
        bool networkFail = false;

        WWW wwwTime = ServerWrapper.Instance.GetTimeStamp(uim);
        while (!wwwTime.isDone)
        {
            if (networkTimer > Utility.NetWorkTimeOut)
            {
                networkFail = true;
                break;
            }
            networkTimer += Time.deltaTime;
            yield return null;
        }
        if (networkFail || !string.IsNullOrEmpty(wwwTime.error) || string.IsNullOrEmpty(wwwTime.text))
        {
            wwwTime.Dispose();
            TipsUIManagerNetworkError.CreateNetworkErrorNotice(LoadStartScene);

            yield break;
        }

        networkTimer = 0f;
        networkFail = false;
        progressBar.Value += 100;
        progressBarText.text = "load user profile data... " + progressBar.Value + "/100";

        TimestampModel timeModel = JsonUtility.FromJson<TimestampModel>(wwwTime.text);
        if (timeModel != null && timeModel.status)
        {
            DataCenter.Instance.TimeStamp = timeModel.time;
        }
        else
        {
            DataCenter.Instance.TimeStamp = Convert.ToInt32((DateTime.UtcNow - TimeZeroPoint).TotalSeconds);
        }

        UIHide();
		
	}

	/// <summary>
	/// Sends every known friend id, copies the returned scores into matching Friend entries, and
	/// counts friends whose level is below currentLevel. For example, friend levels 3, 7 and 12
	/// with currentLevel 8 give 2, which is recorded as the TopPlayer achievement value.
	/// </summary>
	public IEnumerator LoadFriendScore(string userid, int currentLevel){
		Dictionary<string, Friend> friendDictionary = DataCenter.Instance.FriendDictionary;

		UserIdCollection uic = new UserIdCollection ();
		uic.data = new string[friendDictionary.Keys.Count];
		friendDictionary.Keys.CopyTo (uic.data, 0);

		WWW wwwFriend = ServerWrapper.Instance.GetUsersScore (uic);
		yield return wwwFriend;

		IncreaseProgressbar(100);

		FriendCollection fc = JsonUtility.FromJson<FriendCollection> (wwwFriend.text);
		int belowFriendCount = 0;
		// A failed or empty reply makes fc null: no friend is counted.
		for (int i = 0; fc != null && fc.data != null && i < fc.data.Length; i++) {
			FriendCollection.FriendModel tempFriend = fc.data [i];
			// A returned id that is missing from the dictionary is still counted below.
			if (friendDictionary.ContainsKey (tempFriend.userid)) {
				friendDictionary [tempFriend.userid].CopyUserScore (tempFriend);
			}
			if (tempFriend.currentLevelNumber < currentLevel) {
				belowFriendCount++;
			}
		}

		Achievements.SetAchievements (Achievements.AchievementId.TopPlayer, belowFriendCount, userid);

        UIHide();
    }

    void ShowLoading()
    {
        loginButtonRoot.SetActive(false);
        progressBarRoot.SetActive(true);
    }

    void HideLoading()
    {
        loginButtonRoot.SetActive(true);
        progressBarRoot.SetActive(false);
    }

	/// <summary>
	/// Passing 0 adds a random step; the int overload of Random.Range excludes its maximum, so the
	/// step is 18 to 24. Any other value is added as given.
	/// </summary>
	void IncreaseProgressbar(int value = 0)
	{
		if (value == 0) {
			progressBar.Value += UnityEngine.Random.Range (18, 25);
		} else {
			progressBar.Value += value;
 		}

        progressBarText.text = "load user profile data... " + progressBar.Value + "/100";
    }

    /// <summary>
    /// Loads DataCenter data for currentUserId, adds the player as a Friend entry and plays the
    /// hide animation. Dictionary.Add throws if that userid is already a key.
    /// </summary>
    public void UIHide()
    {
        DataCenter.Instance.InitUserData(currentUserId);

        Friend tempFriend = new Friend();
        DataCenter.Instance.CurrentProfile.CoptyToFriend(tempFriend);
        DataCenter.Instance.FriendDictionary.Add(tempFriend.userid, tempFriend);

        GetComponent<Animator>().Play("startgame_ui_hide");
    }

    /// <summary>
    /// Loads the stage scene, then starts the stage download and an inventory query through
    /// LevelInfoWrapper.
    /// </summary>
    public void LoadLevelScene()
    {
        SceneLoader.Instance.LoadStageScene();
        LevelInfoWrapper.Instance.DownloadStage();
		LevelInfoWrapper.Instance.QueryInventory ();
    }

	/// <summary>
	/// Callback of every network error notice here; reloading the start scene runs Start again from
	/// the beginning.
	/// </summary>
	public void LoadStartScene()
	{
        SceneLoader.Instance.LoadStartGameScene();
	}

    /// <summary>
    /// Resets the bar, fetches stage versions and stores them when the reply parses, then hands
    /// over to LoginPreDeal. A timeout, an error or an empty reply shows the error notice instead,
    /// and LoginPreDeal is not reached.
    /// </summary>
    public IEnumerator CheckVersion()
    {
        ShowLoading();
        progressBar.Value = 0;
        progressBarText.text = "load configration file...";

        float networkTimer = 0;
        bool networkFail = false;

        WWW wwwVersion = ServerWrapper.Instance.GetVersion();

        yield return wwwVersion;
        while (!wwwVersion.isDone)
        {
            if (networkTimer > Utility.NetWorkTimeOut)
            {
                networkFail = true;
                break;
            }
            networkTimer += Time.deltaTime;
            yield return null;
        }
        if (networkFail || !string.IsNullOrEmpty(wwwVersion.error) || string.IsNullOrEmpty(wwwVersion.text))
        {
            wwwVersion.Dispose();
            TipsUIManagerNetworkError.CreateNetworkErrorNotice(LoadStartScene);

            yield break;
        }

        networkTimer = 0f;
        networkFail = false;

        StageVersionCollection svc = JsonUtility.FromJson<StageVersionCollection>(wwwVersion.text);
        if (svc != null)
        {
            LevelInfoWrapper.Instance.stageVersionArray = svc.data;
        }
        LoginPreDeal();

        yield break;
    }
}
