/*
 * Builds and runs a Facebook message inbox. When logged in, Start creates one list row per stored
 * FacebookMessage, keyed by message id in messageDictionary, and wires the select-all, collect and
 * send buttons. When not logged in, it only shows a login notice that closes the box. Collect
 * gathers the checked gift rows (heart, coin, diamond), and Send gathers the checked heart
 * requests and answers them with one app request. Both then delete their request ids one at a time
 * through DealAllSendMessage or DealAllAskHeartMessage, which grant rewards, destroy rows and drop
 * entries from this dictionary and DataCenter's before running a final callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Facebook.Unity;

public class TipsUIManagerMessageBox : TipsUIManager {

    private Button selectAllBtn;
	/// <summary>
	/// Mirrors the header state and starts true, so the first select-all click clears every toggle
	/// rather than setting them.
	/// </summary>
	private bool selectAll = true;
	private GameObject checkSprite;
	private GameObject partialSprite;
	private Transform scrollViewTransform;
    /// <summary>
    /// Rows keyed by FacebookMessage.id; the Add in CreateListMessage throws on a repeated id.
    /// </summary>
    public Dictionary<string, ListMessageItem> messageDictionary = new Dictionary<string, ListMessageItem>();
    public ListMessageItem itemMessagePref;
    public Button collectButton;
    public Button sendButton;

    protected override void Start(){
		base.Start();
		selectAllBtn = transform.Find ("selectall").GetComponent<Button>();
		partialSprite = transform.Find ("selectall/partial").gameObject;
        checkSprite = transform.Find("selectall/check").gameObject;
		partialSprite.SetActive (false);
		// Not logged in: only the notice is shown, the list stays empty and none of the buttons
		// get listeners, so closing the notice closes the box.
		if (!FB.IsLoggedIn) {
			FishNoticeUIManager.CreateNotice(transform,FishNoticeType.FacebookLogin,OnCloseClick,new Vector3(-24,24,0));
		}
		else {
			selectAllBtn.onClick.AddListener (OnSelectAllClick);
            // Must be assigned before any CreateListMessage call, since every row is parented
            // under this transform.
            scrollViewTransform = transform.Find("scrollrect/list");
            foreach (FacebookMessage fbMessage in DataCenter.Instance.FbMessageDictionary.Values) {
                CreateListMessage(fbMessage);
            }
            collectButton.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                // Only gift types are gathered here; checked AskHeart rows are left for the send
                // button.
                List<string> lstToDelete = new List<string>();
                foreach (ListMessageItem tItem in messageDictionary.Values)
                {
                    if (tItem.tglBtn.isOn)
                    {
                        switch (tItem.requestType)
                        {
                            case FacebookManager.RequestType.SendHeart:
                            case FacebookManager.RequestType.SendCoin:
                            case FacebookManager.RequestType.SendDiamond:
                                lstToDelete.Add(tItem.rid);
                                break;
                        }
                    }
                }

                // With no gift row checked the click does nothing and the box stays open.
                if (lstToDelete.Count > 0)
                {
                    DealAllSendMessage(lstToDelete, () =>
                    {
                        // Collecting from this button closes the whole box once every delete has
                        // replied; single-row actions in ChildButtonClick leave it open.
                        OnCloseClick();
                        MessageButtonUIManager.Instance.RefreshNoticeText();
                    });
                }
            });

            sendButton.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayTone(ToneType.ButtonClick);
                // Only checked AskHeart rows count; their sender ids get a heart and their request
                // ids are deleted afterwards.
                List<string> lstToDelete = new List<string>();
                List<string> lstFBIdToSend = new List<string>();

                foreach (ListMessageItem tItem in messageDictionary.Values)
                {
                    if (tItem.tglBtn.isOn)
                    {
                        switch (tItem.requestType)
                        {
                            case FacebookManager.RequestType.AskHeart:
                                lstFBIdToSend.Add(tItem.fId);
                                lstToDelete.Add(tItem.rid);
                                break;
                        }
                    }
                }

                if (lstFBIdToSend.Count > 0)
                {
                    Dictionary<string, Friend> tFriendDictionary = DataCenter.Instance.FriendDictionary;
                    // Id count divided by 50, rounded up: 120 ids gives 2.4 and so 3, while
                    // exactly 50 ids gives 1.
                    int tBlockNum = (int)Mathf.Ceil(lstFBIdToSend.Count / 50f);
                    FacebookManager.Instance.SendAppRequest(lstFBIdToSend, tBlockNum, FacebookManager.RequestType.SendHeart, (IAppRequestResult result) =>
                    {
                        // The request id and the comma-separated recipients are joined per friend:
                        // request R sent to "a,b" stores R_a and R_b on friends a and b; ids not
                        // in FriendDictionary are skipped.
                        string tRequestId = result.ResultDictionary["request"] as string;
                        string tSendFriendFBIDs = result.ResultDictionary["to"] as string;
                        foreach (string tFriendFBId in tSendFriendFBIDs.Split(','))
                        {
                            if (tFriendDictionary.ContainsKey(tFriendFBId))
                            {
                                tFriendDictionary[tFriendFBId].SetSendHeartRequestId(tRequestId + "_" + tFriendFBId);
                            }
                        }
                    }, (isSucceed) =>
                    {
                        // isSucceed is not checked, so the AskHeart messages are deleted whatever
                        // the outcome of the app request.
                        DealAllAskHeartMessage(lstToDelete, () =>
                        {
                            OnCloseClick();
                            MessageButtonUIManager.Instance.RefreshNoticeText();
                        });
                    });
                }
            });
        }
    }
    
    void OnSelectAllClick()
    {
        selectAll = !selectAll;
        foreach (ListMessageItem tItem in messageDictionary.Values){
			tItem.tglBtn.isOn = selectAll;
        }

		// The partial sprite is hidden in both branches because every row now matches the header.
		if (selectAll) {
			checkSprite.SetActive (true);
			partialSprite.SetActive (false);
		} else {
			checkSprite.SetActive (false);
			partialSprite.SetActive (false);
		}
        AudioManager.Instance.PlayTone(ToneType.ButtonClick);
	}

	/// <summary>
	/// Recomputes the header after a row toggle changes: all on shows the check, all off shows
	/// neither sprite, a mix shows the partial sprite. An empty dictionary leaves both flags true
	/// and counts as all selected.
	/// </summary>
	public override void ChangeToggleState(){
		bool tAllSelected = true;
		bool tAllUnSelected = true;
		foreach (ListMessageItem tItem in messageDictionary.Values) {
			if (!tItem.tglBtn.isOn) {
				tAllSelected = false;
			}
			else {
				tAllUnSelected = false;
			}
		}

		if (tAllSelected) {
			selectAll = true;
			checkSprite.SetActive (true);
			partialSprite.SetActive (false);
		}
		else if (tAllUnSelected) {
			selectAll = false;
			checkSprite.SetActive (false);
			partialSprite.SetActive (false);
		}
		else {
			// The mixed state leaves selectAll as it was, so the next select-all click flips
			// whatever value it last held.
			checkSprite.SetActive (false);
			partialSprite.SetActive (true);
		}
	}

    /// <summary>
    /// Handles the action button of one row. Gift rows are collected, and AskHeart rows are
    /// answered with a single heart request and then deleted. The lookup throws if id is not a key.
    /// The deletes finish asynchronously, so base.ChildButtonClick runs before they complete; other
    /// request types only reach that base call.
    /// </summary>
    public override void ChildButtonClick(string id)
    {
        ListMessageItem tItem = messageDictionary[id];
        List<string> lstToDelete = new List<string>();
        lstToDelete.Add(tItem.rid);

        List<string> lstFBIdToSend = new List<string>();
        lstFBIdToSend.Add(tItem.fId);

        switch (tItem.requestType)
        {
            case FacebookManager.RequestType.SendHeart:
            case FacebookManager.RequestType.SendCoin:
            case FacebookManager.RequestType.SendDiamond:
                DealAllSendMessage(lstToDelete, () =>
                {
                    MessageButtonUIManager.Instance.RefreshNoticeText();
                });
                break;
            case FacebookManager.RequestType.AskHeart:
                // A block count of 1 covers the single id.
                FacebookManager.Instance.SendAppRequest(lstFBIdToSend, 1, FacebookManager.RequestType.SendHeart, (IAppRequestResult result) =>
                {
                    string tRequestId = result.ResultDictionary["request"] as string;
                    string tSendFriendFBIDs = result.ResultDictionary["to"] as string;
                    foreach (string tFriendFBId in tSendFriendFBIDs.Split(','))
                    {
                        if (DataCenter.Instance.FriendDictionary.ContainsKey(tFriendFBId))
                        {
                            DataCenter.Instance.FriendDictionary[tFriendFBId].SetSendHeartRequestId(tRequestId + "_" + tFriendFBId);
                        }
                    }
                }, (isSucceed) =>
                {
                    DealAllAskHeartMessage(lstToDelete, () =>
                    {
                        MessageButtonUIManager.Instance.RefreshNoticeText();
                    });
                });
                break;
        }
        base.ChildButtonClick(string.Empty);
    }

    public void CreateListMessage(FacebookMessage fbMessage)
    {
        ListMessageItem tItem = Instantiate(itemMessagePref);
        Sprite itemPic = null;
        // AskHeart rows show the send-heart sprite because answering them sends a heart; gift rows
        // show the matching received sprite, and any other type falls back to the received-heart
        // one.
        switch (fbMessage.type)
        {
            case FacebookManager.RequestType.AskHeart:
                itemPic = FacebookManager.Instance.sendHeart;
                break;
            case FacebookManager.RequestType.SendHeart:
                itemPic = FacebookManager.Instance.recieveHeart;
                break;
            case FacebookManager.RequestType.SendCoin:
                itemPic = FacebookManager.Instance.recieveCoin;
                break;
            case FacebookManager.RequestType.SendDiamond:
                itemPic = FacebookManager.Instance.recieveDiamond;
                break;
            default:
                itemPic = FacebookManager.Instance.recieveHeart;
                break;
        }

        tItem.AssignValues(fbMessage, itemPic);
        // Passing false keeps the prefab's local layout values instead of its world position.
        tItem.transform.SetParent(scrollViewTransform, false);
        messageDictionary.Add(fbMessage.id,tItem);
    }

    /// <summary>
    /// Destroys every row object and empties the dictionary; DataCenter.FbMessageDictionary is left
    /// untouched.
    /// </summary>
    public void ClearMessageDictionary()
    {
        foreach (ListMessageItem tMessageItem in messageDictionary.Values)
        {
            Destroy(tMessageItem.gameObject);
        }
        messageDictionary.Clear();
    }

    /// <summary>
    /// Consumes ridList from the front: it sends one delete request and recurses from that
    /// request's callback, so one request is in flight at a time and callback runs once after the
    /// last reply. An empty list runs callback at once, and the caller's list ends up empty.
    /// </summary>
    void DealAllSendMessage(List<string> ridList, Action callback)
    {
        if (ridList.Count > 0)
        {
            string tRid = ridList[0];
            ridList.RemoveAt(0);
            FacebookManager.Instance.SendDeleteRequest(tRid, (result) =>
            {
                // Rewards and removal happen only for a reply with no error, not cancelled, and
                // whose rid is still a key of messageDictionary; otherwise the row stays and the
                // loop moves on.
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled && messageDictionary.ContainsKey(tRid))
                {
                    ListMessageItem tItem = messageDictionary[tRid];
                    switch (tItem.requestType)
                    {
                        case FacebookManager.RequestType.SendHeart:
                            // At or above maxHeart the gift is consumed without adding a heart, so
                            // this path never raises hearts past the cap.
                            if (DataCenter.Instance.CurrentProfile.CurrentHeart >= DataCenter.Instance.CurrentProfile.maxHeart)
                            {
                                Destroy(tItem.gameObject);
                            }
                            else
                            {
                                DataCenter.Instance.CurrentProfile.CurrentHeart += 1;
                                DataCenter.Instance.CurrentProfile.SaveCurrentHeart();
                                HeartUIManager.RefreshHeartAndTime();

                                Destroy(tItem.gameObject);
                            }
                            break;
                        case FacebookManager.RequestType.SendCoin:
                            // Each coin gift adds 500 and each diamond gift 20: two coin gifts
                            // collected at 1000 gold leave 1500 once both replies arrive.
                            DataCenter.Instance.CurrentProfile.SaveCoinCount(DataCenter.Instance.CurrentProfile.goldCount + 500);
                            CoinUIManager.Instance.StartIncreaseCoinCount();

                            Destroy(tItem.gameObject);
                            break;
                        case FacebookManager.RequestType.SendDiamond:
                            DataCenter.Instance.CurrentProfile.SaveDiamondCount(DataCenter.Instance.CurrentProfile.diamondCount + 20);
                            DiamondUIManager.Instance.StartIncreaseDiamondCount();

                            Destroy(tItem.gameObject);
                            break;
                    }
                    // Removing the id from DataCenter as well stops Start from rebuilding the row
                    // the next time the box opens.
                    messageDictionary.Remove(tRid);
                    DataCenter.Instance.FbMessageDictionary.Remove(tRid);
                }
                DealAllSendMessage(ridList,callback);
            });
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// Same sequential delete loop as DealAllSendMessage, but with no reward: a confirmed row is
    /// only destroyed and forgotten.
    /// </summary>
    void DealAllAskHeartMessage(List<string> lstToDelete, Action callback)
    {
        if (lstToDelete.Count > 0)
        {
            string tRid = lstToDelete[0];
            lstToDelete.RemoveAt(0);
            FacebookManager.Instance.SendDeleteRequest(tRid, (result) =>
            {
                if (string.IsNullOrEmpty(result.Error) && !result.Cancelled && messageDictionary.ContainsKey(tRid))
                {
                    ListMessageItem tItem = messageDictionary[tRid];
                    Destroy(tItem.gameObject);
                    messageDictionary.Remove(tRid);
                    DataCenter.Instance.FbMessageDictionary.Remove(tRid);
                }
                DealAllAskHeartMessage(lstToDelete, callback);
            });
        }
        else
        {
            callback();
        }
    }

    public override void OnCloseClick()
    {
        base.OnCloseClick();
    }

    /// <summary>
    /// Loads the prefab from Resources, parents the clone under the object tagged UIRoot, and
    /// starts it at zero scale at the origin. Fields set here are in place before Start, which
    /// Unity runs on a later frame.
    /// </summary>
    public static TipsUIManagerMessageBox CreateMessageBox(bool showUIAnimation = true)
    {
        GameObject messageBoxObject = Resources.Load("Prefab/UI/tips_messagebox") as GameObject;
        GameObject messageBoxClone = Instantiate(messageBoxObject);
        TipsUIManagerMessageBox messageBox = messageBoxClone.GetComponent<TipsUIManagerMessageBox>();
        messageBox.transform.SetParent(UnityEngine.GameObject.FindGameObjectWithTag("UIRoot").transform);
        messageBox.transform.localScale = Vector3.zero;
        messageBox.transform.localPosition = Vector3.zero;
        messageBox.showUIAnimation = showUIAnimation;

        return messageBox;
    }
}
