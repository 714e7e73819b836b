/*
 * Puts fish on the map and keeps them swimming: one for the player and, when logged in to
 * Facebook, one for each friend. Init must run first. It takes this object's camera, creates the
 * fish and, after a two-second delay, starts a scan every two seconds that restarts the idle swim
 * of each listed fish that is idle. Every fish is made by CreateFish and stored in that shared
 * list. Outside code can send the player's fish to a level portal or set it swimming.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishHome : MonoBehaviour {
    private Camera mainCamera;
    public static FishHome Instance = null;
    public Camera MainCamera { get { return mainCamera; } }
    public GameObject fishShadowPrefab;
    public FishHeadPicUIManager fishUserPic;

    public SimpleAi[] fishPrefabs;
    private SimpleAi mainFish;
    private List<SimpleAi> fishList = new List<SimpleAi>();

    private void Awake() {
        Instance = this;
    }

    private void OnDestroy() {
        Instance = null;
    }

    public void Init() {
        mainCamera = GetComponent<Camera>();
        CreateMainFish();
        if (Facebook.Unity.FB.IsLoggedIn) {
            CreateFriendFish();
        }
        // InvokeRepeating finds the method by its name, so renaming ScanFishList stops the scan
        // without any error.
        InvokeRepeating("ScanFishList", 2.0f, 2.0f);
    }

    private void ScanFishList() {
        foreach (SimpleAi ai in fishList) {
            if (ai.ActionType != SimpleAi.FishActionType.Idle) {
                continue;
            }
            ai.DoIdleSwim();
        }
    }

    public void MainFishToLevelPortal(Vector3 position, System.Action callback) {
        if (mainFish != null) {
            mainFish.ToLevelPortal(position, callback);
        }
    }

    public void MainFishDoIdleSwim() {
        if (mainFish != null) {
            mainFish.DoIdleSwim();
        }
    }

    public void CreateMainFish() {
        int level = DataCenter.Instance.CurrentLevelNumber;
        // No player fish appears when the profile's reached level is below the current level.
        // mainFish then stays null, which both public fish methods check.
        if (DataCenter.Instance.CurrentProfile.currentLevelNumber < level) {
            return;
        }
        Vector3 position = MapRootManager.Instance.GetLevelPortalPosition(level);
        mainFish = CreateFish(DataCenter.Instance.CurrentProfile.userid, position, DataCenter.Instance.CurrentProfile.fish, 0, DataCenter.Instance.CurrentProfilePicture);
    }

    public void CreateFriendFish() {
        int fishIndex = 1;
        Dictionary<string, Friend> dict = DataCenter.Instance.FriendDictionary;
        Profile profile = DataCenter.Instance.CurrentProfile;
        foreach (Friend friend in dict.Values) {
            if (friend.currentLevelNumber >= MapRootManager.Instance.StartLevel && friend.currentLevelNumber <= MapRootManager.Instance.EndLevel && friend.userid != profile.userid) {
                Vector3 position = MapRootManager.Instance.GetLevelPortalPosition(friend.currentLevelNumber);
                // Friend indexes start at 1 and count only the placed fish; 0 is the player's.
                // CreateFish adds the fish to fishList.
                CreateFish(friend.userid, position, friend.fish, fishIndex++, friend.picture);
            }
        }
    }

    private SimpleAi CreateFish(string userid, Vector3 position, int fishId, int fishIndex, Texture2D texture) {
        // Fish ids start at 1, so id 3 picks fishPrefabs[2]. An id of 0 or below, or one beyond
        // the array, falls back to the first prefab.
        SimpleAi prefab = fishPrefabs[0];
        if (fishId > 0 && fishId <= fishPrefabs.Length) {
            prefab = fishPrefabs[fishId - 1];
        }
        SimpleAi simpleAi = Instantiate(prefab);
        simpleAi.transform.localScale = Vector3.one;
        simpleAi.transform.localPosition = position;
        simpleAi.Init(userid, position, texture, fishIndex);
        fishList.Add(simpleAi);
        return simpleAi;
    }
}
