/*
 * Lists invitable Facebook friends as toggle rows and sends invite app requests to the ticked
 * ones. Start looks up the header and list objects. If the player is not logged in it shows a
 * login notice and stops. Otherwise it wires the send button and adds one row per entry in
 * InvitableFriendDictionary. The rows are built once into listInvites and never rebuilt.
 * OnSelectAllClick and ChangeToggleState keep the header sprites matched to the rows' toggles.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;

public class TipsUIManagerInviteFriend : TipsUIManager
{
	/// <summary>
	/// Starts true, so the first select-all tap unticks every row.
	/// </summary>
	bool selectAll = true;
	public List<ListItemInvite> listInvites = new List<ListItemInvite>();

	Button selectAllBtn;
	GameObject checkSprite;
	GameObject partialSprite;

	Transform scrollViewTransform;

	public ListItemInvite itemInvitePref;
	
	protected override void Start()
	{
		base.Start ();

		selectAllBtn = transform.Find ("selectall").GetComponent<Button> ();
		partialSprite = transform.Find ("selectall/partial").gameObject;
		checkSprite = transform.Find ("selectall/check").gameObject;
		partialSprite.SetActive (false);
		selectAllBtn.onClick.AddListener (OnSelectAllClick);

		scrollViewTransform = transform.Find ("scrollrect/list");

		// Returning here leaves the send button unwired and the list empty.
		if (!FB.IsLoggedIn) {
			FishNoticeUIManager.CreateNotice (transform, FishNoticeType.FacebookLogin, OnCloseClick, new Vector3 (15, 41, 0));
			return;
		}


		transform.Find ("send").GetComponent<Button> ().onClick.AddListener (() => 
		{
			AudioManager.Instance.PlayTone (ToneType.ButtonClick);
			List<string> lstToSend = new List<string>();
			foreach(var item in listInvites)
			{
				// Ticked rows are collected but stay ticked.
				if(item.tglBtn.isOn)
					lstToSend.Add(item.fId);
			}

			if(lstToSend.Count <= 0)
				return;

			// One dialog for each started batch of 50 ids; for example, 75 ids gives 1.5, rounded
			// up to 2.
			int dialogCount = (int)Mathf.Ceil(lstToSend.Count / 50f);
			FacebookManager.Instance.SendAppRequest(new List<string>(lstToSend),dialogCount,FacebookManager.RequestType.Invite,
				(IAppRequestResult result) => 
				{
				},(bool isSucceed) => 
				{
					if(isSucceed)
					{
						OnCloseClick();
						Achievements.AddAchievements(Achievements.AchievementId.SocialExpert,lstToSend.Count);
					}
				});
		});

		var invitableFriendDictionary = DataCenter.Instance.InvitableFriendDictionary;
		foreach(var friend in invitableFriendDictionary.Values)
		{
			CreateListItemInvite(friend);
		}
	}

	void OnSelectAllClick()
	{
		selectAll = !selectAll;
		// Every row is set to the flipped value, so the partial sprite is hidden in both branches.
		foreach(var li in listInvites)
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

	public override void ChangeToggleState ()
	{
		bool allChecked = true;
		bool allUnChecked = true;
		// An empty list leaves both flags true and shows the check sprite.
		foreach(var li in listInvites)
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
			// With a mixed selection selectAll is left as it was, so the next select-all tap flips
			// from the last full state.
			checkSprite.SetActive(false);
			partialSprite.SetActive(true);
		}
	}

	public static void CreateInviteFriendWithLoading()
	{		
		GameObject prefab = Resources.Load ("Prefab/UI/tips_invitefriend") as GameObject;
		GameObject objTips = GameObject.Instantiate (prefab);
		TipsUIManagerInviteFriend manager = objTips.GetComponent<TipsUIManagerInviteFriend>();
		manager.transform.SetParent (GameObject.FindGameObjectWithTag ("UIRoot").transform);
		manager.transform.localScale = Vector3.zero;	
		manager.transform.localPosition = Vector3.zero;
	}

	public void CreateListItemInvite(InvitableFriend friend)
	{
		ListItemInvite item = GameObject.Instantiate (itemInvitePref);
		item.AssignValues (friend);
		// Passing false keeps the prefab's local layout values under the list rather than its
		// world position.
		item.transform.SetParent (scrollViewTransform, false);
		listInvites.Add (item);
	}
}
