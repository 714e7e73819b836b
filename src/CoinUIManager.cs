/*
 * Displays the player's gold and animates it upward after a reward. Start shows the stored gold
 * first and only then adds currentRewardCoinCount to the profile. The label therefore lags the
 * profile until StartIncreaseCoinCount counts it up from the displayed value to the new total over
 * two seconds. Refresh sets the label straight to the profile value with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CoinUIManager : MonoBehaviour
{
	public static CoinUIManager Instance;

	private bool startIncreaseCoin;

	public Text coinCount;

	public RectTransform textRt;

	public Transform coinTransform;

	public Button buyCoinButton;
	public Transform CoinTransform
	{
		get
		{
			return coinTransform;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	private void Start()
	{
		coinCount.text = DataCenter.Instance.CurrentProfile.goldCount + string.Empty;

		DataCenter.Instance.CurrentProfile.goldCount += DataCenter.Instance.CurrentProfile.currentRewardCoinCount;

		Utility.SetCoinAndDiamondTextSize(textRt, coinCount);

		buyCoinButton.onClick.AddListener(() =>
		{
			TipsUIManagerShop.CreatShopCoin(null);
			AudioManager.Instance.PlayTone(ToneType.ButtonClick);
		});
	}

	public void StartIncreaseCoinCount()
	{
		// The call is ignored while a count-up is running or outside the level scene, so only one
		// tween runs at a time.
		if (startIncreaseCoin || SceneManager.GetActiveScene().name != Utility.LevelSceneName)
		{
			return;
		}
		AudioManager.Instance.PlayTone(ToneType.ui_reward_add);
		startIncreaseCoin = true;
		// The count starts from whatever the label shows, so the label must hold a plain integer
		// for long.Parse to succeed.
		long currentCoinCount = long.Parse(coinCount.text);
		long endValue = DataCenter.Instance.CurrentProfile.goldCount;
		DOTween.To((x) =>
		{
			coinCount.text = ((long)x) + string.Empty;
			if (x == endValue)
			{
				coinCount.text = DataCenter.Instance.CurrentProfile.goldCount + string.Empty;
				startIncreaseCoin = false;
			}
		}, currentCoinCount, endValue, 2f);
	}

	public void Refresh()
	{
		coinCount.text = DataCenter.Instance.CurrentProfile.goldCount + string.Empty;
	}
}
