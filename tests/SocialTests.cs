// The social jobs as a player runs them through GamePlayer, signed in through the sign-in stand-in with a
// graph file (FB_GRAPH) of friends, invitable friends and requests, the friends' scores on the server
// stand-in (run in this process, see ServerTests): invite, ask for hearts, help friends, the inbox and
// the leaderboards; then the rules they rest on (who may be helped or asked, what a collected request
// credits, the ranking order).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class SocialTests : PlayerTest
{
    private readonly string graph;
    private readonly string me = System.Random.Shared.NextInt64(100000000000000, 999999999999999).ToString();

    // Bob is short of hearts and Cat has hers all; Dan and Eve may be invited. Bob sent a heart and
    // asks for one, Cat sent coins and diamonds (request data: FacebookManager.RequestType).
    private const string Graph = """
        {
          "me/friends": { "data": [
            { "id": "7102", "name": "Bob", "picture": { "data": { "url": "" } } },
            { "id": "7103", "name": "Cat", "picture": { "data": { "url": "" } } } ] },
          "me/invitable_friends": { "data": [
            { "id": "AV1", "name": "Dan", "picture": { "data": { "url": "" } } },
            { "id": "AV2", "name": "Eve", "picture": { "data": { "url": "" } } } ] },
          "me/apprequests": { "data": [
            { "id": "900_1", "from": { "id": "7102", "name": "Bob" }, "data": "1" },
            { "id": "901_1", "from": { "id": "7103", "name": "Cat" }, "data": "2" },
            { "id": "902_1", "from": { "id": "7103", "name": "Cat" }, "data": "3" },
            { "id": "903_1", "from": { "id": "7102", "name": "Bob" }, "data": "0" } ] }
        }
        """;

    // Four friends: a heart sent to Dov and an ask sent to Bob are still pending.
    private const string FourFriends = """
        {
          "me/friends": { "data": [
            { "id": "7102", "name": "Bob", "picture": { "data": { "url": "" } } },
            { "id": "7103", "name": "Cat", "picture": { "data": { "url": "" } } },
            { "id": "7104", "name": "Dov", "picture": { "data": { "url": "" } } },
            { "id": "7105", "name": "Eli", "picture": { "data": { "url": "" } } } ] },
          "apprequests_sent": { "data": [
            { "id": "950_7104", "to": { "id": "7104" }, "data": "1" },
            { "id": "951_7102", "to": { "id": "7102" }, "data": "0" } ] }
        }
        """;

    private const string Canvas = "Canvas/levelscene/";

    public SocialTests()
    {
        graph = Path.Combine(DataDir, "graph.json");
        Environment.SetEnvironmentVariable("FB_GRAPH", graph);
        Environment.SetEnvironmentVariable("FB_USER_ID", me);
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann");
        Store("7102", "Bob", 1, 5, "\"currentLevelNumber\":7,\"stars\":900009,\"xp\":900300,\"achievements\":900000002");
        Store("7103", "Cat", 4, 4, "\"currentLevelNumber\":3,\"stars\":900012,\"xp\":900500,\"achievements\":900000001");
    }

    // A friend's profile as the server stores it: hearts and the scores of the leaderboards.
    private static void Store(string id, string name, int hearts, int maxHearts, string scores = "\"currentLevelNumber\":1")
    {
        using (HttpClient client = new HttpClient())
        {
            string json = "{\"userid\":\"" + id + "\",\"name\":\"" + name + "\",\"currentHeart\":" + hearts + ",\"maxHeart\":" + maxHearts + "," + scores + "}";
            client.PostAsync(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/updateuserprofile.php",
                new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }
    }

    // Launches the game with the graph file and signs in through the stand-in, up to the stage map.
    private void SignIn(string graphJson = Graph)
    {
        File.WriteAllText(graph, graphJson);
        Player.Start();
        ShowWhen("Canvas/startgame/login/facebook: [button]");
        Player.Run("tap Canvas/startgame/login/facebook");
        ShowWhen("stageitem(Clone)[1]/status: ");
    }

    // Signs in and opens the first stage's level map.
    private void ToLevelMap(string graphJson = Graph)
    {
        SignIn(graphJson);
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhen("map: level 1: ");
    }

    // The requests sent so far, as "to:data" (data is the request type).
    private string[] Sent()
    {
        JsonArray sent = JsonNode.Parse(File.ReadAllText(graph))["apprequests_sent"]?["data"]?.AsArray() ?? new JsonArray();
        return sent.Select(r => r["to"]["id"] + ":" + r["data"]).ToArray();
    }

    private string[] Received()
    {
        return JsonNode.Parse(File.ReadAllText(graph))["me/apprequests"]["data"].AsArray().Select(r => (string)r["id"]).ToArray();
    }

    // The names of the rows of a list item, in the list's order, as show prints them.
    private static string[] Names(string shown, string item)
    {
        return Regex.Matches(shown, item + @"\(Clone\)(?:\[\d+\])?/name: (.*)").Select(m => m.Groups[1].Value.Trim()).ToArray();
    }

    private int Achievement(Achievements.AchievementId id)
    {
        int length;
        return Achievements.ReadAllAchievement(me, out length)[(int)id].score;
    }

    [Fact]
    public void InviteSendsTheCheckedInvitableFriendsAnAppRequest()
    {
        ToLevelMap();
        Tap(Canvas + "setting/button");
        Tap(Canvas + "setting/setting_panel/button3");
        string dialog = ShowWhen("Canvas/tips_invitefriend(Clone)/scrollrect/list/listiteminvite(Clone)[1]/name: Eve");
        Assert.Contains("listiteminvite(Clone)[0]/name: Dan", dialog);

        Tap("Canvas/tips_invitefriend(Clone)/scrollrect/list/listiteminvite(Clone)[1]/toggle");
        string after = Tap("Canvas/tips_invitefriend(Clone)/send", 1);
        Assert.Equal(new[] { "AV1:4" }, Sent());
        Assert.DoesNotContain("tips_invitefriend", after);
        Assert.Equal(1, Achievement(Achievements.AchievementId.SocialExpert));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AskingForHeartsSendsARequestRememberedPerFriend()
    {
        ToLevelMap();
        Tap(Canvas + "heart");
        Tap(Canvas + "heart/popup/button4");
        const string list = "Canvas/tips_askfriend(Clone)/scrollrect/list/";
        ShowWhen(list + "listiteminvite(Clone)[1]/name: Cat");

        Tap(list + "listiteminvite(Clone)[1]/toggle");
        Tap("Canvas/tips_askfriend(Clone)/ask", 1);
        Assert.Equal(new[] { "7102:0" }, Sent());
        Assert.Matches("^[0-9]+_7102$", PlayerPrefs.GetString("7102" + Friend.AskHeartKey));
        Assert.False(PlayerPrefs.HasKey("7103" + Friend.AskHeartKey));

        Tap(Canvas + "heart");
        string again = Tap(Canvas + "heart/popup/button4");
        Assert.Contains(list + "listiteminvite(Clone)/name: Cat", again);
        Assert.DoesNotContain("Bob", again);
        Assert.Empty(PlayerLoop.Errors);
    }

    // Twelve friends on each tab: past ten rows the list grows a line for every two, from its own size each time.
    [Fact]
    public void TheAskListKeepsItsHeightWhenTheTabsSwitch()
    {
        string rows(string id) => string.Join(",", Enumerable.Range(10, 12).Select(i => "{\"id\":\"" + id + i + "\",\"name\":\"F\",\"picture\":{\"data\":{\"url\":\"\"}}}"));
        ToLevelMap("{\"me/friends\":{\"data\":[" + rows("71") + "]},\"me/invitable_friends\":{\"data\":[" + rows("AV") + "]}}");
        Tap(Canvas + "heart");
        Tap(Canvas + "heart/popup/button4");
        RectTransform list = GamePlayer.Find("Canvas/tips_askfriend(Clone)/scrollrect/list").GetComponent<RectTransform>();
        Assert.Equal(100, list.sizeDelta.y);
        Tap("Canvas/tips_askfriend(Clone)/allfriend");
        Tap("Canvas/tips_askfriend(Clone)/gamefriend");
        Assert.Equal(100, list.sizeDelta.y);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void HelpingSendsHeartsAndCoinsToFriendsWhoNeedThem()
    {
        ToLevelMap();
        Tap(Canvas + "setting/button");
        Tap(Canvas + "setting/setting_panel/button4");
        const string list = "Canvas/tips_helpfriend(Clone)/scrollrect/list/";
        ShowWhen(list + "listhelpitem(Clone)/name: Bob");
        string sent = Tap(list + "listhelpitem(Clone)/send", 1);
        Assert.DoesNotContain("listhelpitem", sent);
        Assert.Equal(new[] { "7102:1" }, Sent());
        Assert.Matches("^[0-9]+_7102$", PlayerPrefs.GetString("7102" + Friend.SendHeartKey));

        string coins = Tap("Canvas/tips_helpfriend(Clone)/sendcoin");
        Assert.Contains(list + "listhelpitem(Clone)[2]/name: Ann", coins); // the player's own row: unchecked
        Tap(list + "listhelpitem(Clone)[2]/toggle");
        Tap("Canvas/tips_helpfriend(Clone)/send", 1);
        Assert.Equal(new[] { "7102:1", "7102:2", "7103:2" }, Sent());
        Assert.Equal(2, Achievement(Achievements.AchievementId.Philanthropist));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheInboxCreditsCollectedGiftsAndAnswersAnAskWithAHeart()
    {
        ToLevelMap();
        Profile profile = DataCenter.Instance.CurrentProfile;
        long gold = profile.goldCount; // with the first sign-in's reward
        Assert.Contains(Canvas + "message/notice/Text: 4", Player.Show());
        const string list = "Canvas/tips_messagebox(Clone)/scrollrect/list/";
        string inbox = Tap(Canvas + "message");
        Assert.Contains(list + "listmessageitem(Clone)[0]/message: Send you one heart!", inbox);
        Assert.Contains(list + "listmessageitem(Clone)[3]/name: Bob", inbox);

        Tap("Canvas/tips_messagebox(Clone)/collect", 2);
        Assert.Equal(new long[] { 4, gold + 500, 40 }, new[] { profile.CurrentHeart, profile.goldCount, profile.diamondCount });
        Assert.Equal(new[] { "903_1" }, Received());

        string ask = Tap(Canvas + "message");
        Assert.Contains(list + "listmessageitem(Clone)/message: Ask for one heart!", ask);
        string answered = Tap("Canvas/tips_messagebox(Clone)/send", 1);
        Assert.Empty(Received());
        Assert.Equal(new[] { "7102:1" }, Sent());
        Assert.DoesNotContain("message/notice", answered);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TheLeaderboardsRankFriendsByTheirScoresAndShowTheGlobalPages()
    {
        SignIn();
        const string list = "Canvas/tips_leaderboard(Clone)/scrollrect/list/listleaderboarditem(Clone)";
        string friends = Tap("Canvas/stageselector/friends/leaderboard");
        Assert.Contains(list + "[0]/name: Bob", friends);
        Assert.Contains(list + "[0]/score: 7", friends);
        Assert.Contains(list + "[2]/name: Ann", friends);
        Assert.Contains("Canvas/tips_leaderboard(Clone)/top5/listtopplayeritem(Clone)[1]/name: Cat", friends);

        Tap("Canvas/tips_leaderboard(Clone)/global");
        string global = Tap("Canvas/tips_leaderboard(Clone)/lefttag/achievement", 2);
        Assert.Contains(list + "[0]/rank: 1", global);
        Assert.Contains(list + "[0]/name: Bob", global);
        Assert.Contains(list + "[0]/score: 900000002", global);
        Assert.Contains(list + "[1]/name: Cat", global);
        Tap("Canvas/tips_leaderboard(Clone)/close"); // its global pages are kept till it goes
        Assert.Empty(PlayerLoop.Errors);
    }

    // Taps within one frame, so each comes before the server answers the one before it.
    private static void TapAtOnce(params string[] paths)
    {
        foreach (string path in paths) GamePlayer.Find(path).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    // The global tab twice, then a ranking and the friend tab, each before the answer: a list shows one
    // page of its own, and the ranking's marker is back on the level at each tab.
    [Fact]
    public void ALeaderboardTabShowsOnlyItsOwnListAndMarker()
    {
        Store("7199", "Top", 5, 5, "\"currentLevelNumber\":999999");
        SignIn();
        const string board = "Canvas/tips_leaderboard(Clone)/";
        Tap("Canvas/stageselector/friends/leaderboard");
        Transform marker = GamePlayer.Find(board + "lefttag/tag").transform;
        Vector3 level = GamePlayer.Find(board + "lefttag/level").transform.localPosition;
        Tap(board + "lefttag/star");
        TapAtOnce(board + "global", board + "global");
        Player.Wait(1);
        Assert.Single(Names(Player.Show(), "listleaderboarditem"), name => name == "Top");
        Assert.Equal(level, marker.localPosition);

        TapAtOnce(board + "lefttag/star", board + "friend");
        Player.Wait(1);
        Assert.Equal(new[] { "Bob", "Cat", "Ann" }, Names(Player.Show(), "listleaderboarditem"));
        Assert.Equal(level, marker.localPosition);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A heart goes to a friend short of hearts with no heart of ours pending, coins to a friend under 5000
    // coins, an ask to a friend with no ask of ours pending. A request id kept for a friend is pending while
    // the graph still answers it; one that no longer answers is forgotten at sign-in.
    [Fact]
    public void WhoMayBeHelpedOrAskedFollowsHeartsCoinsAndPendingRequests()
    {
        Store("7103", "Cat", 4, 4, "\"goldCount\":6000");
        Store("7104", "Dov", 2, 4);
        Store("7105", "Eli", 0, 3);
        PlayerPrefs.SetString("7104" + Friend.SendHeartKey, "950_7104");
        PlayerPrefs.SetString("7105" + Friend.SendHeartKey, "949_7105");
        PlayerPrefs.SetString("7102" + Friend.AskHeartKey, "951_7102");
        PlayerPrefs.SetString("7103" + Friend.AskHeartKey, "948_7103");
        ToLevelMap(FourFriends);
        Assert.False(PlayerPrefs.HasKey("7105" + Friend.SendHeartKey));

        Tap(Canvas + "setting/button");
        Assert.Equal(new[] { "Bob", "Eli" }, Names(Tap(Canvas + "setting/setting_panel/button4"), "listhelpitem"));
        Assert.Equal(new[] { "Bob", "Dov", "Eli", "Ann" }, Names(Tap("Canvas/tips_helpfriend(Clone)/sendcoin"), "listhelpitem"));
        Tap("Canvas/tips_helpfriend(Clone)/close");
        Tap(Canvas + "heart");
        Assert.Equal(new[] { "Cat", "Dov", "Eli" }, Names(Tap(Canvas + "heart/popup/button4"), "listiteminvite"));
        Assert.Empty(PlayerLoop.Errors);
    }

    // Each row collects its own request: a heart is credited only below the maximum, yet deleted either
    // way; an ask is answered with a heart and credits nothing.
    [Fact]
    public void ARowsHeartIsCreditedOnlyBelowTheMaximumAndItsAskAnswered()
    {
        ToLevelMap(Graph.Replace("\"data\": \"2\"", "\"data\": \"1\"")); // Cat sends a heart, not coins
        Profile profile = DataCenter.Instance.CurrentProfile;
        const string rows = "Canvas/tips_messagebox(Clone)/scrollrect/list/listmessageitem(Clone)";
        Tap(Canvas + "message");
        Tap(rows + "[0]/send", 1);
        Assert.Equal(4, profile.CurrentHeart);
        Assert.Equal(new[] { "901_1", "902_1", "903_1" }, Received());
        Tap(rows + "[0]/send", 1);
        Assert.Equal(4, profile.CurrentHeart);
        Assert.Equal(new[] { "902_1", "903_1" }, Received());
        Tap(rows + "[1]/send", 1);
        Assert.Equal(new[] { "902_1" }, Received());
        Assert.Equal(new[] { "7102:1" }, Sent());
        Assert.Equal(4, profile.CurrentHeart);
        Assert.Empty(PlayerLoop.Errors);
    }
}
