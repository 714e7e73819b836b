// The daily sign-in on the level map (tips_qiandao): the day's coins fly to the coin bar, once a day; the
// rule of the day count: the streak of days in a row picks the day, a week at a time; and the coins won in a
// level, which fly from the map to the bar (RewardCoin).
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QiandaoTests : LevelMapTest
{
    private const string Qiandao = "Canvas/tips_qiandao(Clone)/";

    [Fact]
    public void TheFirstDaysCoinsFlyToTheBarOnceADay()
    {
        string shown = ToLevelMap(() => PlayerPrefs.DeleteKey("1/laststamptime")); // never signed in
        Assert.Contains(Qiandao + "day/day1/Text: Today", shown);
        Assert.Contains(Qiandao + "day/day1/count: 100", shown);
        Assert.Contains(Qiandao + "day/day2/Text: Day 2", shown);
        shown = ShowWhen(Qiandao + "collect: [button]");
        Assert.Contains(Qiandao + "day/qiandao_done(Clone): done", shown);
        ShowWhen("Canvas/levelscene/coin/number: 2100", 3);
        Assert.DoesNotContain("tips_qiandao", Tap(Qiandao + "collect"));
        Assert.Equal(2100, Profile.CreateUserProfile("1").goldCount);
        Assert.Equal(1, PlayerPrefs.GetInt("1/lastcontinuday"));

        Player.Run("tap Canvas/levelscene/stage");
        ShowWhen("stageitem(Clone)[1]/status: ");
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhen("map: level 1");
        Player.Wait(1);
        Assert.DoesNotContain("tips_qiandao", Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    // The day the sign-in shows as today, and the days stamped done, after the last one so many days ago with this streak, or null if none.
    private static string Today(int daysAgo, int streak)
    {
        PlayerLoop.Reset();
        Spawn<DataCenter>().InitUserData("1");
        int now = DataCenter.Instance.TimeStamp = 20000 * 86400 + 3600;
        PlayerPrefs.SetInt("1/laststamptime", now - daysAgo * 86400);
        PlayerPrefs.SetInt("1/lastcontinuday", streak);
        new GameObject("Canvas").tag = "UIRoot";
        TipsUIManagerQiandao.CreateQiandao();
        GameObject day = GamePlayer.Find("Canvas/tips_qiandao(Clone)/day");
        if (day == null) return null;
        string today = null;
        int done = 0;
        foreach (Transform d in day.transform)
        {
            if (d.Find("Text").GetComponent<UnityEngine.UI.Text>().text == "Today") today = d.name;
            if (d.Find("qiandao_done(Clone)") != null) done++;
        }
        return today + ", " + done + " done";
    }

    [Fact]
    public void TheStreakOfDaysInARowPicksTheDayAWeekAtATime()
    {
        Assert.Equal("day4, 3 done", Today(1, 3));
        Assert.Equal(3, Achievements.ReadAllAchievement("1", out int rows)[(int)Achievements.AchievementId.SignInEveryDay].score);
        Assert.Equal("day3, 2 done", Today(1, 9));
        Assert.Null(Today(0, 3)); // signed in today already
        Assert.Equal("day1, 0 done", Today(2, 3)); // a day missed: the streak starts over
    }

    [Fact]
    public void CoinsWonInALevelFlyFromItsEntryToTheBar()
    {
        string shown = ToLevelMap(() =>
        {
            Me.SaveRewardToCoin(250); // as a won level leaves them
            DataCenter.Instance.CurrentLevelNumber = 1;
        });
        Assert.Equal(3, PlayerLoop.Roots().Count(r => r.GetComponent<RewardCoin>() != null));
        Assert.Contains("Canvas/levelscene/coin/number: 2000", shown);
        ShowWhen("Canvas/levelscene/coin/number: 2250", 8);
        Assert.DoesNotContain(PlayerLoop.Roots(), r => r.GetComponent<RewardCoin>() != null);
        Assert.Equal(2250, Profile.CreateUserProfile("1").goldCount);
        Assert.Empty(PlayerLoop.Errors);
    }
}
