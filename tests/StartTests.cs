// The start, as a player runs it through GamePlayer: the start screen's sign-in (guest and through the
// sign-in stand-in), the fade and loading scene between scenes, the stage map, a stage's level map from its
// downloaded bundle, the network-error notice, and the back key's quit dialog. The server stand-in runs in
// this process (see ServerTests); the server-down job runs the player as its own program.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// These xunit tests drive the game through Player text commands (start, tap, drag, key, wait,
/// show) and check the text dumps that come back. They also check game state read directly, such as
/// DataCenter, Profile and PlayerPrefs, and require PlayerLoop.Errors to stay empty. Most tests
/// share StartWith, which signs in and waits for the stage list. The Facebook tests set FB_GRAPH
/// and FB_USER_ID before starting, and Post calls the server at GAME_SERVER_URL directly. The
/// server-down test runs Player.dll as a child process against a port nobody listens on and feeds
/// it a command script on standard input.
/// </summary>
public class StartTests : PlayerTest
{

    // Launches the game and signs in with the given button, up to the stage map with both stages loaded.
    private string StartWith(string button)
    {
        Player.Start();
        // The button is awaited before the tap so the tap finds it on screen.
        ShowWhenFound("Canvas/startgame/login/" + button);
        Player.Run("tap Canvas/startgame/login/" + button);
        // Waiting for the second stage item's status means the dump is taken only after both stage
        // items exist.
        return ShowWhenFound("Canvas/stageselector/list/stageitem(Clone)[1]/status");
    }

    [Fact]
    public void GuestStartReachesTheStageMap()
    {
        string shown = StartWith("guest");
        Assert.StartsWith("scene: StageScene", shown);
        Assert.Contains("stageitem(Clone)[0]/status: game progress", shown);
        Assert.Contains("stageitem(Clone)[1]/status: unlock after level-9", shown);
        Assert.Contains("Canvas/stageselector/info/star: 0/27", shown);
        Assert.Contains("Canvas/stageselector/friends/nologin/facebook: [button]", shown);
        // A guest sign-in leaves the current profile with user id "1", the id the later tests use
        // for their database rows.
        Assert.Equal("1", DataCenter.Instance.CurrentProfile.userid);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void FacebookStartSyncsWithTheServerAndListsTheFriends()
    {
        string graph = Path.Combine(DataDir, "graph.json");
        // The graph file gives the signed-in user one friend, id "2", with an empty picture URL.
        File.WriteAllText(graph, "{\"me/friends\":{\"data\":[{\"id\":\"2\",\"name\":\"Bob\",\"picture\":{\"data\":{\"url\":\"\"}}}]}}");
        Environment.SetEnvironmentVariable("FB_GRAPH", graph);
        Environment.SetEnvironmentVariable("FB_USER_ID", "100");
        // The friend's profile is put on the server before the start, so the sign-in finds it
        // there.
        Post("getuserprofile.php", "{\"userid\":\"2\",\"name\":\"Bob\",\"maxHeart\":4,\"currentLevelNumber\":2}");

        string shown = StartWith("facebook");
        Assert.Contains("stageitem(Clone)[0]/status: game progress", shown);
        Assert.Contains("Canvas/stageselector/friends/list/stagefrienditem(Clone)[0]/rank: 2", shown);
        Assert.Contains("Canvas/stageselector/friends/list/stagefrienditem(Clone)[1]/rank: 1", shown);
        Profile me = Profile.CreateUserProfile("100");
        Assert.Equal(1, me.currentLevelNumber);
        Assert.Equal(2000, me.goldCount);
        // The server's score lookup for "100" returns that user's record, which shows the start
        // pushed the local profile to the server.
        Assert.Contains("\"userid\":\"100\"", Post("getusersscore.php", "{\"data\":[\"100\"]}"));
        Assert.Empty(PlayerLoop.Errors);
    }

    // The friends' scores fail to load (the server has no such page): the start goes on without them.
    [Fact]
    public void FacebookStartGoesOnWhenTheFriendsScoresFailToLoad()
    {
        Environment.SetEnvironmentVariable("FB_USER_ID", "101");
        // The private static URL field is read through reflection so it can be bent and then put
        // back.
        FieldInfo scores = typeof(ServerWrapper).GetField("url_get_users_score", BindingFlags.NonPublic | BindingFlags.Static);
        string url = (string)scores.GetValue(null);
        // Appending ".missing" sends the friends' score request to a page the server does not
        // have.
        scores.SetValue(null, url + ".missing");
        try { Assert.StartsWith("scene: StageScene", StartWith("facebook")); }
        finally { scores.SetValue(null, url); }
        Assert.Empty(PlayerLoop.Errors);
    }

    private static string Post(string call, string json)
    {
        using (HttpClient client = new HttpClient())
        {
            StringContent body = new StringContent(json, Encoding.UTF8, "application/json");
            // The call blocks on Result and returns the response body whatever its status code.
            return client.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/" + call, body).Result.Content.ReadAsStringAsync().Result;
        }
    }

    [Fact]
    public void SceneChangeFadesOutThenShowsALoadingTip()
    {
        Player.Start();
        ShowWhenFound("Canvas/startgame/login/guest");
        Player.Run("tap Canvas/startgame/login/guest");
        // This polls up to 200 times at 0.1 each, stopping as soon as the main camera carries a
        // FadeScreenManager.
        for (int i = 0; i < 200 && Camera.main.GetComponent<FadeScreenManager>() == null; i++) Player.Wait(0.1f);
        // The pattern needs the dump to begin in StartGame and to hold a line that is exactly
        // "fade" after it.
        Assert.Matches("^scene: StartGame\n(.*\n)*fade\n", Player.Show());
        string arrived = ShowWhenFound("Canvas/stageselector");
        Assert.StartsWith("scene: StageScene", arrived);
        // The tip text only has to begin with a capital letter.
        Assert.Matches("passed SwitchScene: Canvas/switchscene/tip: [A-Z]", arrived);
    }

    [Fact]
    public void ChoosingAStageLoadsItsBundleAndShowsItsLevelMap()
    {
        StartWith("guest");
        // Level 1 won with 2 stars, and its gift of power-ups taken.
        DataCenter.Instance.CurrentProfile.UpdateLevelNumber(2);
        new Stars(1, 2, 50, "1").InsertToDatabase();
        new UserDaoju { type = DaojuTypeNew.Add5Moves, userid = "1", isGetFree = true }.SaveToDatabase();
        // Tapping the first stage's background starts its bundle download and then opens the level
        // scene.
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");

        string shown = ShowWhenFound("MapRoot/maproot(Clone)/LayerNear/number/levelnumber(Clone)");
        Assert.StartsWith("scene: LevelScene", shown);
        Assert.Contains("map: level 1: open, 2 stars", shown);
        Assert.Contains("Canvas/levelscene/heart/number: 3", shown);
        Assert.Contains("Canvas/levelscene/coin/number: 2000", shown);
        Assert.Contains("Canvas/levelscene/diamond/number: 20", shown);
        // The downloaded stage database lands in DataDir, and its version is stored under
        // "StagesVersion/stage_0".
        Assert.True(File.Exists(Path.Combine(DataDir, "stage_0.db")));
        Assert.Equal(1, PlayerPrefs.GetInt("StagesVersion/stage_0"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ServerDownShowsTheNetworkErrorWhoseButtonGoesBackToTheStart()
    {
        // Binding port 0 makes the OS pick a free port. Stopping the listener right away leaves
        // that port closed, so the player's connections to it are refused.
        TcpListener closed = new TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["GAME_SERVER_URL"] = "http://127.0.0.1:" + port;
        using (Process run = Process.Start(info))
        {
            // Script: wait, dump, tap the error's ok, wait, dump again, quit. Closing standard
            // input marks the end of the script.
            run.StandardInput.Write("wait 2\nshow\ntap Canvas/tips_networkerror(Clone)/ok\nwait 2\nshow\nquit\n");
            run.StandardInput.Close();
            // Standard error is drained in the background so the child cannot block on a full
            // error pipe while standard output is read to its end.
            run.StandardError.ReadToEndAsync();
            // Two dumps split on "scene: " give three parts: any text before the first dump, then
            // the first dump, then the second.
            string[] shows = run.StandardOutput.ReadToEnd().Split("scene: ");
            run.WaitForExit();
            Assert.Equal(3, shows.Length);
            Assert.Contains("Canvas/tips_networkerror(Clone)/message: Network error.", shows[1]);
            Assert.StartsWith("StartGame", shows[2]);
            Assert.Contains("passed SwitchScene", shows[2]);
            Assert.Contains("Canvas/tips_networkerror(Clone)/ok: [button]", shows[2]);
            // The second dump, taken back at StartGame, must hold no exception text.
            Assert.DoesNotContain("Exception", shows[2]);
        }
    }

    // The stage map's Facebook sign-in, cancelled (no FB_USER_ID): the level map gives no first sign-in reward.
    [Fact]
    public void ACancelledFacebookSignInEarnsNoFirstSignInReward()
    {
        StartWith("guest");
        Tap("Canvas/stageselector/friends/nologin/facebook", 1);
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhen("map: level 1: ");
        // Gold stays at 2000, the same count a guest start shows in the level map.
        Assert.Equal(2000, Profile.CreateUserProfile("1").goldCount);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void DragOnTheStageMapStepsOneStageWhenLongerThanATenthOfTheScreen()
    {
        StartWith("guest");
        // This drag spans 400 units leftwards, and the later rightward drag also spans 400. The
        // last drag spans only 100, and the assert shows it leaves the stage unchanged.
        Player.Run("drag 600 300 200 300");
        Assert.Contains("Canvas/stageselector/info/level: 10-16", ShowWhen("Canvas/stageselector/info/star: 0/21", 2));
        Player.Run("drag 200 300 600 300");
        ShowWhen("Canvas/stageselector/info/level: 1-9", 2);
        Player.Run("drag 600 300 500 300");
        Player.Wait(2);
        Assert.Contains("Canvas/stageselector/info/level: 1-9", Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void BackKeyOpensTheQuitDialogWhoseButtonsCloseItOrQuit()
    {
        StartWith("guest");
        Player.Run("key escape");
        Player.Wait(0.5f);
        Assert.Contains("Canvas/tips_quitgame(Clone)/ok: [button]", Player.Show());
        Player.Run("tap Canvas/tips_quitgame(Clone)/close");
        Player.Wait(0.5f);
        Assert.DoesNotContain("tips_quitgame", Player.Show());
        // Closing the dialog leaves no quit request behind.
        Assert.False(PlayerLoop.QuitRequested);

        Player.Run("key escape");
        Player.Wait(0.5f);
        Player.Run("tap Canvas/tips_quitgame(Clone)/ok");
        // Once ok has asked to quit, the wait command reports false and QuitRequested is set.
        Assert.False(Player.Run("wait 0.5"));
        Assert.True(PlayerLoop.QuitRequested);
        Assert.Empty(PlayerLoop.Errors);
    }
}
