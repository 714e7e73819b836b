/*
 * Shows a daily check-in panel that marks the current streak, grants today's coin reward and
 * animates coins flying to the coin counter. CreateQiandao decides from per-user PlayerPrefs
 * whether the panel is due, builds it and calls Init. OnStage then saves the coins, timestamp and
 * streak, and schedules one CoinFly call per coin plus a final GetRewardOver. The panel can only
 * close after GetRewardOver's done mark finishes scaling in and sets canClose.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class TipsUIManagerQiandao : TipsUIManager
{
    public GameObject donePrefab;
    public Sprite todayBack;
    public GameObject coinPrefab;
    private static Vector3 Delta1 = new Vector3(0.2f, 0.3f, 0f);
    private static float CoinFlySpeed = 3f;

    /// <summary>
    /// Both keys are prefixed with the user id and "/", so each profile keeps its own stamp and
    /// streak.
    /// </summary>
    private static string KeyLastStampTime = "laststamptime";
    private static string KeyLastContinueDay = "lastcontinuday";
    private static int SecondsOfDay = 86400;

    private Transform dayRootTransform;
    private Transform todayRewardTransfrom;
    private bool canClose;


    public static void CreateQiandao()
    {
        string continueDayKey = DataCenter.Instance.CurrentProfile.userid + "/" + KeyLastContinueDay;
        // IsContinousLogin also writes PlayerPrefs (it resets the streak or seeds a first stamp),
        // so the streak is read only after this call.
        if (IsContinousLogin())
        {
            int continueDay = PlayerPrefs.GetInt(continueDayKey);
            // The week of seven days wraps: a streak of 9 gives index 2, so days 1–2 get done
            // marks and day 3 shows "Today".
            int showIndex = continueDay % 7;
            GameObject prefab = Resources.Load("Prefab/UI/tips_qiandao") as GameObject;
            GameObject go = GameObject.Instantiate(prefab);
            TipsUIManagerQiandao t = go.GetComponent<TipsUIManagerQiandao>();
            t.transform.SetParent(GameObject.FindGameObjectWithTag("UIRoot").transform);
            t.transform.localScale = Vector3.zero;
            t.transform.localPosition = Vector3.zero;
            t.Init(showIndex);

            //点击屏幕不能关闭
            t.onMaskTouchClose = false;

            // The achievement receives the streak before OnStage adds today's check-in.
            Achievements.SetAchievements(Achievements.AchievementId.SignInEveryDay, continueDay, null);
        }
    }


    /// <summary>
    /// Compares whole UTC-style day numbers (timestamp divided by 86400), not elapsed hours. For
    /// example, stamps of 86399 and 86400 are one second apart but fall on days 0 and 1, which
    /// gives a gap of 1.
    /// </summary>
    private static bool IsContinousLogin()
    {
        string stampTimeKey = DataCenter.Instance.CurrentProfile.userid + "/" + KeyLastStampTime;
        string continueDayKey = DataCenter.Instance.CurrentProfile.userid + "/" + KeyLastContinueDay;

        if (PlayerPrefs.HasKey(stampTimeKey))
        {
            int stamp = PlayerPrefs.GetInt(stampTimeKey);
            int lastDay = stamp / SecondsOfDay;
            int currentDay = DataCenter.Instance.TimeStamp / SecondsOfDay;
            int dayGap = currentDay - lastDay;
            // The panel shows when the last check-in was the previous day; after a longer gap the
            // streak starts over at 0. The same day gives no panel.
            if (dayGap == 1)
            {
                return true;
            }
            else if (dayGap > 1)
            {
                PlayerPrefs.SetInt(continueDayKey, 0);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A profile with no stamp yet counts as due. Its stamp is seeded with the current time
            // and its streak with 0.
            PlayerPrefs.SetInt(stampTimeKey, DataCenter.Instance.TimeStamp);
            PlayerPrefs.SetInt(continueDayKey, 0);
            return true;
        }
    }


    /// <summary>
    /// The argument is the index of today's slot. Every earlier child of "day" gets a done mark,
    /// and today's child gets the "Today" label and the todayBack sprite.
    /// </summary>
    public void Init(int continueDay)
    {
        dayRootTransform = transform.Find("day");
        for (int i = 0; i < dayRootTransform.childCount; i++)
        {
            Transform dayTransform = dayRootTransform.GetChild(i);
            if (i < continueDay)//已经登录
            {
                GameObject doneGo = GameObject.Instantiate(donePrefab);
                doneGo.transform.SetParent(dayTransform);
                doneGo.transform.localScale = Vector3.one;
                doneGo.transform.localPosition = Vector3.zero;
            }
            dayTransform.Find("Text").GetComponent<Text>().text = "Day " + (i + 1);
        }

        // Today's transform is kept for OnStage, CoinFly and GetRewardOver, which read its reward
        // label and position.
        todayRewardTransfrom = dayRootTransform.GetChild(continueDay);
        todayRewardTransfrom.Find("Text").GetComponent<Text>().text = "Today";
        Image todayImage = todayRewardTransfrom.GetComponent<Image>();
        todayImage.sprite = todayBack;
        todayImage.SetNativeSize();
    }


    protected override void Start()
    {
        base.Start();
        // The mask is made fully transparent, so nothing visibly dims behind the panel.
        maskObject.GetComponent<Image>().color = Color.clear;
        transform.Find("collect").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            AudioManager.Instance.PlayTone(ToneType.ButtonClick);
            this.OnCloseClick();
        });

    }

    public override void OnCloseClick()
    {
        // Close requests, including the collect button's, are ignored until GetRewardOver's
        // animation sets canClose.
        if (canClose)
        {
            base.OnCloseClick();
        }
    }
    public override void OnStage()
    {
        base.OnStage();

        // The reward amount is read from the prefab's "count" label on today's slot, so the label
        // text is the source of the value.
        int rewardCoin = int.Parse(todayRewardTransfrom.Find("count").GetComponent<Text>().text);
        // Coins are saved at once, before any fly animation runs, and the stamp and streak with
        // them, so a quit before the animation ends can't give the day's reward twice.
        DataCenter.Instance.CurrentProfile.SaveCoinCount(rewardCoin + DataCenter.Instance.CurrentProfile.goldCount);
        string stampTimeKey = DataCenter.Instance.CurrentProfile.userid + "/" + KeyLastStampTime;
        string continueDayKey = DataCenter.Instance.CurrentProfile.userid + "/" + KeyLastContinueDay;
        PlayerPrefs.SetInt(stampTimeKey, DataCenter.Instance.TimeStamp);
        PlayerPrefs.SetInt(continueDayKey, PlayerPrefs.GetInt(continueDayKey) + 1);

        // One coin plus one per full thousand: a reward of 2500 flies 3 coins, launched at 0, 0.2
        // and 0.4 s, with GetRewardOver at 2.6 s.
        int flyCoinCount = 1 + rewardCoin / 1000;

        for (int i = 0; i < flyCoinCount; i++)
        {
            this.Invoke("CoinFly", i * 0.2f);
        }

        // Fires 2 s after the last coin's launch slot, so the done mark waits for the coin animation.
        this.Invoke("GetRewardOver", 2f + flyCoinCount * 0.2f);
    }

    private void GetRewardOver()
    {
        // The mark is parented to the day root rather than to today's slot. Using today's
        // localPosition still places it on that slot, because both share the same parent.
        GameObject todayDoneGo = GameObject.Instantiate(donePrefab);
        todayDoneGo.transform.SetParent(dayRootTransform);
        // The mark starts three times larger and shrinks to normal size over 0.2 s, giving a
        // stamping effect.
        todayDoneGo.transform.localScale = Vector3.one * 3;
        todayDoneGo.transform.localPosition = todayRewardTransfrom.localPosition;
        todayDoneGo.transform.DOScale(1f, 0.2f).OnComplete(delegate ()
        {
            // The collect button is only revealed here, once closing is allowed.
            transform.Find("collect").gameObject.SetActive(true);
            canClose = true;
        });
    }

    private void CoinFly()
    {
        Vector3 start = todayRewardTransfrom.position;
        Vector3 end = CoinUIManager.Instance.CoinTransform.position;
        // The midpoint of the straight line is pushed 0.15 units sideways, to a randomly chosen
        // side, so that the Catmull-Rom path bows left or right.
        Vector3 delta = (end - start).normalized;
        Vector3 center = start + delta * Vector3.Distance(end, start) * 0.5f;
        Vector3 waypoint;
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            waypoint = Quaternion.Euler(0, 0, 90) * delta * 0.15f + center;
        }
        else
        {
            waypoint = Quaternion.Euler(0, 0, -90) * delta * 0.15f + center;
        }
        float distance = Vector3.Distance(start, end);
        //金币飞行时间和距离正相关
        float time = distance / CoinFlySpeed + (1f - (distance / 20f));

        GameObject coin = GameObject.Instantiate(coinPrefab);
        coin.transform.SetParent(transform);
        coin.transform.position = start;
        coin.transform.localScale = Vector3.one;

        Vector3[] path = new Vector3[] { start, waypoint, end };
        Sequence seq = DOTween.Sequence();
        seq.Append(coin.transform.DOPath(path, time, PathType.CatmullRom, PathMode.TopDown2D, 10)
            .SetEase(Ease.InSine)).OnComplete(delegate ()
            {
                // Each landing coin tells the coin counter to start counting up, then the coin
                // object is removed.
                CoinUIManager.Instance.StartIncreaseCoinCount();
                Destroy(coin);
            });
    }

}
