// The level map's shop as a player uses it (GamePlayer: guest start, stage map, level map, taps), and the
// rules it rests on: prices from shop_object_info, what each pack credits and costs, money short, the store's
// diamond packs (billing answers unpaid; a test raises the success itself). LevelMapTest is the way to the
// level map that the Heart, Daoju, Qiandao and Achievement tests share. The server stand-in runs in this
// process (see ServerTests).
using System;
using System.IO;
using UnityEngine;
using Xunit;

public abstract class LevelMapTest : PlayerTest
{
    protected static Profile Me
    {
        get { return DataCenter.Instance.CurrentProfile; }
    }

    /// <summary>A guest who has chosen a fish (so the first-time guide is over) and has signed in today goes
    /// from the start to the first stage's level map; before runs on the stage map, the profile loaded.</summary>
    protected string ToLevelMap(Action before = null)
    {
        Player.Start();
        ShowWhen("Canvas/startgame/login/guest: [button]");
        Player.Run("tap Canvas/startgame/login/guest");
        ShowWhen("stageitem(Clone)[1]/status: ");
        Me.fish = 1;
        Me.SaveFish();
        PlayerPrefs.SetInt("1/laststamptime", DataCenter.Instance.TimeStamp); // signed in today
        LevelSceneUIManager.alreadyPreload = false; // as on a fresh launch
        if (before != null) before();
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhen("map: level 1");
        Player.Wait(1);
        return Player.Show();
    }
}

public class ShopTests : LevelMapTest
{
    private const string Shop = "Canvas/shop(Clone)/";

    [Fact]
    public void AHeartForDiamondsThenTooFewDiamondsForCoinsLeadToTheUnpaidStore()
    {
        ToLevelMap();
        Tap("Canvas/levelscene/shop");
        string shown = Tap(Shop + "navi_root/heart");
        Assert.Contains(Shop + "navi_root/navi_heart: Hearts", shown);
        Assert.Contains(Shop + "scrollrect/shop_heart(Clone)/heart1/cost/count: *3", shown);
        shown = Tap(Shop + "scrollrect/shop_heart(Clone)/heart1");
        Assert.Contains("Canvas/tips_purchaseconfirm(Clone)/content/heart1(Clone)/label: 1 heart, for diamonds", shown);
        shown = Tap("Canvas/tips_purchaseconfirm(Clone)/ok", 1);
        Assert.DoesNotContain("shop(Clone)", shown);
        Assert.Contains("Canvas/levelscene/heart/number: 4", shown);
        Assert.Contains("Canvas/levelscene/diamond/number: 17", shown);
        Profile saved = Profile.CreateUserProfile("1");
        Assert.Equal((4, 17L), (saved.CurrentHeart, saved.diamondCount));

        Tap("Canvas/levelscene/coin/buy");
        shown = Tap(Shop + "scrollrect/shop_coin(Clone)/coinpack2");
        Assert.Contains("Canvas/tips_nodiamond(Clone)/message: Not enough diamonds.", shown);
        shown = Tap("Canvas/tips_nodiamond(Clone)/ok");
        Assert.Contains(Shop + "navi_root/navi_diamond: Diamonds", shown);
        Assert.Contains(Shop + "scrollrect/shop_diamond(Clone)/diamondpack2/zhekou/Text: 17%\noff", shown);
        shown = Tap(Shop + "scrollrect/shop_diamond(Clone)/diamondpack2");
        Assert.Contains(Shop + "info/diamond: 17", shown);
        Assert.DoesNotContain("tips_purchaseconfirm", shown);
        Assert.Equal(17, Profile.CreateUserProfile("1").diamondCount);
        Assert.Empty(PlayerLoop.Errors);
    }

    // Buys a pack as the shop's confirm does, with this much money, and reads back the saved profile.
    private static Profile Buy(string pack, long coins = 5000, long diamonds = 500)
    {
        Me.SaveCoinCount(coins);
        Me.SaveDiamondCount(diamonds);
        Spawn<TipsUIManagerShop>().OnPurchaseOkCallback(DataCenter.Instance.BasicPackDictionary[pack]);
        return Profile.CreateUserProfile("1");
    }

    [Fact]
    public void EachPackCreditsWhatItsRowSaysForItsPrice()
    {
        Spawn<DataCenter>().InitUserData("1"); // 3 of 4 hearts, up to 8
        Profile p = Buy("heart1");
        Assert.Equal((4, 497L), (p.CurrentHeart, p.diamondCount));
        p = Buy("heart1"); // hearts full: nothing bought, nothing paid
        Assert.Equal((4, 500L), (p.CurrentHeart, p.diamondCount));
        Me.CurrentHeart = 1;
        p = Buy("heart3");
        Assert.Equal((2, 4700L), (p.CurrentHeart, p.goldCount));
        p = Buy("heart2");
        Assert.Equal((4, 490L), (p.CurrentHeart, p.diamondCount));
        Me.CurrentHeart = 0;
        p = Buy("heart4");
        Assert.Equal((4, 4000L), (p.CurrentHeart, p.goldCount));
        p = Buy("heart5");
        Assert.Equal((5, 470L), (p.maxHeart, p.diamondCount));
        Me.maxHeart = Me.topHeart;
        p = Buy("heart5");
        Assert.Equal(500L, p.diamondCount);

        int day = 24 * 3600;
        Me.CurrentHeart = 0;
        Assert.Equal(475L, Buy("heart6").diamondCount);
        Assert.Equal(day, Me.GetNoLimitedHeartTimeLeft());
        Assert.Equal(440L, Buy("heart7").diamondCount); // added to the time left
        Assert.Equal(4 * day, Me.GetNoLimitedHeartTimeLeft());
        Assert.Equal(380L, Buy("heart8").diamondCount);
        Assert.Equal(11 * day, Me.GetNoLimitedHeartTimeLeft());

        int[,] coinPacks = { { 10, 1000 }, { 45, 5000 }, { 80, 10000 }, { 150, 20000 }, { 300, 50000 } };
        for (int i = 0; i < 5; i++)
        {
            p = Buy("coinpack" + (i + 1), 0, 300);
            Assert.Equal((coinPacks[i, 1], 300L - coinPacks[i, 0]), (p.goldCount, p.diamondCount));
        }
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void CoinsShortOpenTheirNoticeWhoseOkSwitchesToTheCoinTab()
    {
        Spawn<DataCenter>().InitUserData("1");
        Spawn<AudioManager>();
        new GameObject("Canvas").tag = "UIRoot";
        Me.SaveCoinCount(299);
        TipsUIManagerShop.CreatShopHeart();
        Player.Wait(0.5f);
        string shown = Tap(Shop + "scrollrect/shop_heart(Clone)/heart3");
        Assert.Contains("Canvas/tips_nogold(Clone)/message: Not enough coins.", shown);
        shown = Tap("Canvas/tips_nogold(Clone)/ok");
        Assert.Contains(Shop + "navi_root/navi_coin: Coins", shown);
        Assert.Contains(Shop + "scrollrect/shop_coin(Clone)/coinpack1/cost/count: *10", shown);
        Assert.Contains(Shop + "scrollrect/shop_coin(Clone)/coinpack1/count/text: *1000", shown);
        Assert.Equal(299, Profile.CreateUserProfile("1").goldCount);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndOnlyAPaidPurchaseCreditsThePacksDiamonds()
    {
        Spawn<DataCenter>().InitUserData("1");
        Spawn<LevelInfoWrapper>();
        int failures = 0;
        Action<string, int> failed = (error, response) => failures++;
        GoogleIABManager.purchaseFailedEvent += failed;
        Spawn<TipsUIManagerShop>().OnPurchaseButtonClick(new GameObject("diamondpack3").transform);
        GoogleIABManager.purchaseFailedEvent -= failed;
        Assert.Equal(1, failures);
        Assert.Equal(20, Profile.CreateUserProfile("1").diamondCount);

        GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = Application.bundleIdentifier + ".diamondpack3" });
        Assert.Equal(150, Profile.CreateUserProfile("1").diamondCount);
        Assert.Empty(PlayerLoop.Errors);
    }
}
