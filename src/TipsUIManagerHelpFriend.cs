/*
 * Lets the player pick Facebook friends and send them hearts or coins as app requests, either in
 * bulk or one row at a time. Start looks up its child objects first. If the player is not logged
 * in it shows a login notice and stops. Otherwise it wires the send and tab buttons and loads the
 * heart tab. LoadHelpFriends destroys and rebuilds every row in listHelpsDictionary and records
 * currentRequestType, which the send handler and the request callbacks read. OnSelectAllClick and
 * ChangeToggleState keep the header check and partial sprites in step with the rows' toggles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;

public class TipsUIManagerHelpFriend : TipsUIManager
{
	/// <summary>
	/// The tab currently shown; it is written only by LoadHelpFriends.
	/// </summary>
	FacebookManager.RequestType currentRequestType;
	public ListHelpItem itemHelpPref;
	/// <summary>
	/// Starts true, so the first select-all tap unticks every row.
	/// </summary>
	bool selectAll = true;
	/// <summary>
	/// Holds the rows of the current tab keyed by friend userid, and is emptied and refilled on
	/// each tab load.
	/// </summary>
	public Dictionary<string,ListHelpItem> listHelpsDictionary = new Dictionary<string, ListHelpItem>();


	Button selectAllBtn;
	GameObject checkSprite;
	GameObject partialSprite;

	Transform scrollViewTransform;

	public Button sendHeartButton;
	public Button sendCoinButton;
	public Button sendButton;

	RectTransform tagRt;
	RectTransform sendHeartRt;
	RectTransform sendCoinRt;
	
	protected override void Start()
	{
		base.Start ();

		// These child paths must exist in the prefab, or Find returns null and the lookup throws.
		selectAllBtn = transform.Find ("selectall").GetComponent<Button> ();
		partialSprite = transform.Find ("selectall/partial").gameObject;
		checkSprite = transform.Find ("selectall/check").gameObject;
		partialSprite.SetActive (false);
		selectAllBtn.onClick.AddListener (OnSelectAllClick);

		scrollViewTransform = transform.Find ("scrollrect/list");
		tagRt = transform.Find ("tag").GetComponent<RectTransform> ();
		sendHeartRt = transform.Find ("sendheart").GetComponent<RectTransform> ();
		sendCoinRt = transform.Find ("sendcoin").GetComponent<RectTransform> ();

		// The notice's callback closes the dialog. Returning here leaves the send and tab buttons
		// unwired and the list empty.
		if (!FB.IsLoggedIn) {
			FishNoticeUIManager.CreateNotice (transform, FishNoticeType.FacebookLogin, OnCloseClick, new Vector3 (22, 40, 0));
			return;
		}

		//send back
		sendButton.onClick.AddListener (() => 
		{
			AudioManager.Instance.PlayTone (ToneType.ButtonClick);

			List<string> lstToSend = new List<string>();
			foreach(var item in listHelpsDictionary.Values)
			{
				// Only ticked rows belonging to the current tab are collected, and each one is
				// unticked as it is taken.
				if(item.tglBtn.isOn && item.requestType == currentRequestType)
				{
					lstToSend.Add(item.fId);
					item.tglBtn.isOn = false;
				}
			}
			
			if(lstToSend.Count <= 0)
				return;

			var friendDictionary = DataCenter.Instance.FriendDictionary;
			// One dialog for each started batch of 50 ids. For example, 120 ids gives 2.4, rounded
			// up to 3, and 50 gives 1.
			int dialogCount = (int)Mathf.Ceil(lstToSend.Count / 50f);
			FacebookManager.Instance.SendAppRequest(new List<string>(lstToSend),dialogCount,currentRequestType,
				(IAppRequestResult result) => 
				{
					// An error that is null or empty, together with a result that was not
					// cancelled, counts as success.
					if(result.Error == null || result.Error == string.Empty)
					{
						if(!result.Cancelled)
						{
							switch(currentRequestType)
							{
								case FacebookManager.RequestType.SendHeart:
								{
									// For heart requests the request id and the comma-separated
									// recipient ids are read from the result. With request "r1"
									// and to "a,b", friend a gets "r1_a" and friend b gets "r1_b".
									string requestId = result.ResultDictionary["request"] as string;
									string toIds = result.ResultDictionary["to"] as string;
									string[] tokens = toIds.Split (',');
									foreach(var friendId in tokens)
									{
										// Recipient ids missing from FriendDictionary are skipped.
										if( friendDictionary.ContainsKey(friendId))
											friendDictionary[friendId].SetSendHeartRequestId(requestId + "_" + friendId);
									}
								}
									break;
								// Coin requests record nothing per friend.
								case FacebookManager.RequestType.SendCoin:
									break;
							}
						}
					}
				},(bool isSucceed) => 
				{
					// Once the whole send succeeds the dialog closes and achievement progress
					// grows by the number of ids sent.
					if(isSucceed)
					{
						OnCloseClick();
						Achievements.AddAchievements(Achievements.AchievementId.Philanthropist,lstToSend.Count);
					}
				});	
		});

		//change tag
		sendHeartButton.onClick.AddListener (() => 
		{
			AudioManager.Instance.PlayTone (ToneType.ButtonClick);
			// Pressing the active tab again does nothing, so its rows and ticks survive.
			if(currentRequestType != FacebookManager.RequestType.SendHeart)
				LoadHelpFriends(FacebookManager.RequestType.SendHeart);
		});

		sendCoinButton.onClick.AddListener (() => 
		{
			AudioManager.Instance.PlayTone (ToneType.ButtonClick);
			if(currentRequestType != FacebookManager.RequestType.SendCoin)
				LoadHelpFriends(FacebookManager.RequestType.SendCoin);
		});

		LoadHelpFriends (FacebookManager.RequestType.SendHeart);
	}

	void OnSelectAllClick()
	{
		// The flag is flipped and then applied to every row. The partial sprite is hidden either
		// way because all rows now agree.
		selectAll = !selectAll;
		foreach(var li in listHelpsDictionary.Values)
		{
			li.tglBtn.isOn = selectAll;
		}
		if(selectAll)
		{
			checkSprite.SetActive(true);
			partialSprite.SetActive(false);
		}
		else
		{
			checkSprite.SetActive(false);
			partialSprite.SetActive(false);
		}
		AudioManager.Instance.PlayTone (ToneType.ButtonClick);
	}

	void LoadHelpFriends(FacebookManager.RequestType type)
	{
		var friendDictionary = DataCenter.Instance.FriendDictionary;

		// Destroy is deferred until the end of the frame, but the dictionary is cleared at once so
		// the new rows can be added under the same keys.
		foreach(var curHelp in listHelpsDictionary.Values)
		{
			Destroy(curHelp.gameObject);
		}
		listHelpsDictionary.Clear();

		switch(type)
		{
			case FacebookManager.RequestType.SendHeart:
			{
				foreach(var friend in friendDictionary.Values)
				{
					// Heart rows are friends flagged canSendHeart who are below their maximum; for
					// example, 4 of 5 qualifies and 5 of 5 does not.
					if(friend.canSendHeart && friend.currentHeart < friend.maxHeart)
					{
						CreateListHelp(friend,FacebookManager.RequestType.SendHeart);
					}
				}
				currentRequestType = FacebookManager.RequestType.SendHeart;
				// The tag marker moves onto the active tab's button.
				tagRt.localPosition = sendHeartRt.localPosition;
			}
			break;
			case FacebookManager.RequestType.SendCoin:
			{
				foreach(var friend in friendDictionary.Values)
				{
					// Coin rows are friends with under 5000 gold; for example, 4999 qualifies and
					// 5000 does not.
					if(friend.goldCount < 5000)
					{
						CreateListHelp(friend,FacebookManager.RequestType.SendCoin);
					}
				}
				currentRequestType = FacebookManager.RequestType.SendCoin;
				tagRt.localPosition = sendCoinRt.localPosition;
			}
			break;
		}
	}

	public override void ChangeToggleState ()
	{
		// Both flags start true. A ticked row clears allUnChecked and an unticked row clears
		// allChecked. An empty list keeps both true, so the all-checked branch wins.
		bool allChecked = true;
		bool allUnChecked = true;
		foreach(var li in listHelpsDictionary.Values)
		{
			if(li.tglBtn.isOn)
				allUnChecked = false;
			else
				allChecked = false;
		}
		if(allChecked)
		{
			selectAll = true;
			checkSprite.SetActive(true);
			partialSprite.SetActive(false);
		}
		else if(allUnChecked)
		{
			selectAll = false;
			checkSprite.SetActive(false);
			partialSprite.SetActive(false);
		}
		else
		{
			// With a mixed selection, only the partial sprite shows and selectAll keeps its last
			// value.
			checkSprite.SetActive(false);
			partialSprite.SetActive(true);
		}
	}

	public override void ChildButtonClick (string fId)
	{
		var friendDictionary = DataCenter.Instance.FriendDictionary;

		List<string> lstToSend = new List<string>();
		lstToSend.Add(fId);
		// fId must be a key of listHelpsDictionary, or the indexer throws.
		ListHelpItem tempItem = listHelpsDictionary[fId];
		// Sends to a single recipient in one dialog, using the row's own request type rather than
		// the current tab.
		FacebookManager.Instance.SendAppRequest(lstToSend,1,tempItem.requestType,(IAppRequestResult result) => 
		{
				if(result.Error == null || result.Error == string.Empty)
				{
					if(!result.Cancelled)
					{
						switch(tempItem.requestType)
						{
							case FacebookManager.RequestType.SendHeart:
							{
								string requestId = result.ResultDictionary["request"] as string;
								string toIds = result.ResultDictionary["to"] as string;
								string[] tokens = toIds.Split (',');
								foreach(var friendId in tokens)
								{
									if( friendDictionary.ContainsKey(friendId))
										friendDictionary[friendId].SetSendHeartRequestId(requestId + "_" + friendId);
								}
							}
							break;
							case FacebookManager.RequestType.SendCoin:
							break;
						}
					}
				}
		},(bool isSucceed) => 
		{
			// On success only this friend's row is removed, if a tab switch has not already done so;
			// the dialog stays open.
			if(isSucceed && listHelpsDictionary.ContainsValue(tempItem))
			{
				Destroy(tempItem.gameObject);
				listHelpsDictionary.Remove(fId);
			}
		});	

		base.ChildButtonClick (string.Empty);
	}

	void CreateListHelp(Friend friend,FacebookManager.RequestType type)
	{
		// The button sprite depends on the request type, and any type not listed falls back to the
		// heart sprite.
		ListHelpItem item = GameObject.Instantiate (itemHelpPref);
		Sprite buttonSprite = null;
		switch(type)
		{
			case FacebookManager.RequestType.SendHeart:
				buttonSprite = FacebookManager.Instance.sendHeart;
			break;
			case FacebookManager.RequestType.SendCoin:
				buttonSprite = FacebookManager.Instance.sendCoin;
			break;
			case FacebookManager.RequestType.SendDiamond:
				buttonSprite = FacebookManager.Instance.sendDiamond;
			break;
			default:
				buttonSprite = FacebookManager.Instance.sendHeart;
			break;
		}

		item.AssignValues (friend,type,buttonSprite);
		// Passing false keeps the prefab's local layout values under the list instead of its world
		// position.
		item.transform.SetParent (scrollViewTransform, false);
		listHelpsDictionary.Add (friend.userid, item);
	}
		
	public static void CreateHelpFriend()
	{		
		GameObject prefab = Resources.Load ("Prefab/UI/tips_helpfriend") as GameObject;
		GameObject objTips = GameObject.Instantiate (prefab);
		TipsUIManagerHelpFriend manager = objTips.GetComponent<TipsUIManagerHelpFriend>();
		manager.transform.SetParent (GameObject.FindGameObjectWithTag ("UIRoot").transform);
		manager.transform.localScale = Vector3.zero;	
		manager.transform.localPosition = Vector3.zero;
	}
}
