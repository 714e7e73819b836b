/*
 * Coin that idles on a random animation frame, then after 2 to 4 seconds flies along a curved path
 * to the coin counter while growing. When the flight ends it tells CoinUIManager to start counting
 * and destroys itself; the flying flag keeps FlyStart from running twice.
 */
using UnityEngine;
using DG.Tweening;

public class RewardCoin : MonoBehaviour
{
	public bool flying = false;

	Animator animator;
	float speed = 10;

	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator> ();
		// A random start time keeps coins from animating in step.
		animator.Play ("coin_default", -1, UnityEngine.Random.Range (0f, 1f));
		Invoke ("FlyStart", UnityEngine.Random.Range (2f, 4f));
	}

	void FlyStart ()
	{
		if (flying) {
			return;
		}
		flying = true;

		AudioManager.Instance.PlayTone (ToneType.tank_coin_fly);

		GetComponent<Animator> ().Play ("coin_fly");

		//开始飞
		transform.SetParent (LevelSceneUIManager.Instance.GetCoinRootTransform ());

		Vector3 startPosition = transform.localPosition;
		Vector3 targetPosition = LevelSceneUIManager.Instance.GetCoinTargetPosition () + new Vector3 (0, -20, 0);
		Vector3 controlPoint = startPosition + new Vector3 (2000, 3000, 1000);
		Vector3[] path = new Vector3[]{ startPosition, controlPoint, targetPosition };
		// Path length over 10000 units per second; e.g. a 5000 unit path takes 0.5 seconds.
		float time = (Vector3.Distance (startPosition, controlPoint) + Vector3.Distance (controlPoint, targetPosition)) / (1000 * speed);

		Sequence seq = DOTween.Sequence ();
		seq.Append (transform.DOLocalPath (path, time, PathType.CatmullRom, PathMode.Full3D, 10).SetEase (Ease.InOutSine));
		// Inserted at 0 so scaling runs alongside the path; OnComplete is on the sequence, so it
		// fires after both finish.
		seq.Insert (0, transform.DOScale (110, time).SetEase (Ease.InSine)).OnComplete (() => {
			CoinUIManager.Instance.StartIncreaseCoinCount ();
			GameObject.Destroy (gameObject);
		});
	}
}
