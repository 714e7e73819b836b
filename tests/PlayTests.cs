// Playing a level, as a player runs it through GamePlayer: from the level map's play button through the start
// dialog into the game scene, then the board by taps and swipes, the win, the lost level with its continue or
// retry, and the hammer. The device has the stage cached, its level being a board written by the test (see
// BoardTests.Board); the server stand-in runs in this process (see ServerTests).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test signs in, sets up the profile and the cached stage, and then plays through Player.
/// Most tests end by requiring PlayerLoop.Errors to be empty.
/// </summary>
public class PlayTests : PlayerTest
{

    // Signs in (as the guest, or with Facebook), having chosen a fish and reached the level, with power-ups; the
    // stage is cached with the board as that level. Taps the level map's play button: the start dialog opens.
    private string ToStartDialog(int level, BoardTests.Board board, string login = "guest", DaojuTypeNew power = DaojuTypeNew.Lightning)
    {
        Player.Start();
        // The sign-in button is waited for until it exists, because it appears only after the
        // start screen loads.
        ShowWhenFound("Canvas/startgame/login/" + login);
        Player.Run("tap Canvas/startgame/login/" + login);
        ShowWhenFound("Canvas/stageselector/list/stageitem(Clone)[1]/status");
        Profile me = DataCenter.Instance.CurrentProfile;
        // The profile is edited after sign-in and before the map opens: a saved fish keeps the
        // guide away, the level is set, and one power-up of the chosen type is stored for this
        // user.
        me.fish = 1;
        me.SaveFish();
        me.UpdateLevelNumber(level);
        new UserDaoju { type = power, userid = me.userid, count = 1 }.SaveToDatabase();
        // The stage file and its version key are written before the stage is opened, so the map
        // and the level take the test's board.
        BoardTests.WriteStage(Path.Combine(DataDir, "stage_0.db"), level, board);
        PlayerPrefs.SetInt("StagesVersion/stage_0", 1);
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhenFound("Canvas/levelscene/play");
        Player.Run("tap Canvas/levelscene/play");
        ShowWhenFound("Canvas/tips_startgame(Clone)/play");
        // A short wait lets the dialog fill in its level, moves and goals before it is read.
        Player.Wait(0.1f);
        return Player.Show();
    }

    // Play in the start dialog: the game scene, once its board takes input.
    private string Play()
    {
        Player.Run("tap Canvas/tips_startgame(Clone)/play");
        // The firework button marks the game UI as built. The extra second lets the board take
        // input.
        ShowWhenFound("Canvas/maingame(Clone)/RightPanel/firework");
        Player.Wait(1);
        return Player.Show();
    }

    /// <summary>
    /// A board with one shell to collect and ten moves. In AWonLevel the single swipe at column 1,
    /// row 0 upward wins it.
    /// </summary>
    private static readonly BoardTests.Board OneShell = new BoardTests.Board { Rows = new[] { ". . . . .", "0p1 5 0 . .", ". 0 . . ." }, Shells = 1, Moves = 10 };

    [Fact]
    public void ALevelStartsFromTheMapWithAPowerUpAndShowsItsBoardMovesAndGoals()
    {
        string dialog = ToStartDialog(7, OneShell);
        Assert.Contains("Canvas/tips_startgame(Clone)/level/number: 7", dialog);
        Assert.Contains("Canvas/tips_startgame(Clone)/move/moves: 10", dialog);
        Assert.Contains("Canvas/tips_startgame(Clone)/collection/collectpanel(Clone)/collectitem(Clone)/count: 1", dialog);
        Assert.Contains("Canvas/tips_startgame(Clone)/daoju/daojuitem(Clone)[2]/count/Text: 1", dialog);
        // Item [2] holds the one Lightning saved for this user. Tapping it takes the power-up into
        // the level.
        Player.Run("tap Canvas/tips_startgame(Clone)/daoju/daojuitem(Clone)[2]");

        string game = Play();
        Assert.StartsWith("scene: GameMain", game);
        Assert.Contains("Canvas/maingame(Clone)/LeftPanel/level/number: 7", game);
        Assert.Contains("board: level 7, moves 10", game);
        Assert.Contains("goals: shell 0/1", game);
        // Exactly one Lighting chip is on the board, placed by the power-up.
        Assert.Single(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>(), c => c != null && c.type == ChipType.Lighting);
        // The count list is indexed by the type's value minus 21. The one Lightning has been
        // spent.
        Assert.Equal(0, DaojuManager.ReadUserDaojuCount(8)[(int)DaojuTypeNew.Lightning - 21].count);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TapsAndSwipesSwapChipsIntoMatches()
    {
        // This board sets no move count, and it starts with 20: one swipe leaves 19.
        ToStartDialog(7, new BoardTests.Board { Rows = new[] { ". . . . . .", "0 5 0 . . .", ". 0 . 0 5 0", ". . . . 0 ." }, Shells = 1 });
        Play();
        Player.Run("swipe 1 1 up");
        Player.Wait(1);
        Assert.Contains("board: level 7, moves 19", Player.Show());
        // Tapping two neighbouring cells swaps them as one move, taking the count from 19 to 18.
        // The side panel shows the same 18.
        Player.Run("tap 4 0");
        Player.Run("tap 4 1");
        Player.Wait(1);
        string shown = Player.Show();
        Assert.Contains("board: level 7, moves 18", shown);
        Assert.Contains("Canvas/maingame(Clone)/LeftPanel/move/moves: 18", shown);
        Assert.DoesNotContain(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>(), c => c != null && c.type == ChipType.Haigui);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AWonLevelShowsItsRewardsSavesThemAndOpensTheNextLevel()
    {
        // A random fifteen-digit id gives each run a fresh Facebook user on the server.
        string me = System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();
        Environment.SetEnvironmentVariable("FB_USER_ID", me);
        ToStartDialog(7, OneShell, "facebook");
        Play();
        Player.Run("swipe 1 0 up");
        ShowWhenFound("Canvas/endgamesuccess(Clone)/continue");
        // 5.6 s lets the star animation reach its third-star state.
        Player.Wait(5.6f);
        Assert.Equal("StarShow3", GamePlayer.Find("Canvas/endgamesuccess(Clone)/star").GetComponent<Animator>().CurrentState);
        Player.Wait(2);
        string shown = Player.Show();
        // Of ten moves one was used, so nine remain. The level reward of 100 coins and 50 xp is
        // joined by 9 coins and 90 xp for the moves left, for sums of 109 and 140.
        Assert.Contains("Canvas/endgamesuccess(Clone)/levelreward/jinbi/text: 100", shown);
        Assert.Contains("Canvas/endgamesuccess(Clone)/levelreward/xp/text: 50", shown);
        Assert.Contains("Canvas/endgamesuccess(Clone)/movereward/jinbi/text: 9", shown);
        Assert.Contains("Canvas/endgamesuccess(Clone)/movereward/xp/text: 90", shown);
        Assert.Contains("Canvas/endgamesuccess(Clone)/coinsum/text: 109", shown);
        Assert.Contains("Canvas/endgamesuccess(Clone)/xpsum/text: 140", shown);
        // The three stars, the next level (8) and one point of ShellCollector are all saved for
        // this user.
        Assert.Equal(3, Stars.ReadStarsDictionary(me, 0)[7].star);
        Assert.Equal(8, Profile.CreateUserProfile(me).currentLevelNumber);
        Assert.Equal(1, Achievements.ReadAllAchievement(me, out int rows)[(int)Achievements.AchievementId.ShellCollector].score);

        Player.Run("tap Canvas/endgamesuccess(Clone)/continue");
        shown = ShowWhenFound("MapRoot/maproot(Clone)/LayerNear/number/levelnumber(Clone)[6]");
        Assert.Contains("map: level 7: open, 3 stars", shown);
        Assert.Contains("map: level 8: portal", shown);
        Assert.Contains("Canvas/levelscene/play/number: 8", shown);
        // After two seconds the server reports level 8 for this user, so the progress was sent to
        // it.
        Player.Wait(2);
        Assert.Contains("\"currentLevelNumber\":8", Post("getusersscore.php", "{\"data\":[\"" + me + "\"]}"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData("endgamefail_nomove", "continue")]
    [InlineData("endgamefail_notime", "continue")]
    [InlineData("endgamefail_jellyfish", "continue")]
    [InlineData("endgamefail_nomove", "close")]
    public void ALostLevelContinuesForDiamondsOrEndsWithAHeartAndRetries(string screen, string button)
    {
        // The jellyfish board is lost through its jellyfish goal. The others collect two shells:
        // the nomove board has one move, the notime board has three seconds and no move count.
        BoardTests.Board board = screen == "endgamefail_jellyfish"
            ? new BoardTests.Board { Rows = new[] { "0 5 0 . 0 5 0", ". 0 . .j . 0 ." }, Jellyfish = 2, JellyfishBorn = 0 }
            : new BoardTests.Board { Rows = OneShell.Rows, Shells = 2, Moves = screen == "endgamefail_nomove" ? 1 : 0, Time = screen == "endgamefail_notime" ? 3 : 0 };
        ToStartDialog(7, board);
        Play();
        // The notime board is lost by its clock without a swipe.
        if (screen != "endgamefail_notime") Player.Run("swipe 1 0 up");
        if (screen == "endgamefail_jellyfish")
        {
            // On the jellyfish board a second swipe follows once the first has resolved.
            Player.Wait(1.5f);
            Player.Run("swipe 5 0 up");
        }
        // The second argument allows up to six for the fail screen to appear.
        ShowWhenFound("Canvas/" + screen + "(Clone)/continue", 6);
        Player.Wait(0.1f);
        // Continuing costs 15 diamonds.
        Assert.Contains("Canvas/" + screen + "(Clone)/continue/cost: x15", Player.Show());
        Player.Run("tap Canvas/" + screen + "(Clone)/" + button);
        Player.Wait(3);
        string shown = Player.Show();
        Profile me = DataCenter.Instance.CurrentProfile;
        if (button == "continue")
        {
            // Continuing leaves 5 diamonds, adds five moves or about 27 to 28 seconds or keeps the
            // jellyfish goal at 1/2 depending on the screen, and puts a Dynamite chip on the
            // board.
            Assert.Equal(5, me.diamondCount);
            Assert.Matches(screen == "endgamefail_nomove" ? "board: level 7, moves 5\n" : screen == "endgamefail_notime" ? "board: level 7, time 2[78] s\n" : "goals: jellyfish 1/2\n", shown);
            Assert.Contains(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>(), c => c != null && c.type == ChipType.Dynamite);
            if (screen == "endgamefail_notime")
            {
                // Waits up to 32 for the clock to run out again. The second fail of the same play
                // shows image2.
                ShowWhenFound("Canvas/" + screen + "(Clone)/continue", 32); // the second fail of the play offers two
                Assert.NotNull(GamePlayer.Find("Canvas/" + screen + "(Clone)/image2"));
            }
        }
        else
        {
            // Closing the fail screen costs a heart, which is saved: 2 remain.
            Assert.Contains("Canvas/tips_endgame(Clone)/heart/text: 2", shown);
            Assert.Equal(2, Profile.CreateUserProfile(me.userid).CurrentHeart);
            Player.Run("tap Canvas/tips_endgame(Clone)/retry");
            ShowWhenFound("Canvas/tips_startgame(Clone)/play");
            Player.Wait(0.1f);
            // Retrying replays the same board with one move and does not charge another heart on
            // entry.
            Assert.Contains("board: level 7, moves 1", Play());
            Assert.Equal(2, me.CurrentHeart);
            Player.Run("swipe 1 0 up");
            ShowWhenFound("Canvas/" + screen + "(Clone)/continue", 6);
            // After a retry, the next fail is the new play's first, so image2 is absent.
            Assert.Null(GamePlayer.Find("Canvas/" + screen + "(Clone)/image2")); // a new play: its first fail
        }
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheHammerPassesTheLevelFromTheMap()
    {
        ToStartDialog(8, OneShell, power: DaojuTypeNew.Hammer);
        // Item [5] holds the saved hammer. Its confirm dialog must be accepted.
        Player.Run("tap Canvas/tips_startgame(Clone)/daoju/daojuitem(Clone)[5]");
        ShowWhenFound("Canvas/tips_hammerconfirm(Clone)/ok");
        Player.Run("tap Canvas/tips_hammerconfirm(Clone)/ok");
        Player.Wait(4);
        string shown = Player.Show();
        // The hammer passes level 8 with no stars, opens level 9 and is spent.
        Assert.Contains("map: level 8: open, 0 stars", shown);
        Assert.Contains("map: level 9: portal", shown);
        Assert.Equal(9, DataCenter.Instance.CurrentProfile.currentLevelNumber);
        Assert.Equal(0, DaojuManager.ReadUserDaojuCount(8)[(int)DaojuTypeNew.Hammer - 21].count);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static string Post(string call, string json)
    {
        using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
        {
            System.Net.Http.StringContent body = new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
            // The call blocks on Result, so the reply body is returned as a string to the
            // synchronous test.
            return client.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/" + call, body).Result.Content.ReadAsStringAsync().Result;
        }
    }
}
