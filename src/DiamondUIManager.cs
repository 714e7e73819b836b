/*
 * Shows the profile's diamond count in a label, with a button that opens the diamond shop. The
 * static Instance is set in Awake and cleared in OnDestroy. StartIncreaseDiamondCount animates the
 * label from its current number up to the profile's value, while Refresh jumps straight to that
 * value.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DG.Tweening.Core;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DiamondUIManager : MonoBehaviour
{
	public static DiamondUIManager Instance;
	bool startIncreaseDiamond = false;
	public Text diamondCount;
	public RectTransform textRt;
	public Button buyDiamondButton;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		diamondCount.text = DataCenter.Instance.CurrentProfile.diamondCount + "";
		Utility.SetCoinAndDiamondTextSize (textRt, diamondCount);
		buyDiamondButton.onClick.AddListener(() => {
			TipsUIManagerShop.CreatShopDiamond(null, true);
			AudioManager.Instance.PlayTone(ToneType.ButtonClick);
		});
	}

	public void StartIncreaseDiamondCount()
	{
		// The flag blocks a second count-up while one is running, and outside the level scene
		// nothing is animated.
		if ( startIncreaseDiamond || SceneManager.GetActiveScene().name != Utility.LevelSceneName )
		{
			return;
		}
		AudioManager.Instance.PlayTone(ToneType.ui_reward_add);
		startIncreaseDiamond = true;

		// The start value comes from the label, so the label must hold a plain integer. For
		// example, 120 becomes 150 over 2 seconds, and the final step rewrites the profile value
		// and clears the flag.
		long from = long.Parse(diamondCount.text);
		long to = DataCenter.Instance.CurrentProfile.diamondCount;

		DOTween.To(delegate (float x) {
			diamondCount.text = (long)x + "";
			if( x == to)
			{
				diamondCount.text = DataCenter.Instance.CurrentProfile.diamondCount + "";
				startIncreaseDiamond = false;
			}
		}, from, to, 2);
	}

	public void Refresh()
	{
		diamondCount.text = DataCenter.Instance.CurrentProfile.diamondCount + "";
	}
}
