/*
 * Shows at most one end-or-continue prompt at a time, loaded from a Resources prefab and placed
 * under the object tagged UIRoot. The static Instance is set and cleared with the prompt's own
 * lifetime, so a second create call does nothing while one exists. OnCancel is installed as the
 * cancel callback. When a match has started it charges one heart before returning to the level
 * scene.
 */
using UnityEngine;
using DG.Tweening;

public class TipsUIManagerEndOrContinue :  TipsUIManager
{
	/// <summary>
	/// Non-null exactly while a prompt object is alive, because Awake sets it and OnDestroy clears
	/// it.
	/// </summary>
	public static TipsUIManagerEndOrContinue Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public static void CreateEndOrContinueTips()
	{
		if (Instance != null)
			return;
		
		GameObject prefab = Resources.Load ("Prefab/UI/tips_endorcontinue") as GameObject;
		GameObject objTips = GameObject.Instantiate (prefab);

		TipsUIManagerEndOrContinue manager = objTips.GetComponent<TipsUIManagerEndOrContinue> ();
		manager.transform.localScale = Vector3.zero;
		manager.transform.localPosition = Vector3.zero;
		manager.transform.SetParent (GameObject.FindGameObjectWithTag ("UIRoot").transform);
		manager.CancelCallback = OnCancel;
	}
	
	public static void OnCancel()
	{
		// A heart is charged only when GameRoot exists and reports a started match; otherwise
		// cancelling just loads the level scene.
		if (GameRoot.Instance != null && GameRoot.Instance.MatchStart) 
		{
			// The count is refreshed before the decrement. With 0 hearts it drops to -1 and is
			// clamped back to 0, so a negative value is never saved.
			DataCenter.Instance.CurrentProfile.UpdateHeartAndTime ();
			DataCenter.Instance.CurrentProfile.CurrentHeart--;
			if (DataCenter.Instance.CurrentProfile.CurrentHeart < 0)
				DataCenter.Instance.CurrentProfile.CurrentHeart = 0;
			DataCenter.Instance.CurrentProfile.SaveCurrentHeart ();
		}
		if (Instance != null) {
			// The callback is detached from the live prompt before the scene load begins.
			Instance.CancelCallback = null;
		}
		SceneLoader.Instance.LoadLevelScene ();
	}
}
