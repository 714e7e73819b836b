/*
 * Builds the level-complete screen. Start reads the finished level, its remaining time or moves
 * and the explosion count, then computes XP and coin rewards and a one-to-three star rating. It
 * saves stars, XP, coins, level progress and achievements before anything is shown. OnStage then
 * replays the result as a timed sequence through Invoke: reward rows appear, coin and XP icons fly
 * to the totals and count up, the leftover counters run down while the star bar fills, and the
 * star animation plays. CreatEndGameSuccessUI instantiates the prefab, and Awake publishes it
 * through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class EndGameSuccessUIManager : TipsUIManager
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no success screen exists.
    /// </summary>
    public static EndGameSuccessUIManager Instance;

    public Sprite xpSprite;

    public Button continueButton;
    public RectTransform levelNumberRt;
    public Text levelNumberText;

    public GameObject jianglijinbiPrefab;
    public GameObject levelRewardRoot;
    public Text levelXpText;
    public Text levelCoinText;

    public GameObject moveAndTimeRewardRoot;
    public GameObject moveImageGameObject;
    public GameObject timeImageGameObject;
    private int remainValue;
    public Text remainText;
    public Text moveAndTimeXpText;
    public Text moveAndTimeCoinText;

    public GameObject explosionRewardRoot;
    private int explosionCounter;
    public Text lightningCountText;
    public Text explosionXpText;
    public Text explosionCoinText;

    public GameObject xpSumRoot;
    public GameObject coinSumRoot;
    public Text xpSumText;
    public Text coinSumText;
    public Transform coinTargetTransform;
    public Transform xpTargetTransform;

    public GameObject progressBarRoot;
    public Image progressBar;

    /// <summary>
    /// Fly tuning: each icon bends by up to this offset and travels at CoinFlySpeed units per
    /// second.
    /// </summary>
    private static Vector3 FlyBendOffset = new Vector3(2, -2, 0);
    private static float CoinFlySpeed = 8;
    /// <summary>
    /// Per-unit reward rates: a time level pays per remaining second, a move level pays per
    /// remaining move, and each explosion pays the lightning rates. Example: 8 moves left gives 80
    /// XP and 8 coins, and 30 seconds left gives 150 XP and 30 coins.
    /// </summary>
    private static int RewardXpPerSecond = 5;
    private static int RewardCoinPerSecond = 1;
    private static int RewardXpPerMove = 10;
    private static int RewardCoinPerMove = 1;
    private static int RewardXpPerLightning = 100;
    private static int RewardCoinPerLightning = 10;

    private int levelRewardXp;
    private int levelRewardCoin;
    private int moveAndTimeRewardXp;
    private int moveAndTimeRewardCoin;
    private int lightningRewardXp;
    private int lightningRewardCoin;
    private int xpRewardSum;
    private int coinRewardSum;
    /// <summary>
    /// starNumerator divided by starDenominator is the raw rating fraction. starPercentage is that
    /// fraction clamped into the band of the earned star count, and it becomes the final fill of
    /// progressBar.
    /// </summary>
    private float starPercentage;
    private float starNumerator;
    private float starDenominator;
    private int starCount;

    /// <summary>
    /// Copies of the current level's configured coin reward (levelReward) and XP reward, taken in
    /// Start.
    /// </summary>
    private int levelReward;
    private int xpReward;

    void Awake()
    {
        Instance = this;
    }
    void OnDestroy()
    {
        Instance = null;
    }

    protected override void Start()
    {
        levelNumberText.text = DataCenter.Instance.CurrentLevel.level + string.Empty;
        Utility.SetLevelTextSize(levelNumberRt, levelNumberText);
        //Save my reward xp/coin
        levelReward = DataCenter.Instance.CurrentLevel.levelReward;
        xpReward = DataCenter.Instance.CurrentLevel.xpReward;

        // The level just played. A lower value than the profile's current level means a replay,
        // and an equal value means the newest unlocked level.
        int currentLevelNumber = DataCenter.Instance.CurrentLevelNumber;
        GoogleAnalyticsV4.getInstance().LogEvent("level", "end", currentLevelNumber + string.Empty, 1);
        var currentStarDictionary = LevelInfoWrapper.Instance.StarsDictionary;

        // Replaying an already passed level earns no base level reward, so only the leftover moves
        // or time and the explosions pay.
        if (currentLevelNumber < DataCenter.Instance.CurrentProfile.currentLevelNumber)//通关关卡
        {
            levelRewardXp = 0;
            levelRewardCoin = 0;
        }
        else
        {
            levelRewardXp = xpReward;
            levelRewardCoin = levelReward;
        }

        levelXpText.text = levelRewardXp + string.Empty;
        levelCoinText.text = levelRewardCoin + string.Empty;



        // A positive timeLimit marks a timed level, where the remaining seconds drive both the
        // reward and the star fraction. Otherwise the remaining moves, measured against
        // movesLimit, do.
        if (DataCenter.Instance.CurrentLevel.timeLimit > 0)
        {
            remainValue = DataCenter.Instance.CurrentLevel.currentTimeLimit;
            moveAndTimeRewardXp = remainValue * RewardXpPerSecond;
            moveAndTimeRewardCoin = remainValue * RewardCoinPerSecond;
            starNumerator = remainValue;
            starDenominator = DataCenter.Instance.CurrentLevel.timeLimit;
            timeImageGameObject.SetActive(true);
            moveImageGameObject.SetActive(false);
            remainText.text = remainValue + string.Empty;
        }
        else
        {
            remainValue = DataCenter.Instance.CurrentLevel.currentMovesLimit;
            moveAndTimeRewardXp = remainValue * RewardXpPerMove;
            moveAndTimeRewardCoin = remainValue * RewardCoinPerMove;
            starNumerator = remainValue;
            starDenominator = DataCenter.Instance.CurrentLevel.movesLimit;
            timeImageGameObject.SetActive(false);
            moveImageGameObject.SetActive(true);
            remainText.text = remainValue + string.Empty;
        }

        moveAndTimeXpText.text = moveAndTimeRewardXp + string.Empty;
        moveAndTimeCoinText.text = moveAndTimeRewardCoin + string.Empty;

        explosionCounter = EffectManager.ExplosionCounter;
        lightningRewardXp = explosionCounter * RewardXpPerLightning;
        lightningRewardCoin = explosionCounter * RewardCoinPerLightning;
        // Integer division: every full 5 explosions count as one extra remaining unit toward the
        // rating, so 7 explosions add 1.
        starNumerator += explosionCounter / 5;

        explosionXpText.text = lightningRewardXp + string.Empty;
        explosionCoinText.text = lightningRewardCoin + string.Empty;
        lightningCountText.text = explosionCounter + string.Empty;

        xpRewardSum = levelRewardXp + moveAndTimeRewardXp + lightningRewardXp;
        coinRewardSum = levelRewardCoin + moveAndTimeRewardCoin + lightningRewardCoin;

        // The fraction times 15 picks the star count: below 5 gives 1, 5 to 9 gives 2, and 10 or
        // more gives 3, so the thresholds sit at one third and two thirds. The bar fill is then
        // clamped into that star's band. Example: 6 moves left of 20 with 7 explosions gives 7/20
        // = 0.35 and star = 5, so 2 stars with the fill raised to 0.44.
        starPercentage = starNumerator / starDenominator;
        int star = (int)(starPercentage * 15);
        if (star < 5)
        {
            starCount = 1;
            starPercentage = Mathf.Clamp(starPercentage, 0.2f, 0.4f);
        }
        else if (star >= 5 && star < 10)
        {
            starCount = 2;
            starPercentage = Mathf.Clamp(starPercentage, 0.44f, 0.7f);
        }
        else if (star >= 10)
        {
            starCount = 3;
            starPercentage = Mathf.Clamp(starPercentage, 0.75f, 1f);
        }

        // Each level stores only its best result. The dictionary entry is raised when this run
        // beats it, and the differences become the profile gains. The database write happens only
        // when something improved, and the server upload additionally needs a Facebook login.
        int addStarCount = 0;
        int addXpCount = 0;
        if (currentStarDictionary.ContainsKey(currentLevelNumber))
        {
            Stars currentStars = currentStarDictionary[currentLevelNumber];
            if (currentStars.star < starCount)
            {
                addStarCount = starCount - currentStars.star;
                currentStars.star = starCount;
            }
            if (currentStars.xp < xpRewardSum)
            {
                addXpCount = xpRewardSum - currentStars.xp;
                currentStars.xp = xpRewardSum;
            }
            if (addXpCount > 0 || addStarCount > 0)
            {
                currentStars.UpdateToDatabase();
                if (FacebookManager.Instance.IsFBLogin())
                {
                    StartCoroutine(UpdateStarsToServer(currentStars));
                }
            }
        }
        else
        {
            // First clear of this level, so the whole star count counts as new.
            Stars newStar = new Stars(currentLevelNumber, starCount, xpRewardSum, DataCenter.Instance.CurrentProfile.userid);
            newStar.InsertToDatabase();
            currentStarDictionary.Add(newStar.level, newStar);
            addStarCount = starCount;
        }

        Profile userProfile = DataCenter.Instance.CurrentProfile;
        if (addStarCount > 0)
        {
            userProfile.stars += addStarCount;
            userProfile.SaveStars();
        }

        // Unlike stars, the full XP sum is added to the profile on every success, not only the
        // improvement over the stored best.
        userProfile.xp += xpRewardSum;
        userProfile.SaveXp();

        // Clearing the newest level unlocks the next one and flags success on the profile.
        if (currentLevelNumber == DataCenter.Instance.CurrentProfile.currentLevelNumber)
        {
            Profile profile = DataCenter.Instance.CurrentProfile;
            profile.UpdateLevelNumber(currentLevelNumber + 1);
            profile.levelSuccess = true;
        }

        UpdateAchievements();

        // Coins are credited here in Start, so closing the screen before the fly animations finish
        // does not lose them.
        if (coinRewardSum > 0)
        {
            DataCenter.Instance.CurrentProfile.SaveRewardToCoin(coinRewardSum);
            Achievements.AddAchievements(Achievements.AchievementId.GoldenMinner, coinRewardSum);
        }

        onMaskTouchClose = false;//点背景不关闭UI
        continueButton.onClick.AddListener(OnOkClick);

        base.Start();
    }

    public override void OnOutStage()
    {
        // Leaving the stage hands control back to the game scene through PassLevel before the base
        // teardown.
        GameSceneUIManager.Instance.PassLevel();
        base.OnOutStage();
    }
    public override void OnStage()
    {
        // Timeline in seconds after the screen appears: rows at 0.5, 1 and 1.5, totals at 2, and
        // flying icons at 2.5, sent only for nonzero sums. The bar fills at 4.5 over 3 s and the
        // stars play at 5. Invoke looks methods up by name, so renaming any of these private
        // methods breaks the sequence without a compile error.
        Invoke("ShowLevelReward", 0.5f);
        Invoke("ShowTimeOrMoveReward", 1f);
        Invoke("ShowBombReward", 1.5f);
        Invoke("ShowZongdefen", 2f);
        if (coinRewardSum > 0)
        {
            Invoke("CoinFly", 2.5f);
        }
        if (xpRewardSum > 0)
        {
            Invoke("XpFly", 2.5f);
        }
        Invoke("StartIncreaseStarProgressBar", 4.5f);
        Invoke("StarFly", 5f);
    }

    public override void OnOkClick()
    {
        // Removing the listener first keeps a second click from running the close path again.
        continueButton.onClick.RemoveAllListeners();
        base.OnOkClick();
    }
    private void ShowLevelReward()
    {
        AudioManager.Instance.PlayTone(ToneType.ui_reward_show);
        levelRewardRoot.SetActive(true);
    }

    private void ShowTimeOrMoveReward()
    {
        AudioManager.Instance.PlayTone(ToneType.ui_reward_show);
        moveAndTimeRewardRoot.SetActive(true);
    }

    private void ShowBombReward()
    {
        AudioManager.Instance.PlayTone(ToneType.ui_reward_show);
        explosionRewardRoot.SetActive(true);
    }

    private void ShowZongdefen()
    {
        xpSumRoot.SetActive(true);
        coinSumRoot.SetActive(true);
        progressBarRoot.SetActive(true);
    }

    private void CoinFly()
    {
        if (levelRewardCoin > 0)
        {
            // Each reward row sends its own coin from its "jinbi/jinbi" child, so up to three
            // coins head to the total. Rows whose coin reward is zero send none.
            CoinFly(this.levelRewardRoot.transform.Find("jinbi/jinbi").position, coinTargetTransform.position);
        } 
        if (moveAndTimeRewardCoin > 0)
        {
            CoinFly(moveAndTimeRewardRoot.transform.Find("jinbi/jinbi").position, coinTargetTransform.position);
        }
        if (lightningRewardCoin > 0)
        {
            CoinFly(explosionRewardRoot.transform.Find("jinbi/jinbi").position, coinTargetTransform.position);
        }
    }

    private void XpFly()
    {
        if (levelRewardXp > 0)
        {
            // Icons start at each row's "xp/xp" child and end at the XP total.
            XpFly(this.levelRewardRoot.transform.Find("xp/xp").position, xpTargetTransform.position);
        }
        if (moveAndTimeRewardCoin > 0)
        {
            XpFly(this.moveAndTimeRewardRoot.transform.Find("xp/xp").position, xpTargetTransform.position);
        }
        if (lightningRewardCoin > 0)
        {
            XpFly(explosionRewardRoot.transform.Find("xp/xp").position, xpTargetTransform.position);
        }
    }

    /// <summary>
    /// Makes the coin-landing sound play only once per screen, for the first coin that arrives,
    /// however many coins fly.
    /// </summary>
    private bool coinAddSoundFlag;
    /// <summary>
    /// Flies one coin along a curved path with a random bend toward FlyBendOffset; travel time is path
    /// length / CoinFlySpeed, so a 4-unit path takes 0.5 s.
    /// </summary>
    private void CoinFly(Vector3 pStartPosition, Vector3 pEndPosition)
    {
        Vector3 startPos = pStartPosition;
        Vector3 bendPos = startPos + FlyBendOffset * Random.Range(0f, 1f);
        Vector3 endPos = pEndPosition;
        float duration = (
                                Vector3.Distance(startPos, bendPos)
                                + Vector3.Distance(bendPos, endPos)
                            ) / CoinFlySpeed;
        GameObject coin = Instantiate(jianglijinbiPrefab);
        coin.transform.SetParent(transform);
        coin.transform.position = pStartPosition;
        coin.transform.localScale = Vector3.one;


        Vector3[] wayPoints = new Vector3[3] { startPos, bendPos, endPos };
        Sequence sequence = DOTween.Sequence();
        sequence.Append(coin.transform.DOPath(wayPoints, duration, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.InOutQuad));
        // Each landing starts a fresh count from 0 to the full coinRewardSum. The total text
        // therefore ends on the same value whichever coin lands last.
        sequence.OnComplete(delegate()
        {
            if (!coinAddSoundFlag)
            {
                coinAddSoundFlag = true;
                AudioManager.Instance.PlayTone(ToneType.ui_reward_add);
            }
            StartIncreaseCoinCount();
            Destroy(coin);
        });
    }
    private void XpFly(Vector3 pStartPosition, Vector3 pEndPosition)
    {
        Vector3 startPos = pStartPosition;
        Vector3 bendPos = startPos + FlyBendOffset * Random.Range(0f, 1f);
        Vector3 endPos = pEndPosition;
        float duration = (
                                Vector3.Distance(startPos, bendPos)
                                + Vector3.Distance(bendPos, endPos)
                            ) / CoinFlySpeed;
        // Reuses the coin prefab and swaps its Image sprite for xpSprite, so the prefab must carry
        // an Image component.
        GameObject xpIcon = Instantiate(jianglijinbiPrefab);
        xpIcon.transform.SetParent(transform);
        xpIcon.transform.position = pStartPosition;
        xpIcon.transform.localScale = Vector3.one;
        xpIcon.GetComponent<Image>().sprite = xpSprite;

        Vector3[] wayPoints = new Vector3[3] { startPos, bendPos, endPos };
        Sequence sequence = DOTween.Sequence();
        sequence.Append(xpIcon.transform.DOPath(wayPoints, duration, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.InOutQuad));
        sequence.OnComplete(delegate()
        {
            StartIncreaseXpCount();
            Destroy(xpIcon);
        });
    }

    private void StartIncreaseCoinCount()
    {
        // 放大动画
        Sequence seq = DOTween.Sequence();
        // The pulse scales to 1.2 over 0.1 s and back to 1 over 0.2 s. The count tween truncates
        // its float to whole numbers.
        seq.Append(coinTargetTransform.DOScale(1.2f, 0.1f))
            .Append(coinTargetTransform.DOScale(1, 0.2f));
        // 金币数字逐渐增大
        DOTween.To(x => coinSumText.text = (int)x + string.Empty, 0, coinRewardSum, 1.5f);
    }
    private void StartIncreaseXpCount()
    {
        // 放大动画
        Sequence seq = DOTween.Sequence();
        seq.Append(xpTargetTransform.DOScale(1.2f, 0.1f))
            .Append(xpTargetTransform.DOScale(1, 0.2f));
        // 经验数字逐渐增大
        DOTween.To(x => xpSumText.text = (int)x + string.Empty, 0, xpRewardSum, 1.5f);
    }
    private void StartIncreaseStarProgressBar()
    {
        // The remaining moves or time and the explosion count run down to 0 in the same 3 s that
        // the bar takes to fill to the clamped starPercentage.
        DOTween.To(x => remainText.text = (int)x + string.Empty, remainValue, 0, 3);
        DOTween.To(x => lightningCountText.text = (int)x + string.Empty, explosionCounter, 0, 3);
        DOTween.To(x => progressBar.fillAmount = x, 0, starPercentage, 3);
    }

    public static void CreatEndGameSuccessUI()
    {
        // Loads the prefab from Resources and parents it under the object tagged UIRoot. Zero
        // local scale leaves it invisible until something scales it up.
        GameObject uiPrefab = Resources.Load("Prefab/UI/endgamesuccess") as GameObject;
        GameObject uiObj = Instantiate(uiPrefab);
        EndGameSuccessUIManager uiManager = uiObj.GetComponent<EndGameSuccessUIManager>();

        uiManager.transform.SetParent(GameObject.FindWithTag("UIRoot").transform);
        uiManager.transform.localScale = Vector3.zero;
        uiManager.transform.localPosition = new Vector3(0, -40, 0);
    }

    private void StarFly()
    {
        if (starCount > 0)
        {
            // The animator state name carries the count, for example "StarShow2" for two stars.
            // Start's three branches cover every integer, so starCount is always 1 to 3 here.
            transform.Find( "star").GetComponent<Animator>().Play("StarShow"+starCount);
        }
    }

    IEnumerator UpdateStarsToServer(Stars pStar)
    {
        // Sends the single improved record (user, level, stars, XP) and waits for the request. The
        // response is not examined.
        StarCollection sc = new StarCollection();
        sc.data = new StarCollection.StarModel[1];

        sc.data[0].userid = DataCenter.Instance.CurrentProfile.userid;
        sc.data[0].star = pStar.star;
        sc.data[0].xp = pStar.xp;
        sc.data[0].level = pStar.level;

        WWW www = ServerWrapper.Instance.SubmitStars(sc);
        yield return www;
    }

    private void UpdateAchievements()
    {
        // Collected stones and diamonds feed their achievements by count. Every success adds one
        // BigWinner, SuperBomberman needs at least 5 entries in the bomb-use dictionary, and
        // OceanAdventurer is set to the current stage.
        CollectItem stone = LevelInfoWrapper.Instance.GetCollectItem(CollectItemType.Stone);
        if (stone != null && stone.totalCollectCount > 0)
        {
            Achievements.AddAchievements(Achievements.AchievementId.ShellCollector, stone.totalCollectCount);
        }
        CollectItem diamond = LevelInfoWrapper.Instance.GetCollectItem(CollectItemType.Diamond);
        if (diamond != null && diamond.totalCollectCount > 0)
        {
            Achievements.AddAchievements(Achievements.AchievementId.DiamondMinner, diamond.totalCollectCount);
        }

        Achievements.AddAchievements(Achievements.AchievementId.BigWinner, 1);

        if (GameSceneUIManager.Instance.BombUseFlagDictionary.Count >= 5)
        {
            Achievements.AddAchievements(Achievements.AchievementId.SuperBomberman, 1);
        }
        Achievements.SetAchievements(Achievements.AchievementId.OceanAdventurer, LevelInfoWrapper.Instance.currentStage, null);
    }
}
