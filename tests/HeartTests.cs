// Hearts on the level map as a player sees them (the bar's countdown, the popup, the no-heart tip on Play
// and its way to the heart shop), and the rules they rest on: the heart clock (one heart every
// Utility.HeartTime seconds of the game's clock) and the unlimited pass.
using System;
using UnityEngine;
using Xunit;

public class HeartTests : LevelMapTest
{
    [Fact]
    public void WithNoHeartsPlayOffersTheHeartShopAndTheClockGivesOneBack()
    {
        string shown = ToLevelMap(() =>
        {
            Me.CurrentHeart = 0;
            Me.SaveCurrentHeart();
            // Zero hearts and a heart clock started HeartTime - 4 s ago, so the bar shows its last
            // seconds and a heart comes back after Wait(4).
            PlayerPrefs.SetInt("1/hearttime", DataCenter.Instance.TimeStamp - Utility.HeartTime + 4);
        });
        Assert.Contains("Canvas/levelscene/heart/number: 0", shown);
        Assert.Matches("heart/count/time: 0:0[0-3]", shown);

        shown = Tap("Canvas/levelscene/play");
        Assert.Contains("Canvas/tips_noheart(Clone)/message: You have no hearts left.", shown);
        shown = Tap("Canvas/tips_noheart(Clone)/ok");
        Assert.Contains("Canvas/shop(Clone)/navi_root/navi_heart: Hearts", shown);

        Player.Wait(4);
        shown = Player.Show();
        Assert.Contains("Canvas/levelscene/heart/number: 1", shown);
        // The returned heart starts a new countdown and is saved to the profile.
        Assert.Contains("Canvas/levelscene/heart/count/time: 29:5", shown);
        Assert.Equal(1, Profile.CreateUserProfile("1").CurrentHeart);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ThePopupLeadsToTheHeartShopWhoseUnlimitedPassFillsTheBar()
    {
        // 100 diamonds; the unlimited pass bought below costs 25, leaving 75, and lasts 24 * 3600
        // s.
        ToLevelMap(() => Me.SaveDiamondCount(100));
        string shown = Tap("Canvas/levelscene/heart");
        Assert.Contains("Canvas/levelscene/heart/popup/button1: [button]", shown);
        Assert.DoesNotContain("heart/popup/Text", shown);
        shown = Tap("Canvas/levelscene/heart/popup/button1");
        Assert.DoesNotContain("heart/popup/", shown);
        Assert.Contains("Canvas/tips_purchaseconfirm(Clone)/content/heart1(Clone)/label: 1 heart, for diamonds", shown);
        Tap("Canvas/tips_purchaseconfirm(Clone)/close");
        Tap("Canvas/shop(Clone)/scrollrect/shop_heart(Clone)/heart6");
        shown = Tap("Canvas/tips_purchaseconfirm(Clone)/ok", 1);
        Assert.Contains("Canvas/levelscene/heart/number: 4", shown);
        Assert.Contains("Canvas/levelscene/heart/nolimit: unlimited", shown);
        Assert.DoesNotContain("heart/count/time", shown);
        shown = Tap("Canvas/levelscene/heart");
        // Just under a day remains, so the popup reads 23 hours.
        Assert.Contains("Canvas/levelscene/heart/popup/Text: UNLIMITED HEART WILL EXPIRE IN 23 hours", shown);
        Assert.Equal(75, Profile.CreateUserProfile("1").diamondCount);
        Assert.Equal(24 * 3600, PlayerPrefs.GetInt("no_limited_heart_last"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheClockGivesAHeartEveryHeartTimeUpToTheMaximum()
    {
        Spawn<DataCenter>().InitUserData("1"); // 3 of 4 hearts
        int now = DataCenter.Instance.TimeStamp = 1000000;
        int period = Utility.HeartTime;
        // The clock began period - 300 s ago: no heart yet, with 300 s to go.
        PlayerPrefs.SetInt("1/hearttime", now - period + 300);
        Me.UpdateHeartAndTime();
        Assert.Equal((3, 300), (Me.CurrentHeart, Me.currentHeartTime));

        Me.CurrentHeart = 1;
        // From 1 heart, a clock started 2 * period + 100 s ago gives two hearts and keeps the 100
        // s towards the next.
        PlayerPrefs.SetInt("1/hearttime", now - 2 * period - 100);
        Me.UpdateHeartAndTime(); // two hearts; the 100 s since the second count towards the next
        Assert.Equal((3, period - 100, now - 100), (Me.CurrentHeart, Me.currentHeartTime, PlayerPrefs.GetInt("1/hearttime")));
        Assert.Equal(3, Profile.CreateUserProfile("1").CurrentHeart);

        // Ten periods would give more than the maximum, so hearts stop at 4 and the countdown
        // shows a full period.
        PlayerPrefs.SetInt("1/hearttime", now - 10 * period);
        Me.UpdateHeartAndTime();
        Assert.Equal((4, period), (Me.CurrentHeart, Me.currentHeartTime));
        Assert.Equal(4, Profile.CreateUserProfile("1").CurrentHeart);

        Me.CurrentHeart = 3; // spent from full: the clock starts now
        Assert.Equal(now, PlayerPrefs.GetInt("1/hearttime"));
    }

    [Fact]
    public void TheUnlimitedPassKeepsTheHeartsFullUntilItRunsOut()
    {
        Spawn<DataCenter>().InitUserData("1");
        // The pass is set at 1000000, so it ends at 1000000 + 86400.
        int start = DataCenter.Instance.TimeStamp = 1000000;
        Me.CurrentHeart = 0;
        Me.SaveCurrentHeart();
        Me.SetNoLimitedHeart(1);
        Me.CurrentHeart = 0; // a heart spent on a level is not taken
        Assert.Equal(4, Me.CurrentHeart);

        // One second before the end, a profile read afresh still shows a full bar.
        DataCenter.Instance.TimeStamp = start + 24 * 3600 - 1;
        Profile restarted = Profile.CreateUserProfile("1");
        restarted.StartCountHeartTime();
        Assert.Equal(4, restarted.CurrentHeart);

        // At the end, hearts read back as the 0 saved before the pass, and the pass is off.
        DataCenter.Instance.TimeStamp = start + 24 * 3600;
        Assert.Equal(0, restarted.CurrentHeart);
        Assert.False(restarted.NoLimitedHeartOpen);
    }
}
