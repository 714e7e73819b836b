/*
 * Runs the end-game heart prompt, which shows the player's current hearts. OK with at least one
 * heart left sets quit and closes. OnOutStage then reinitialises the current level and opens the
 * start-game UI for a retry. With no hearts, OK opens the heart shop instead, and the shop's
 * callback rebinds OK and refreshes the count. The quit flag is the only state carrying the OK
 * choice from the click to the close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipsUIManagerEndgame : TipsUIManager
{
	/// <summary>
	/// Set only when OK is pressed with hearts remaining; OnOutStage reads it to decide whether to
	/// restart the level.
	/// </summary>
	bool quit;
	public Button okButton;
	public Text heartText;

	protected override void Start()
	{
		heartText.text = DataCenter.Instance.CurrentProfile.CurrentHeart + string.Empty;
		okButton.onClick.AddListener (OnOkClick);
		base.Start ();
	}

	public override void OnOkClick ()
	{
		// The listener and closeCallback are cleared before branching. The shop branch below
		// re-adds the listener once the shop reports back.
		okButton.onClick.RemoveAllListeners ();
		closeCallback = null;
		DataCenter.Instance.CurrentProfile.UpdateHeartAndTime ();
		// The heart count is refreshed first so the check sees current hearts. For example, 1
		// heart goes to the retry path and 0 goes to the shop.
		if (DataCenter.Instance.CurrentProfile.CurrentHeart > 0)
		{
			quit = true;
			base.OnOkClick ();
		} 
		else 
		{
			TipsUIManagerShop.CreatShopHeart (() => 
			{
				// All listeners are removed before re-adding, so OK ends up with exactly one
				// OnOkClick handler.
				okButton.onClick.RemoveAllListeners ();
				okButton.onClick.AddListener(OnOkClick);
				heartText.text = DataCenter.Instance.CurrentProfile.CurrentHeart + string.Empty;
			});
			AudioManager.Instance.PlayTone (ToneType.ButtonClick);	
		}
	}

	public override void OnCloseClick ()
	{
		okButton.onClick.RemoveAllListeners ();
		base.OnCloseClick ();
	}

	public override void OnOutStage ()
	{
		if (quit) 
		{
			DataCenter.Instance.InitCurrentLevel ();
			LevelInfoWrapper.Instance.CaculateCollectionCount(DataCenter.Instance.CurrentLevelNumber);
			TipsUIManagerStartGame.CreatStartGameUI(GameSceneUIManager.Instance.TryAgain,true);
		}
		base.OnOutStage ();
	}

	public static void CreateHeartReducedTips(System.Action closeAction)
	{
		GameObject prefab = Resources.Load ("Prefab/UI/tips_endgame") as GameObject;
		GameObject objTips = GameObject.Instantiate (prefab);

		// Fetched as the base type because only CloseCallback is set here.
		TipsUIManager manager = objTips.GetComponent<TipsUIManager> ();
			manager.transform.localScale = Vector3.zero;
		manager.transform.SetParent (GameObject.FindGameObjectWithTag ("UIRoot").transform);
		manager.CloseCallback = closeAction;
	}
}
