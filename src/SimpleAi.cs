/*
 * Moves a fish sprite by chasing an invisible target object. The swim commands only reposition or
 * tween that target, and Update steers the fish toward it every frame, firing a one-shot callback
 * on arrival. DoIdleSwim starts a cycle: swim to a random point, play fish_zhayan, drift slowly
 * with DoStandStill, then wait 4 to 6 seconds before setting WaitForCommand. ToLevelPortal cuts
 * into this cycle. A shadow and an optional head picture follow the fish, and Init must run before
 * the first Update because Update reads targetObject.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SimpleAi : MonoBehaviour
{
	public enum FishSpeedMode
	{
		Depends,
		Slow,
		Medium,
		Fast,
		ExtremeFast
	}

	public enum FishActionType
	{
		WaitForCommand,
		ToLevelPortal,
		Idle,
		StandStill,
		Talk,
		Group,
		Chase,
		AfterChase,
	}

	private static float StandStillSwimSpeed = 0.8f;

	private static float StandStillTimeMin = 4f;
	private static float StandStillTimeMax = 6f;

	private static float MoveThrehold = 0.5f;
	private FishActionType actionType;
	public FishActionType ActionType{ get { return actionType; } set { actionType = value; } }

	private float rotateSpeed = 3f;
	private float animatorSpeedPlus = 1.5f;
	private GameObject targetObject;
	private Vector3 tempVector = Vector3.zero;
	private Animator animator;
	private SpriteRenderer spriteRenderer;
	private float angle;
	private GameObject fishShadow;
	private FishHeadPicUIManager fishHeadPicUIManager;
	private UnityEngine.UI.Image fishUserPictureImage;
	private Vector2 fishShadowRange;
	public Vector3 fishSwimRange = new Vector3(3f, 0.1f, 0f);
	private Vector3 centerPosition;
	private System.Action distinationCallback;
	private string fId;

	void Start ()
	{
		spriteRenderer = transform.Find("root").GetComponent<SpriteRenderer>();
        fishShadow = GameObject.Instantiate<GameObject>(FishHome.Instance.fishShadowPrefab);
		fishShadow.transform.localScale = Vector3.one;
		animator = GetComponent<Animator>();
		fishShadowRange = MapRootManager.Instance.fishShadowRange;
	}

	void Update()
	{
		// Off-screen fish do not move, except one heading to the portal, so its arrival callback
		// still fires.
		if (!spriteRenderer.isVisible && actionType != FishActionType.ToLevelPortal)
		{
			return;
		}
		tempVector.Set(targetObject.transform.position.x, targetObject.transform.position.y, transform.position.z);
		Quaternion targetQ = Quaternion.LookRotation(tempVector - transform.position);
		targetQ.ToAngleAxis(out angle, out tempVector);
		float distance = Vector3.Distance(transform.position, targetObject.transform.position);
		// Each step is distance × deltaTime, so the fish covers a fixed fraction of the remaining
		// gap per second and slows as it nears the target. Animator speed rises with the gap: 3
		// units away gives 1 + 3/1.5 = 3.
		if (distance > MoveThrehold)
		{
			// Turns smaller than 90 degrees are smoothed; larger ones snap at once.
			if (angle < 90f)
			{
				transform.rotation = Quaternion.Slerp(transform.rotation, targetQ, rotateSpeed * Time.deltaTime);
			}
			else
			{
				transform.rotation = targetQ;
			}
			transform.position += (targetObject.transform.position - transform.position).normalized * distance * Time.deltaTime;
			animator.speed = 1 + distance / animatorSpeedPlus;
		}
		else
		{
			// Within 0.5 units the callback runs once and is cleared, so it does not repeat on
			// later frames.
			if (distinationCallback != null)
			{
				distinationCallback();
				distinationCallback = null;
			}
		}

		// The shadow follows the fish horizontally, but its height is clamped to the map's shadow
		// band.
		fishShadow.transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Clamp(transform.localPosition.y, fishShadowRange.x, fishShadowRange.y), transform.localPosition.z);
		if (fishHeadPicUIManager != null)
		{
			fishHeadPicUIManager.transform.localPosition = transform.localPosition;
		}
	}

	public void Init(string userid, Vector3 center, Texture2D texture, int fishIndex)
	{
		fId = userid;
		centerPosition = center;
		targetObject = new GameObject("target");
		targetObject.transform.SetParent(transform.parent);
		targetObject.transform.localPosition = centerPosition + fishSwimRange;
		//set layer
		SpriteRenderer body = transform.Find("root").GetComponent<SpriteRenderer>();
		body.sortingLayerName = "SwimFish";
		// Each fish gets two sorting slots, body then eye. Fish 3 uses 6 and 7, so its eye draws
		// over its body and under fish 4.
		body.sortingOrder = 2 * fishIndex;
		SpriteRenderer eye = transform.Find("root/yanpi").GetComponent<SpriteRenderer>();
		eye.sortingLayerName = "SwimFish";
		eye.sortingOrder = 2 * fishIndex + 1;

		// An id of one character or less gets no head picture, and fishHeadPicUIManager stays
		// null, which Update checks.
		if (userid.Length <= 1)
		{
			return;
		}
		//头像
		fishHeadPicUIManager = GameObject.Instantiate<FishHeadPicUIManager>(FishHome.Instance.fishUserPic);
		Profile profile = null;
		Friend friend = null;
		//set position
		fishHeadPicUIManager.transform.localPosition = transform.position;
		fishHeadPicUIManager.transform.localScale = Vector3.one;

		DataCenter.Instance.FriendDictionary.TryGetValue(userid, out friend);
		// friend stays null when the id is not in FriendDictionary, and profile is set only for
		// the current user.
		if (userid == DataCenter.Instance.CurrentProfile.userid)
		{
			profile = DataCenter.Instance.CurrentProfile;
		}
		fishHeadPicUIManager.AsginValue(profile, friend, texture);
	}

	/// <summary>
	/// Picks a point in the box around centerPosition; with the default range, x varies by ±3 and y
	/// by ±0.1.
	/// </summary>
	private Vector3 GetRandomPosition()
	{
		return new Vector3(centerPosition.x + UnityEngine.Random.Range(-fishSwimRange.x, fishSwimRange.x),
			centerPosition.y + UnityEngine.Random.Range(-fishSwimRange.y, fishSwimRange.y), centerPosition.z);
	}

	private void DoSwimTo(Vector3 distination, System.Action callback = null)
	{
		// Killing without completion stops a running stand-still tween without invoking its
		// OnComplete, so no stale fish_zhayan or wait is queued from it.
		targetObject.transform.DOKill(false);
		targetObject.transform.localPosition = distination;
		distinationCallback = callback;
	}

	private void DoZhayan()
	{
		animator.Play("fish_zhayan");
	}

	private void DoWaitForCommand()
	{
		actionType = FishActionType.WaitForCommand;
	}

	private void DoStandStill()
	{
		actionType = FishActionType.StandStill;
		Vector3 distination = GetRandomPosition();
		// Tween time keeps the target at a constant speed of StandStillSwimSpeed units per second.
		float time = Vector3.Distance(distination, targetObject.transform.position) / StandStillSwimSpeed;

		targetObject.transform.DOMove(distination, time).OnComplete(() =>
		{
			DoZhayan();
			Invoke("DoWaitForCommand", UnityEngine.Random.Range(StandStillTimeMin, StandStillTimeMax));
		});
	}

	public void ToLevelPortal(Vector3 portalPosition, System.Action callback)
	{
		// Also kills the target tween here, before centerPosition changes, and the pending return to
		// WaitForCommand of a stand-still, which would stop the swim to the portal.
		targetObject.transform.DOKill(false);
		CancelInvoke("DoWaitForCommand");
		centerPosition = portalPosition;
		actionType = FishActionType.ToLevelPortal;
		DoSwimTo(portalPosition, callback);
	}

	public void DoIdleSwim()
	{
		actionType = FishActionType.Idle;
		Vector3 distination = GetRandomPosition();
		DoSwimTo(distination, () =>
		{
			DoZhayan();
			DoStandStill();
		});
	}
}
