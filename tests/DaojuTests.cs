// Power-ups as a player gets them: given once by the firework gift and the gift boxes on the level map
// (tips_getdaoju, BoxManager), and bought in the level's start dialog (DaojuItem, tips_buydaoju) for coins or
// diamonds.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Power-up counts are read back from the database through Saved, and from the screen through the
/// text that Tap and ShowWhen return.
/// </summary>
public class DaojuTests : LevelMapTest
{
    private const string Box = "MapRoot/maproot(Clone)/LayerNear/number/artwork/box(Clone)";
    private const string Slot = "Canvas/tips_startgame(Clone)/daoju/daojuitem(Clone)";

    /// <summary>
    /// The list of eight user power-ups is indexed by the type's value minus 21, so the type valued
    /// 21 is entry 0.
    /// </summary>
    private static int Saved(DaojuTypeNew type)
    {
        return DaojuManager.ReadUserDaojuCount(8)[(int)type - 21].count;
    }

    [Fact]
    public void GiftsOnTheMapAndAPackBoughtForCoinsFillTheStartDialog()
    {
        // Past level 4: the firework gift (from level 4) shows, boxes stand by levels 2 to 4 for the
        // power-ups of levels 1 to 3.
        string shown = ToLevelMap(() => Me.UpdateLevelNumber(5));
        Assert.Contains("Canvas/tips_getdaoju(Clone)/count: x3", shown);
        Tap("Canvas/tips_getdaoju(Clone)/ok");
        // Three boxes stand before one is opened and two after, so index [2] is gone.
        Assert.NotNull(GamePlayer.Find(Box + "[2]"));
        shown = Tap(Box + "[0]/box");
        Assert.Contains("Canvas/tips_getdaoju(Clone)/count: x3", shown);
        Tap("Canvas/tips_getdaoju(Clone)/ok");
        Assert.Null(GamePlayer.Find(Box + "[2]"));

        Player.Run("tap Canvas/levelscene/play");
        shown = ShowWhen(Slot + "[2]/count/Text: 0");
        Assert.Contains(Slot + "[1]/count/Text: 3", shown); // the box's double bombs
        Assert.Contains(Slot + "[4]/count/Text: 3", shown); // the fireworks, taken along
        shown = Tap(Slot + "[2]");
        Assert.Contains("Canvas/tips_buydaoju(Clone)/name: Lightning", shown);
        // The pack costs 1200 coins; 2000 - 1200 leaves the 800 shown next.
        Assert.Contains("Canvas/tips_buydaoju(Clone)/coin/Text: x1200", shown);
        Assert.Contains("Canvas/tips_buydaoju(Clone)/diamond/Text: x6", shown);
        shown = Tap("Canvas/tips_buydaoju(Clone)/coin");
        Assert.Contains(Slot + "[2]/count/Text: 3", shown);
        Assert.Contains("Canvas/levelscene/coin/number: 800", shown);

        // Each gift and the bought pack hold 3, saved to the database and not only shown.
        Assert.Equal(3, Saved(DaojuTypeNew.FireWork));
        Assert.Equal(3, Saved(DaojuTypeNew.BombCombination2));
        Assert.Equal(3, Saved(DaojuTypeNew.Lightning));
        Assert.Equal(800, Profile.CreateUserProfile("1").goldCount);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AGiftTakenIsNotOfferedAgain()
    {
        ToLevelMap(() =>
        {
            Me.UpdateLevelNumber(5);
            List<UserDaoju> mine = DaojuManager.ReadUserDaojuCount(8);
            // Both gifts are marked as taken and saved before the map opens.
            foreach (DaojuTypeNew taken in new[] { DaojuTypeNew.FireWork, DaojuTypeNew.BombCombination2 })
            {
                mine[(int)taken - 21].isGetFree = true;
                mine[(int)taken - 21].SaveToDatabase();
            }
        });
        Assert.DoesNotContain("tips_getdaoju", Player.Show());
        // With the box gift taken, one box fewer stands: [1] is there, but [2] is not.
        Assert.NotNull(GamePlayer.Find(Box + "[1]"));
        Assert.Null(GamePlayer.Find(Box + "[2]"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void APackCostsItsRowsPriceAndTooFewCoinsOpenTheDiamondShop()
    {
        Spawn<DataCenter>().InitUserData("1"); // 2000 coins, 20 diamonds
        Spawn<AudioManager>();
        new GameObject("Canvas").tag = "UIRoot";
        DaojuInfo atom = DaojuManager.ReadDaojuInfoList()[(int)DaojuTypeNew.AtomBomb - 21];
        UserDaoju mine = DaojuManager.ReadUserDaojuCount(8)[(int)DaojuTypeNew.AtomBomb - 21];
        List<bool> answers = new List<bool>();
        // answers collects each bool the dialog hands back.
        TipsUIManagerBuyDaoju.CreateBuyDaojuTips(mine, atom, answers.Add);
        Player.Wait(0.5f);
        // 3000 coins is more than the 2000 held, so the coin button opens the shop on diamonds and
        // answers nothing.
        string shown = Tap("Canvas/tips_buydaoju(Clone)/coin");
        Assert.Contains("Canvas/shop(Clone)/navi_root/navi_diamond: Diamonds", shown);
        Assert.Contains("Canvas/tips_buydaoju(Clone)/coin/Text: x3000", shown);
        Assert.Empty(answers);

        // Paying with diamonds gives 3 atom bombs for 15 of the 20 diamonds, leaves the coins at
        // 2000 and closes the dialog; answers must be true, then false.
        Tap("Canvas/tips_buydaoju(Clone)/diamond");
        Assert.Equal(new[] { true, false }, answers);
        Assert.Equal(3, Saved(DaojuTypeNew.AtomBomb));
        Profile saved = Profile.CreateUserProfile("1");
        Assert.Equal((2000L, 5L), (saved.goldCount, saved.diamondCount));
        Assert.Null(GamePlayer.Find("Canvas/tips_buydaoju(Clone)"));
        Assert.Empty(PlayerLoop.Errors);
    }
}
