// The game's talk with its server through the game's own callers (the start screen's sign-in, the stage
// download), against the server stand-in (stubs/GameServer) run in this process.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServerTests : GameTest
{
    // Every test of this assembly talks to the stand-in: it starts with the assembly, on a free port of
    // 127.0.0.1, before anything reads GAME_SERVER_URL.
    [ModuleInitializer]
    internal static void StartServer()
    {
        var server = GameServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Urls.First());
    }

    public override void Dispose()
    {
        Facebook.Unity.FB.LogOut();
        Environment.SetEnvironmentVariable("FB_USER_ID", null);
        base.Dispose();
    }

    // Runs frames, giving the requests in the background time, until done() holds (10 s at most).
    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            PlayerLoop.Frame(GamePlayer.FrameTime);
            Thread.Sleep(10);
        }
        Assert.True(done());
        Assert.Empty(PlayerLoop.Errors);
    }

    // The start screen with what it needs around it; it checks the version, then shows the sign-in buttons.
    private static StartGameLoadingUIManager StartScreen()
    {
        Spawn<ServerWrapper>();
        Spawn<DataCenter>();
        Spawn<AudioManager>();
        Spawn<FacebookManager>();
        Spawn<LevelInfoWrapper>();
        StartGameLoadingUIManager screen = Spawn<StartGameLoadingUIManager>();
        screen.loginButtonRoot = new GameObject("login");
        screen.progressBarRoot = new GameObject("progress");
        screen.facebookButton = new GameObject("facebook").AddComponent<Button>();
        screen.guestButton = new GameObject("guest").AddComponent<Button>();
        screen.progressBarText = new GameObject("text").AddComponent<Text>();
        GameObject bar = new GameObject("bar");
        bar.AddComponent<Image>();
        screen.progressBar = bar.AddComponent<ProgressRadialBehaviour>();
        screen.bubbleAudioSource = screen.gameObject.AddComponent<AudioSource>();
        screen.gameObject.AddComponent<Animator>();
        screen.loginButtonRoot.SetActive(false);
        RunUntil(() => screen.loginButtonRoot.activeSelf);
        return screen;
    }

    // Starts the game on a device (a data folder of its own) and signs in with Facebook, which syncs the
    // profile, stars and achievements, until the start screen hides.
    private Profile SignIn(string userId, string device)
    {
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateDirectory(Path.Combine(DataDir, device)).FullName);
        Environment.SetEnvironmentVariable("FB_USER_ID", userId);
        Facebook.Unity.FB.LogOut();
        StartScreen().OnFacebookClick();
        RunUntil(() => DataCenter.Instance.CurrentProfile != null);
        return DataCenter.Instance.CurrentProfile;
    }

    // A request of the game's own, answered.
    private static string Answer(WWW www)
    {
        RunUntil(() => www.isDone);
        Assert.Null(www.error);
        return www.text;
    }

    private static string NewUser()
    {
        return System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();
    }

    [Fact]
    public void TheVersionCheckGivesEachStageItsVersion()
    {
        StartScreen();
        Assert.Equal(2, LevelInfoWrapper.Instance.stageVersionArray.Length);
        Assert.All(LevelInfoWrapper.Instance.stageVersionArray, v => Assert.True(v > 0));
    }

    [Fact]
    public void AProfileIsStoredAndReadBackByAnotherDevice()
    {
        string me = NewUser();
        Profile phone = SignIn(me, "phone");
        Assert.Equal(2000, phone.goldCount);
        phone.UpdateLevelNumber(5);
        phone.SaveCoinCount(1234);
        SignIn(me, "phone"); // the phone's profile is further on: the server stores it

        Profile tablet = SignIn(me, "tablet");
        Assert.Equal(5, tablet.currentLevelNumber);
        Assert.Equal(1234, tablet.goldCount);
    }

    [Fact]
    public void MoreXpAtTheSameLevelComesDownToADeviceThatHasThatLevel()
    {
        string me = NewUser();
        SignIn(me, "tablet");
        Profile phone = SignIn(me, "phone");
        phone.xp = 300;
        phone.SaveXp();
        SignIn(me, "phone"); // the same level with more xp: the server stores it

        // The tablet, still at that level, takes the server's copy.
        Assert.Equal(300, SignIn(me, "tablet").xp);
    }

    [Fact]
    public void StarsGoUpFromOneDeviceAndDownToAnother()
    {
        string me = NewUser();
        SignIn(me, "phone");
        new Stars(1, 3, 120, me).InsertToDatabase();
        SignIn(me, "phone"); // stars above the server's max level go up

        SignIn(me, "tablet");
        Stars level1 = Stars.ReadStarsDictionary(me, 1)[1];
        Assert.Equal(3, level1.star);
        Assert.Equal(120, level1.xp);
    }

    [Fact]
    public void AchievementsAreSyncedAndOnlyRise()
    {
        string me = NewUser();
        SignIn(me, "phone");
        Achievements.AddAchievements(Achievements.AchievementId.BigWinner, 5);
        SignIn(me, "phone");

        SignIn(me, "tablet");
        Achievements.AddAchievements(Achievements.AchievementId.BigWinner, -4);
        SignIn(me, "tablet"); // the lower score goes up, the server's higher one comes back
        int length;
        Assert.Equal(5, Achievements.ReadAllAchievement(me, out length)[(int)Achievements.AchievementId.BigWinner].score);
    }

    [Fact]
    public void TheTimestampIsTheServersClock()
    {
        StartScreen();
        TimestampModel time = JsonUtility.FromJson<TimestampModel>(Answer(ServerWrapper.Instance.GetTimeStamp(new UserIdModel { userid = "1" })));
        Assert.True(time.status);
        Assert.InRange(time.time, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);
    }

    // Players stored as the level scene updates them; a page of the level board, ranks 2 and 3.
    [Fact]
    public void ALeaderboardPageRanksTheStoredPlayers()
    {
        StartScreen();
        string[] names = { "Ann", "Bob", "Cid" };
        for (int i = 0; i < names.Length; i++)
        {
            ProfileModel pm = new ProfileModel { userid = NewUser(), name = names[i], maxHeart = 4, currentLevelNumber = 1000000 + i };
            Answer(ServerWrapper.Instance.UpdateProfile(pm));
        }
        LeaderboardModel lm = new LeaderboardModel { userid = "1", type = (int)TipsUIManagerLeaderboard.LeaderboardType.GlobalLevel, limitstart = 1, limitend = 3 };
        GlobalPlayerCollection page = JsonUtility.FromJson<GlobalPlayerCollection>(Answer(ServerWrapper.Instance.GetLeaderboard(lm)));
        Assert.True(page.status);
        Assert.Equal(new[] { "Bob", "Ann" }, page.data.Select(p => p.name));
        Assert.Equal("1000001", page.data[0].score);
    }

    // As the stage scene does: every stage of the version check is downloaded, then one is chosen and loaded.
    [Fact]
    public void AStageIsDownloadedAndItsLevelsLoaded()
    {
        StartScreen();
        DataCenter.Instance.InitUserData("1");
        LevelInfoWrapper stages = LevelInfoWrapper.Instance;
        stages.daojuSpriteArray = new Sprite[0];
        stages.daojuItem = new GameObject("daoju").AddComponent<DaojuItem>();
        stages.daojuItem.imgPic = new GameObject("pic").AddComponent<Image>();
        stages.DownloadStage();
        RunUntil(() => stages.StageItemList.All(si => si.loadComplete));

        StageItem last = stages.StageItemList.Last();
        stages.LoadStage(last);
        RunUntil(() => stages.mapRootGameObject != null);
        Assert.True(File.Exists(Path.Combine(DataDir, "stage_" + last.stageNumber + ".db")));
        for (int n = last.startLevel; n <= last.endLevel; n++)
        {
            Level level = stages.GetCompleteLevelInfo(n);
            Assert.True(level.movesLimit > 0 || level.timeLimit > 0);
            Assert.NotEmpty(level.chipSets);
            // A level read whole (one outside the preloaded range) has the same goals.
            Level whole = new Level(DataCenter.Instance.StageDbAccess, n);
            Assert.Equal((level.levelgoalrequired_shell, level.levelgoalrequired_diamond, level.levelgoalrequired_haixing),
                (whole.levelgoalrequired_shell, whole.levelgoalrequired_diamond, whole.levelgoalrequired_haixing));
        }
        Assert.NotNull(stages.mapRootGameObject.transform.Find("LayerNear/level"));
    }

    // A stage chosen as its card does, whose bundle the server has not got: the level scene shows
    // the network error, whose button goes back to the stages.
    [Fact]
    public void AStageBundleThatCannotBeHadShowsTheNetworkError()
    {
        GamePlayer player = new GamePlayer(TextWriter.Null);
        player.Start();
        player.Wait(3);
        player.Run("tap Canvas/startgame/login/guest");
        player.Wait(5);
        SceneLoader.Instance.LoadLevelScene();
        LevelInfoWrapper.Instance.LoadStage(new StageItem(2) { serverVersion = 1, currentVersion = 1 });
        player.Wait(4);
        Assert.Contains("Canvas/tips_networkerror(Clone)/ok: [button]", player.Show());
        player.Run("tap Canvas/tips_networkerror(Clone)/ok");
        player.Wait(4);
        Assert.StartsWith("scene: StageScene", player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }
}
