/*
 * Shows a popup for a received daoju and grants it when the popup is closed. CreateTips builds the
 * popup under UIRoot at zero scale and calls Init straight away. Init stores the user's daoju
 * record and its info and shows the icon and count. Closing adds the info's count to the user's
 * count, marks isGetFree and saves. It therefore needs Init to have run first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TipsUIManagerGetDaoju : TipsUIManager
{
	public Image imgPic;
	public Text countText;
	public Button okButton;

	UserDaoju userDaoju;
	DaojuInfo daojuInfo;
	
	protected override void Start()
	{
		okButton.onClick.AddListener (OnCloseClick);
		// Tapping the mask does not close this popup.
		onMaskTouchClose = false;
		base.Start ();
	}

	public override void OnCloseClick ()
	{
		AudioManager.Instance.PlayTone (ToneType.ButtonClick);
		base.OnCloseClick ();
		// The OK listener is dropped once the close starts, so further taps on OK do not grant the
		// daoju again.
		okButton.onClick.RemoveAllListeners ();

		// For example, holding 2 with an info count of 3 leaves 5 saved.
		userDaoju.count += daojuInfo.count;
		userDaoju.isGetFree = true;
		userDaoju.SaveToDatabase ();
	}

	public void Init(UserDaoju ud,DaojuInfo di,Sprite sp)
	{
		userDaoju = ud;
		daojuInfo = di;
		imgPic.sprite = sp;
		imgPic.SetNativeSize ();
		// For example, a count of 3 shows "x3".
		countText.text = "x" + di.count;
	}

	public override void OnStage ()
	{
		AudioManager.Instance.PlayTone (ToneType.box_get);
		base.OnStage ();
	}

	public static void CreateTips(UserDaoju ud,DaojuInfo di,Sprite sp)
	{
		GameObject go = Resources.Load ("Prefab/UI/tips_getdaoju") as GameObject;
		GameObject objTips = GameObject.Instantiate (go);
		TipsUIManagerGetDaoju manager = objTips.GetComponent<TipsUIManagerGetDaoju>();
		manager.transform.SetParent (GameObject.FindGameObjectWithTag ("UIRoot").transform);
		manager.transform.localScale = Vector3.zero;
		manager.transform.localPosition = Vector3.zero;

		manager.Init (ud,di,sp);
	}
}
