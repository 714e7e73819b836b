/*
 * Drives a leaderboard panel that ranks the player's friends from locally held data and pages the
 * global ranking from a server, with four score categories for each. Start wires the friend and
 * global buttons and four category buttons. A friend or global click, or a category click that
 * changes the category, clears the shown rows and the top-five strip, records the chosen
 * LeaderboardType and reloads. Friend rows are rebuilt and destroyed on each clear, while global
 * rows sit in static per-category lists, are detached on clear and are reattached from memory,
 * with a server page requested when the cache has no rows beyond those shown. A counter bumped by
 * each global clear lets a server reply that lands after a newer clear be ignored.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class TipsUIManagerLeaderboard : TipsUIManager
{
    /// <summary>
    /// Assigned in Awake and set to null in OnDestroy.
    /// </summary>
    public static TipsUIManagerLeaderboard Instance;
    //选项卡TAG
    RectTransform leftTagRt;
    /// <summary>
    /// Marker moved along x under the friend or global button; its y is kept.
    /// </summary>
    RectTransform downTagRt;

    /// <summary>
    /// Category button positions; a category click moves leftTagRt onto that button's
    /// localPosition.
    /// </summary>
    RectTransform levelRt;
    RectTransform starRt;
    RectTransform xpRt;
    RectTransform achievementRt;

    RectTransform friendRt;
    RectTransform globalRt;

    /// <summary>
    /// Parent of the visible rows for both lists; LoadGlobalLeaderboard compares its childCount
    /// with the cache size to choose between memory and server.
    /// </summary>
    Transform scrollviewTransform;
    /// <summary>
    /// Parent of the top-five strip, rebuilt on every load.
    /// </summary>
    Transform top5Transform;

    /// <summary>
    /// Chooses which source the category buttons reload; set by the friend and global buttons.
    /// </summary>
    bool isSelectGlobalLeaderboard;

    /// <summary>
    /// The category on show; a category click equal to it returns before clearing, so the rows
    /// stay.
    /// </summary>
    LeaderboardType currentLeaderboardType;

    /// <summary>
    /// Counts the clears of the global list, so a global page that answers after a later clear is
    /// dropped.
    /// </summary>
    int globalClearCount;

    /// <summary>
    /// Friend rows, destroyed on each friend clear; global rows are held in the static lists
    /// instead.
    /// </summary>
    List<ListLeaderboarItem> friendLeaderboardList = new List<ListLeaderboarItem>();
    List<ListTopPlayerItem> topplayerList = new List<ListTopPlayerItem>();
    /// <summary>
    /// Templates cloned by Instantiate for each row and each top-five entry.
    /// </summary>
    public ListLeaderboarItem leaderboardItem;
    public ListTopPlayerItem topplayerItem;

    /// <summary>
    /// Friend values are 0 to 3 and global values 4 to 7; a global value is sent to the server as
    /// an int in LeaderboardModel.type, so reordering the members changes the request (GlobalLevel
    /// goes out as 4).
    /// </summary>
    public enum LeaderboardType
    { 
        FriendLevel,
        FriendStar,
        FriendXp,
        FriendAchievement,
        GlobalLevel,
        GlobalStar,
        GlobalXp,
        GlobalAchievement
    }


    void Awake()
    {
        Instance = this;
    }

    protected override void Start()
    {
        base.Start();

        // Without a Facebook login only the login notice is shown, with OnCloseClick as its close
        // callback, and nothing below runs, so the fields stay unset and no listener is added
        // here.
        if (!FB.IsLoggedIn)
        {
            FishNoticeUIManager.CreateNotice(transform.Find("scrollrect"), FishNoticeType.FacebookLogin, OnCloseClick, new Vector3(0, 185, 0));
            return;
        }
        leftTagRt = transform.Find("lefttag/tag").GetComponent<RectTransform>();

        levelRt = transform.Find("lefttag/level").GetComponent<RectTransform>();
        starRt = transform.Find("lefttag/star").GetComponent<RectTransform>();
        xpRt = transform.Find("lefttag/xp").GetComponent<RectTransform>();
        achievementRt = transform.Find("lefttag/achievement").GetComponent<RectTransform>();

        friendRt = transform.Find("friend").GetComponent<RectTransform>();
        globalRt = transform.Find("global").GetComponent<RectTransform>();

        downTagRt = transform.Find("tag").GetComponent<RectTransform>();
        scrollviewTransform = transform.Find("scrollrect/list");
        top5Transform = transform.Find("top5");

        //选择friend leaderboard
        this.transform.Find("friend").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                // The global clear runs first: it detaches every row under the list and bumps
                // globalClearCount, so a global page still loading is dropped. Unlike the category
                // buttons, this reloads even when the friend level list is already shown.
                ClearGlobalLeaderboard();
                downTagRt.localPosition = new Vector3(friendRt.localPosition.x, downTagRt.localPosition.y, 0);
                leftTagRt.localPosition = levelRt.localPosition;
                isSelectGlobalLeaderboard = false;
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                this.currentLeaderboardType = LeaderboardType.FriendLevel;
                ClearFriendLeaderboard();
                LoadFriendLeaderboard(LeaderboardType.FriendLevel);
            });
        //选择global leaderboard
        this.transform.Find("global").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                // Friend rows are destroyed first, so the global clear that follows only detaches
                // cached global rows, which remain in the static lists for reuse.
                ClearFriendLeaderboard();
                downTagRt.localPosition = new Vector3(globalRt.localPosition.x, downTagRt.localPosition.y, 0);
                leftTagRt.localPosition = levelRt.localPosition;
                isSelectGlobalLeaderboard = true;
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                this.currentLeaderboardType = LeaderboardType.GlobalLevel;
                ClearGlobalLeaderboard();
                StartCoroutine(LoadGlobalLeaderboard(TipsUIManagerLeaderboard.LeaderboardType.GlobalLevel));
            }
        );
        // Each category button moves the left marker and plays the tone even when the category is
        // unchanged; only the clear and reload are skipped then. The four handlers differ only in
        // the types they use.
        transform.Find("lefttag/level").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                leftTagRt.localPosition = levelRt.localPosition;
                if (isSelectGlobalLeaderboard)
                {
                    if (currentLeaderboardType == LeaderboardType.GlobalLevel)
                        return;
                    currentLeaderboardType = LeaderboardType.GlobalLevel;
                    ClearGlobalLeaderboard();
                    StartCoroutine(LoadGlobalLeaderboard(TipsUIManagerLeaderboard.LeaderboardType.GlobalLevel));
                }
                else
                {
                    if (currentLeaderboardType == LeaderboardType.FriendLevel)
                        return;
                    currentLeaderboardType = LeaderboardType.FriendLevel;
                    ClearFriendLeaderboard();
                    LoadFriendLeaderboard(LeaderboardType.FriendLevel);
                    
                }
               
            }
        );
        transform.Find("lefttag/star").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                leftTagRt.localPosition = starRt.localPosition;
                if (isSelectGlobalLeaderboard)
                {
                    if (currentLeaderboardType == LeaderboardType.GlobalStar)
                        return;
                    currentLeaderboardType = LeaderboardType.GlobalStar;
                    ClearGlobalLeaderboard();
                    StartCoroutine(LoadGlobalLeaderboard(TipsUIManagerLeaderboard.LeaderboardType.GlobalStar));
                }
                else
                {
                    if (currentLeaderboardType == LeaderboardType.FriendStar)
                        return;
                    currentLeaderboardType = LeaderboardType.FriendStar;
                    ClearFriendLeaderboard();
                    LoadFriendLeaderboard(LeaderboardType.FriendStar);
                }
                
            }
        );
        transform.Find("lefttag/xp").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                leftTagRt.localPosition = xpRt.localPosition;
                if (isSelectGlobalLeaderboard)
                {
                    if (currentLeaderboardType == LeaderboardType.GlobalXp)
                        return;
                    currentLeaderboardType = LeaderboardType.GlobalXp;
                    ClearGlobalLeaderboard();
                    StartCoroutine(LoadGlobalLeaderboard(TipsUIManagerLeaderboard.LeaderboardType.GlobalXp));
                }
                else
                {
                    if (currentLeaderboardType == LeaderboardType.FriendXp)
                        return;
                    currentLeaderboardType = LeaderboardType.FriendXp;
                    ClearFriendLeaderboard();
                    LoadFriendLeaderboard(LeaderboardType.FriendXp);
                }
            }
        );
        transform.Find("lefttag/achievement").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                leftTagRt.localPosition = achievementRt.localPosition;
                if (isSelectGlobalLeaderboard)
                {
                    if (currentLeaderboardType == LeaderboardType.GlobalAchievement)
                        return;
                    currentLeaderboardType = LeaderboardType.GlobalAchievement;
                    ClearGlobalLeaderboard();
                    StartCoroutine(LoadGlobalLeaderboard(TipsUIManagerLeaderboard.LeaderboardType.GlobalAchievement));
                }
                else
                {
                    if (currentLeaderboardType == LeaderboardType.FriendAchievement)
                        return;
                    currentLeaderboardType = LeaderboardType.FriendAchievement;
                    ClearFriendLeaderboard();
                    LoadFriendLeaderboard(LeaderboardType.FriendAchievement);
                }
            }
        );

        // Initial state: the friend list ranked by level.
        isSelectGlobalLeaderboard = false;
        currentLeaderboardType = LeaderboardType.FriendLevel;
        LoadFriendLeaderboard(LeaderboardType.FriendLevel);
    }

    void ClearTopPlayer()
    { 
        foreach (var item in topplayerList)
        {
            // Unparenting before Destroy takes the item out of top5 at once, since Destroy only
            // takes effect after the current update and new entries may be added in the same
            // frame.
            item.transform.SetParent(null);
            Destroy(item.gameObject);
        }

        topplayerList.Clear();
    }

    /// <summary>
    /// Adds one entry to the top-five strip at local zero with unit scale; callers pass a null
    /// texture when no picture is at hand.
    /// </summary>
    void CreateTopPlayer(string name,string score, string url,Texture2D texture)
    {
        var newItem = Instantiate(this.topplayerItem);
        newItem.transform.SetParent(top5Transform);
        newItem.transform.localScale = Vector3.one;
        newItem.transform.localPosition = Vector3.zero;
        newItem.AsignValue(name, score , url,texture);

        topplayerList.Add(newItem);
    }

    #region -----------Friend Leaderboard -------------
    void ClearFriendLeaderboard()
    {
        ClearTopPlayer();
        foreach (var item in friendLeaderboardList)
        {
            // Detaching before Destroy drops the row from the list's childCount at once, which
            // matters because LoadGlobalLeaderboard reads childCount in the same frame, right
            // after the global button's clears.
            item.transform.SetParent(null);
            Destroy(item.gameObject);
        }



        friendLeaderboardList.Clear();
    }
    /// <summary>
    /// 加载好友排行榜
    /// </summary>
    void LoadFriendLeaderboard(LeaderboardType type)
    {

        List<Friend> sortedFriends = LeaderboardFriendSort(DataCenter.Instance.FriendDictionary, type);

        // Ranks start at 1 in sorted order, so equal scores still get distinct ranks; an empty
        // friend dictionary shows no rows and no top five.
        var rank = 1;
        foreach (var item in sortedFriends)
        {
            CreateFriendLeaderboard(item, rank++, type);
        }

    }
    /// <summary>
    /// Returns a new list of the dictionary's values in descending order of the field chosen by
    /// type; levels 12, 30, 7 become 30, 12, 7. List.Sort is not stable, so friends with equal
    /// values have no fixed order, and a global type makes every pair compare equal.
    /// </summary>
    List<Friend> LeaderboardFriendSort(Dictionary<string, Friend> dic, LeaderboardType type)
    {
        List<Friend> sortedFriends = new List<Friend>(dic.Values);
        if (dic.Count > 0)
        {
            sortedFriends.Sort((Friend x, Friend y) =>
            {
                switch (type)
                {
                    case LeaderboardType.FriendLevel:
                        return (y.currentLevelNumber.CompareTo(x.currentLevelNumber));
                    case LeaderboardType.FriendStar:
                        return (y.stars.CompareTo(x.stars));
                    case LeaderboardType.FriendXp:
                        return (y.xp.CompareTo(x.xp));
                    case LeaderboardType.FriendAchievement:
                        return (y.achievements.CompareTo(x.achievements));
                } 
                return 0;
            });
        }
        return sortedFriends;
    }

    void CreateFriendLeaderboard(Friend friend, int index, LeaderboardType type)
    {
        var newItem = Instantiate(this.leaderboardItem);

        // Rank text comes from index, 1 for the first sorted friend.
        newItem.range.text = index +string.Empty;

        // Without a picture the prefab's own sprite stays; the sprite spans the whole texture with
        // a centred pivot.
        if (friend.picture != null)
            newItem.imgPic.sprite = Sprite.Create(friend.picture, new Rect(0, 0, friend.picture.width, friend.picture.height),  new Vector2(0.5f, 0.5f));

        newItem.txtName.text = friend.name;
        switch (type)
        {
            case LeaderboardType.FriendLevel:
                newItem.score.text = friend.currentLevelNumber +string.Empty;
                break;
            case LeaderboardType.FriendStar:
                newItem.score.text = friend.stars + string.Empty;
                break;
            case LeaderboardType.FriendXp:
                newItem.score.text =  friend.xp + string.Empty;
                break;
            case LeaderboardType.FriendAchievement:
                newItem.score.text =  friend.achievements + string.Empty;
                break;
        }
        // Only ranks 1 to 5 also go into the top-five strip, reusing the text just set on the row.
        if (index <= 5)
        {
            CreateTopPlayer(newItem.txtName.text, newItem.score.text, friend.picurl, friend.picture);
        }
        // Passing false keeps the prefab's local layout under the list rather than its world
        // position.
        newItem.transform.SetParent(scrollviewTransform, false);

        this.friendLeaderboardList.Add(newItem);
    }
    #endregion

    #region -----------Global Leaderboard -------------
    void ClearGlobalLeaderboard()
    {
        // Bumped first so any LoadGlobalLeaderboard already waiting on the server sees a different
        // count and discards its reply.
        globalClearCount++;
        ClearTopPlayer();
        // Children are gathered before detaching, because unparenting inside the index loop would
        // shift the remaining children and skip some.
        List<GameObject> rows = new List<GameObject>();

        for (int i = 0; i < scrollviewTransform.childCount; i++)
        {
            rows.Add(scrollviewTransform.GetChild(i).gameObject);
        }

        foreach (var item in rows)
        {
            // Rows are deactivated and detached, not destroyed: global rows stay in the static
            // caches to be reattached later, while friend rows caught here are then destroyed by
            // ClearFriendLeaderboard.
            item.SetActive(false);
            item.transform.SetParent(null);
            
        }

        rows.Clear();
    }

    /// <summary>
    /// Rows asked for per server request.
    /// </summary>
    static int PageSize = 20;

    /// <summary>
    /// Static per-category caches of global rows in rank order, shared by every panel instance and
    /// emptied in OnDestroy; a row's list index plus one is its rank.
    /// </summary>
    static List<ListLeaderboarItem> GlobalLeaderboardLevelList = new List<ListLeaderboarItem>();
    static List<ListLeaderboarItem> GlobalLeaderboardStarsList = new List<ListLeaderboarItem>();
    static List<ListLeaderboarItem> GlobalLeaderboardXpList = new List<ListLeaderboarItem>();
    static List<ListLeaderboarItem> GlobalLeaderboardAchievementList = new List<ListLeaderboarItem>();
    /// <summary>
    /// 加载全球排行榜
    /// </summary>
    IEnumerator LoadGlobalLeaderboard(LeaderboardType type)
    {
        // Captured after the caller's clear and compared again once the server answers.
        int clearCount = globalClearCount;
        // Only read when loadFromMem is set, in which case it is replaced by the list for type.
        List<ListLeaderboarItem> cachedItemList = GlobalLeaderboardLevelList;
        bool loadFromMem = false;

        // Memory is used when the cache holds more rows than the list shows. After a clear the
        // list is empty, so with 20 cached level rows 0 < 20 and all 20 are reattached without a
        // request; right after a clear only an empty cache (0 < 0 is false) reaches the server.
        switch (type)
        {
            case LeaderboardType.GlobalLevel:
                if (scrollviewTransform.childCount < GlobalLeaderboardLevelList.Count) { loadFromMem = true; cachedItemList = GlobalLeaderboardLevelList; }
                break;
            case LeaderboardType.GlobalStar:
                if (scrollviewTransform.childCount < GlobalLeaderboardStarsList.Count) { loadFromMem = true; cachedItemList = GlobalLeaderboardStarsList; }
                break;
            case LeaderboardType.GlobalXp:
                if (scrollviewTransform.childCount < GlobalLeaderboardXpList.Count) { loadFromMem = true; cachedItemList = GlobalLeaderboardXpList; }
                break;
            case LeaderboardType.GlobalAchievement:
                if (scrollviewTransform.childCount < GlobalLeaderboardAchievementList.Count) { loadFromMem = true; cachedItemList = GlobalLeaderboardAchievementList; }
                break;
        }

        if (loadFromMem)
        {
            // Starts at childCount so rows already shown are not attached twice; the first five
            // also get top-five entries, with the row's picture texture if one has loaded.
            for (int i = scrollviewTransform.childCount; i < cachedItemList.Count; i++)
            {
                cachedItemList[i].gameObject.SetActive(true);
                cachedItemList[i].transform.SetParent(scrollviewTransform);
                if (i < 5)
                {
                    CreateTopPlayer(cachedItemList[i].txtName.text, cachedItemList[i].score.text, cachedItemList[i].picurl, cachedItemList[i].texture);
                }
            }
        }
        else
        {
            // The request carries the user id, the category as its enum int and a row range.
            LeaderboardModel lm = new LeaderboardModel();
            lm.userid = DataCenter.Instance.CurrentProfile.userid;
            lm.type = (int)type;

            switch (type)
            {
                case LeaderboardType.GlobalLevel:
                    // Paging continues from what is already cached. With an empty cache the
                    // request asks for 0 to 20, after one page 20 to 40, and so on, PageSize
                    // rows at a time.
                    lm.limitstart = GlobalLeaderboardLevelList.Count;
                    lm.limitend = GlobalLeaderboardLevelList.Count + PageSize;

                    break;
                case LeaderboardType.GlobalStar:
                    lm.limitstart = GlobalLeaderboardStarsList.Count;
                    lm.limitend = GlobalLeaderboardStarsList.Count + PageSize;

                    break;
                case LeaderboardType.GlobalXp:
                    lm.limitstart = GlobalLeaderboardXpList.Count;
                    lm.limitend = GlobalLeaderboardXpList.Count + PageSize;
                    break;
                case LeaderboardType.GlobalAchievement:
                    lm.limitstart = GlobalLeaderboardAchievementList.Count;
                    lm.limitend = GlobalLeaderboardAchievementList.Count + PageSize;
                    break;
            }

            var www = ServerWrapper.Instance.GetLeaderboard(lm);

            yield return www;

            // On a network error, a false status or a clear of the list since the request nothing is
            // added, so the cache count is unchanged and the next request asks for the same range
            // again.
            if (string.IsNullOrEmpty(www.error) && clearCount == globalClearCount)
            {
                // Each player in data is appended to the type's cache, so ranks continue from the
                // cache size.
                GlobalPlayerCollection gc = JsonUtility.FromJson<GlobalPlayerCollection>(www.text);
                if (gc.status)
                {
                    foreach (var player in gc.data)
                    {
                        switch (type)
                        {
                            case LeaderboardType.GlobalLevel:
                                CreateGlobalLeaderboard(player, GlobalLeaderboardLevelList);
                                break;
                            case LeaderboardType.GlobalStar:
                                CreateGlobalLeaderboard(player, GlobalLeaderboardStarsList);
                                break;
                            case LeaderboardType.GlobalXp:
                                CreateGlobalLeaderboard(player, GlobalLeaderboardXpList);
                                break;
                            case LeaderboardType.GlobalAchievement:
                                CreateGlobalLeaderboard(player, GlobalLeaderboardAchievementList);
                                break;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Builds one global row, appends it to cacheList and shows it; the rank is the cache size
    /// after the append, so with 20 cached rows the next player becomes 21 and gets no top-five
    /// entry.
    /// </summary>
    void CreateGlobalLeaderboard(GlobalPlayerCollection.GlobalPlayer player, List<ListLeaderboarItem> cacheList)
    {
        ListLeaderboarItem newItem = Instantiate(this.leaderboardItem);

        newItem.txtName.text = player.name;
        newItem.score.text = player.score;
        newItem.picurl = player.picurl;

        cacheList.Add(newItem);

        var index = cacheList.Count;

        if (index <= 5)
        {
            // Top-five entries get a null texture here; the picture loaded later is set only on
            // the row and its cached texture.
            CreateTopPlayer(player.name, player.score, player.picurl, null);
        }

        newItem.range.text = index + string.Empty;

        // SetParent keeps world position by default, so scale and local position are reset after
        // it.
        newItem.transform.SetParent(scrollviewTransform);
        newItem.transform.localScale = Vector3.one;
        newItem.transform.localPosition = Vector3.zero;
        // The zero-based index lets the picture coroutine find this row in the cache once the
        // download returns.
        StartCoroutine(LoadFPicRoutine(cacheList, index - 1, player.picurl));
    }

    /// <summary>
    /// Downloads the picture at url and, on success, sets it as the sprite and cached texture of
    /// the row at index in cacheList; on error the row keeps its prefab sprite.
    /// </summary>
    public IEnumerator LoadFPicRoutine(List<ListLeaderboarItem> cacheList, int index, string url)
    {
       
            WWW www = new WWW(url);
            yield return www;
            // The texture is read once, as each read makes a new one.
            Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            www.Dispose();
            if (texture != null)
            {
                cacheList[index].imgPic.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                 cacheList[index].texture = texture;
            }
      
       
    }    
 
   
    #endregion

    /// <summary>
    /// Loads the panel prefab from Resources and places it under the object tagged UIRoot at the
    /// centre with zero scale; Awake runs during Instantiate, and Start runs later through Unity.
    /// </summary>
    public static void CreateLeaderboard()
    {
        var prefab = Resources.Load("Prefab/UI/tips_leaderboard") as GameObject;
        var instance = GameObject.Instantiate(prefab);

        var leaderboard = instance.GetComponent<TipsUIManagerLeaderboard>();
        // Reparenting keeps the world transform by default, hence the local values set after it.
        leaderboard.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        leaderboard.transform.localScale = Vector3.zero;
        leaderboard.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The null checks skip rows Unity has already destroyed, such as those still under the list
    /// that go with the panel; rows detached by a clear are root objects and are destroyed only
    /// here. Emptying the static lists means the next panel starts with no cached pages and
    /// requests them again.
    /// </summary>
    public void OnDestroy()
    {
        Instance = null;
        foreach (var item in GlobalLeaderboardLevelList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        GlobalLeaderboardLevelList.Clear();

        foreach (var item in GlobalLeaderboardStarsList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        GlobalLeaderboardStarsList.Clear();

        foreach (var item in GlobalLeaderboardXpList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        GlobalLeaderboardXpList.Clear();

        foreach (var item in GlobalLeaderboardAchievementList)
        {
            if (item != null)
                Destroy(item.gameObject);
        }
        GlobalLeaderboardAchievementList.Clear();
        
    }

    

}
