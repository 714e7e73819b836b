/*
 * Lets the player pick friends and send them a Facebook ask-heart request. Without a Facebook
 * login, Start only shows a login notice that closes the panel through OnCloseClick. With a login,
 * it wires the buttons and loads the game-friend tab. Each tab rebuilds the rows in listInvites
 * from a DataCenter dictionary through ClearListInvite, CreateListItemInvite and ResizeScrollView.
 * OnSelectAllClick and ChangeToggleState keep the check and partial marks in line with the row
 * toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Facebook.Unity;

public class TipsUIManagerAskFriendHelp : TipsUIManager
{
    #region Varaible

    /// <summary>
    /// Starts true. It is flipped by the select-all button, and ChangeToggleState sets it only when
    /// every row is on or every row is off.
    /// </summary>
    private bool selectAll = true;
    /// <summary>
    /// Read when the request result arrives, so it reflects the tab that is open at that moment.
    /// </summary>
    private FriendType currentFriendType;
    private Button selectAllBtn;
    private GameObject checkSprite;
    private GameObject partialSprite;
    private Transform scrollViewTransform;
    /// <summary>
    /// Captured in Start as the list's layout size. ClearListInvite restores it before each resize.
    /// </summary>
    private Vector2 scrollViewSize;
    private RectTransform tagRectTransform;

    public ListItemInvite itemInvitePref;
    public Button askHeartButton;
    public Button gameFriendButton;
    public Button allFriendButton;

    public List<ListItemInvite> listInvites = new List<ListItemInvite>();

    #endregion

    #region Callback

    protected override void Start()
    {
        // Base first, so the mask and show animation are set up before the rest.
        base.Start();

        tagRectTransform = transform.Find("tag").GetComponent<RectTransform>();
        scrollViewTransform = transform.Find("scrollrect/list");
        scrollViewSize = scrollViewTransform.GetComponent<RectTransform>().sizeDelta;
        selectAllBtn = transform.Find("selectall").GetComponent<Button>();
        partialSprite = transform.Find("selectall/partial").gameObject;
        checkSprite = transform.Find("selectall/check").gameObject;
        partialSprite.SetActive(false);

        if (!FB.IsLoggedIn)
        {
            // No listeners are wired on this branch, so the panel's other buttons do nothing.
            FishNoticeUIManager.CreateNotice(transform, FishNoticeType.FacebookLogin, OnCloseClick, new Vector3(-9f, 41f, 0f));
        }
        else
        {
            selectAllBtn.onClick.AddListener(OnSelectAllClick);
            askHeartButton.onClick.AddListener(() =>
            {
                List<string> toList = new List<string>();
                foreach (var li in listInvites)
                {
                    if (li.tglBtn.isOn)
                    {
                        toList.Add(li.fId);
                    }
                }

                // With nothing selected, it returns before any request is sent and plays no tone.
                if (toList.Count <= 0)
                {
                    return;
                }

                // One request for every 50 ids, rounded up. For example, 120 ids give ceil(2.4) =
                // 3.
                int sendRequestCount = (int)Mathf.Ceil(toList.Count / 50f);
                FacebookManager.Instance.SendAppRequest(toList, sendRequestCount, FacebookManager.RequestType.AskHeart, (result) =>
                {
                    // Only the game-friend tab's ids have Friend entries to record a request on.
                    // Results from the invitable tab are ignored.
                    if (currentFriendType == FriendType.GameFriend)
                    {
                        Dictionary<string, Friend> fd = DataCenter.Instance.FriendDictionary;
                        string requestId = result.ResultDictionary["request"] as string;
                        string toIds = result.ResultDictionary["to"] as string;

                        // "to" is a comma-separated list of ids. Each id found in FriendDictionary
                        // gets the request id joined to its own id with an underscore.
                        string[] toStringArray = toIds.Split(',');
                        foreach (string friendId in toStringArray)
                        {
                            if (fd.ContainsKey(friendId))
                            {
                                fd[friendId].SetAskHeartRequestId(requestId + "_" + friendId);
                            }
                        }
                    }
                }, (bool isSucceed) =>
                {
                    // The panel closes only on success. After a failure it stays open.
                    if (isSucceed)
                    {
                        OnCloseClick();
                    }
                });

                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

            gameFriendButton.onClick.AddListener(() =>
            {
                // Moves the tab marker to the pressed tab button's position.
                tagRectTransform.localPosition = gameFriendButton.gameObject.GetComponent<RectTransform>().localPosition;
                OnGameFriendsClick();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });

            allFriendButton.onClick.AddListener(() =>
            {
                tagRectTransform.localPosition = allFriendButton.gameObject.GetComponent<RectTransform>().localPosition;
                OnAllFriendsClick();
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            });


            // The game-friend tab is the default view.
            OnGameFriendsClick();
        }
    }

    private void OnSelectAllClick()
    {
        // Flips the flag and pushes it to every row. The partial mark is hidden either way.
        selectAll = !selectAll;
        foreach (var lt in listInvites)
        {
            lt.tglBtn.isOn = selectAll;
        }

        if (selectAll)
        {
            checkSprite.SetActive(true);
            partialSprite.SetActive(false);
        }
        else
        {
            checkSprite.SetActive(false);
            partialSprite.SetActive(false);
        }
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
    }

    #endregion

    #region Public

    public override void ChangeToggleState()
    {
        bool allOn = true;
        bool allOff = true;

        // An empty list leaves both flags true, so it takes the all-on branch.
        foreach (var li in listInvites)
        {
            if (li.tglBtn.isOn)
            {
                allOff = false;
            }
            else
            {
                allOn = false;
            }
        }

        if (allOn)
        {
            selectAll = true;
            checkSprite.SetActive(true);
            partialSprite.SetActive(false);
        }
        else if (allOff)
        {
            selectAll = false;
            checkSprite.SetActive(false);
            partialSprite.SetActive(false);
        }
        else
        {
            // A mixed state leaves selectAll unchanged, so the next select-all press flips from
            // the last full state. For example, after all rows are on and one is unchecked, it is
            // still true, and the press turns every row off.
            checkSprite.SetActive(false);
            partialSprite.SetActive(true);
        }
    }

    public void OnGameFriendsClick()
    {
        currentFriendType = FriendType.GameFriend;
        ClearListInvite();
        Dictionary<string, Friend> fd = DataCenter.Instance.FriendDictionary;
        foreach (var f in fd.Values)
        {
            // Only friends with canAskHeart set are listed.
            if (f.canAskHeart)
            {
                CreateListItemInvite(f);
            }
        }
        ResizeScrollView();
    }

    private void OnAllFriendsClick()
    {
        currentFriendType = FriendType.InvitableFriend;
        ClearListInvite();
        Dictionary<string, InvitableFriend> ifd = DataCenter.Instance.InvitableFriendDictionary;
        foreach (var ifriend in ifd.Values)
        {
            CreateListItemInvite(ifriend);
        }
        ResizeScrollView();
    }

    public void ResizeScrollView()
    {
        Transform listTransform = transform.Find("scrollrect/list");
        // Up to ten rows fit in the layout size. Only children beyond ten make the list taller.
        if (listTransform.childCount > 10)
        {
            RectTransform scrollListRect = listTransform.GetComponent<RectTransform>();
            GridLayoutGroup grid = listTransform.GetComponent<GridLayoutGroup>();
            float oneItemHeight = grid.cellSize.y + grid.spacing.y;

            // Two children are counted per line. For example, 15 children give (15-10)/2 = 2.5,
            // rounded up to 3 lines, each of cell height plus spacing.
            double extraLines = (listTransform.childCount - 10) / 2.0;

            // The height is added to the current size, which ClearListInvite has set back to the
            // layout's own size.
            scrollListRect.sizeDelta = new Vector2(scrollListRect.sizeDelta.x, scrollListRect.sizeDelta.y + (float)Math.Ceiling(extraLines) * oneItemHeight);
            // Resets the grown list to its origin inside the scroll rect.
            scrollListRect.localPosition = new Vector3(0, 0, 0);
        }
    }

    public void CreateListItemInvite(InvitableFriend friend)
    {
        ListItemInvite item = Instantiate<ListItemInvite>(itemInvitePref);
        item.AssignValues(friend);
        // Passing false keeps the prefab's local position, scale and rotation under the list.
        item.transform.SetParent(scrollViewTransform, false);
        listInvites.Add(item);
    }

    public void CreateListItemInvite(Friend friend)
    {
        ListItemInvite item = Instantiate<ListItemInvite>(itemInvitePref);
        item.AssignValues(friend);
        item.transform.SetParent(scrollViewTransform, false);
        listInvites.Add(item);
    }

    /// <summary>
    /// Each row is detached before Destroy, because Destroy only takes effect at the end of the
    /// frame; until then the rows would still count as children when ResizeScrollView runs right
    /// after this. The list gets back the layout's own size.
    /// </summary>
    public void ClearListInvite()
    {
        foreach (var li in listInvites)
        {
            li.transform.SetParent(null);
            Destroy(li.gameObject);
        }
        listInvites.Clear();
        scrollViewTransform.GetComponent<RectTransform>().sizeDelta = scrollViewSize;
    }

    /// <summary>
    /// Builds the panel like the other factories, under UIRoot at zero scale, and sets
    /// showUIAnimation before Start runs.
    /// </summary>
    public static TipsUIManagerAskFriendHelp CreateAskFriendsForHelp(bool showUIAnimation = true)
    {
        GameObject prefab = Resources.Load("Prefab/UI/tips_askfriend") as GameObject;
        GameObject go = Instantiate(prefab);
        TipsUIManagerAskFriendHelp tipsUIManagerAskFriendHelp = go.GetComponent<TipsUIManagerAskFriendHelp>();
        tipsUIManagerAskFriendHelp.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
        tipsUIManagerAskFriendHelp.transform.localScale = Vector3.zero;
        tipsUIManagerAskFriendHelp.transform.localPosition = Vector3.zero;

        tipsUIManagerAskFriendHelp.showUIAnimation = showUIAnimation;
        return tipsUIManagerAskFriendHelp;
    }

    #endregion

    #region Subclass

    public enum FriendType
    {
        GameFriend,
        InvitableFriend
    }

    #endregion
}
