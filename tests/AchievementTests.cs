// The achievements on the level map (achievements, ChengjiuButtonUIManager): rows from the shipped targets
// and the player's scores, the badge of targets reached, claiming raises the grade and pays the diamonds;
// and the rule of the grades: the row's target and reward by grade, stars a three grades, the top grade.
using System;
using UnityEngine;
using Xunit;

public class AchievementTests : LevelMapTest
{
    private const string Row = "Canvas/achievements(Clone)/scrollrect/list/achievementitem(Clone)";

    [Fact]
    public void ClaimingAReachedTargetRaisesTheGradeAndPaysDiamonds()
    {
        string shown = ToLevelMap(() => Achievements.AddAchievements(Achievements.AchievementId.BigWinner, 5));
        Assert.Contains("Canvas/levelscene/chengjiu/notice/Text: 1", shown);
        shown = Tap("Canvas/levelscene/chengjiu");
        Assert.Contains(Row + "[2]/shuoming1: Big Winner", shown);
        Assert.Contains(Row + "[2]/shuoming2: pass 1 levels", shown);
        Assert.Contains(Row + "[2]/progressbar/Text: 5/1", shown);
        Assert.Contains(Row + "[2]/diamond/Text: 2", shown);
        Assert.Contains(Row + "[0]/progressbar/Text: 0/20", shown);
        Assert.DoesNotContain(Row + "[0]/Button: [button]", shown);

        shown = Tap(Row + "[2]/Button");
        Assert.Contains(Row + "[2]/icon/Text: lv1", shown);
        Assert.Contains(Row + "[2]/progressbar/Text: 5/5", shown);
        Assert.Contains(Row + "[2]/diamond/Text: 3", shown);
        shown = Tap(Row + "[2]/Button", 2.5f);
        Assert.Contains(Row + "[2]/icon/Text: lv2", shown);
        Assert.Contains(Row + "[2]/progressbar/Text: 5/10", shown);
        Assert.DoesNotContain(Row + "[2]/Button: [button]", shown);
        Assert.DoesNotContain("chengjiu/notice", shown);
        Assert.Contains("Canvas/levelscene/diamond/number: 25", shown);

        Profile saved = Profile.CreateUserProfile("1");
        Assert.Equal((25L, 2), (saved.diamondCount, saved.achievements));
        Assert.Equal(2, Achievements.ReadAllAchievement("1", out int rows)[(int)Achievements.AchievementId.BigWinner].grade);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ARowShowsTheTargetAndRewardOfItsGradeWithAStarEveryThreeGrades()
    {
        Spawn<DataCenter>().InitUserData("1");
        Spawn<AudioManager>();
        GameObject canvas = new GameObject("Canvas");
        canvas.tag = "UIRoot";
        ChengjiuButtonUIManager badge = Spawn<ChengjiuButtonUIManager>();
        badge.notice = new GameObject("notice");
        Achievements.SetAchievements(Achievements.AchievementId.ShellCollector, 99999);
        Achievements.SetAchievements(Achievements.AchievementId.DiamondMinner, 150);
        Achievements.SetAchievements(Achievements.AchievementId.TopPlayer, 1);
        for (int i = 0; i < 9; i++) Achievements.UpgradeAchievements(Achievements.AchievementId.ShellCollector);
        for (int i = 0; i < 7; i++) Achievements.UpgradeAchievements(Achievements.AchievementId.DiamondMinner);
        Achievements.UpgradeAchievements(Achievements.AchievementId.TopPlayer);
        TipsUIManagerAchievements.CreateAchievements();
        Player.Wait(0.5f);
        string shown = Player.Show();

        // The top grade keeps the last target and can't be claimed; 99999 of 10000 fills the bar.
        Assert.Contains(Row + "[0]/icon/Text: lv9", shown);
        Assert.Contains(Row + "[0]/progressbar/Text: 99999/10000", shown);
        Assert.DoesNotContain(Row + "[0]/Button: [button]", shown);
        Assert.Equal("star1 star2 star3", Stars(0));
        // Grade 7 of the diamonds: the target and reward of the 8th, two stars.
        Assert.Contains(Row + "[1]/shuoming2: collect 1500 diamonds", shown);
        Assert.Contains(Row + "[1]/progressbar/Text: 150/1500", shown);
        Assert.Contains(Row + "[1]/diamond/Text: 25", shown);
        Assert.Equal("star1 star2", Stars(1));
        // Grade 1 of the friends beaten: no star yet; 1 of 2 is not reached.
        Assert.Contains(Row + "[8]/progressbar/Text: 1/2", shown);
        Assert.Equal("", Stars(8));
        Assert.Contains(Row + "[10]/shuoming1: Golden Minner", shown);
        Assert.DoesNotContain(Row + "[10]/icon/Text", shown);
        Assert.False(badge.notice.activeSelf);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static string Stars(int row)
    {
        GameObject stars = GamePlayer.Find(Row + "[" + row + "]/icon/star");
        if (stars == null) return "";
        string on = "";
        foreach (Transform s in stars.transform) if (s.gameObject.activeSelf) on += " " + s.name;
        return on.Trim();
    }
}
