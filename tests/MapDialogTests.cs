// The level map's settings, fish, profile card and artwork details, as a player reaches them through GamePlayer
// (the server stand-in runs in this process, see ServerTests): the settings panel and dialog with their switches,
// sign-in and sign-out, addresses and the end button; the first-time guide's fish choice; the profile card; an
// artwork's details; the map panned by a drag; the app paused and resumed; the firework lesson's skip; the fish
// called to the portal while it stands still. Then the rules they rest on: saved switches read at the next start,
// the chosen fish on later visits, what a passed artwork no longer offers, the gift box of a stage's last level,
// a progress bar's value set before the bar starts.
using System;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through the Player inherited from PlayerTest. Most tests end by
/// requiring PlayerLoop.Errors to be empty, so an error logged anywhere during the run fails the
/// test even when every other assertion passes.
/// </summary>
public class MapDialogTests : PlayerTest
{
    /// <summary>
    /// Path prefixes for the objects the tests tap and read. Panel is the map's own settings panel.
    /// Dialog, Guide and Card are instantiated prefabs, named with Unity's (Clone) suffix, so they
    /// exist only while open.
    /// </summary>
    private const string Panel = "Canvas/levelscene/setting/setting_panel/";
    private const string Dialog = "Canvas/tips_setting(Clone)/";
    private const string Guide = "Canvas/fishnotice(Clone)/";
    private const string Card = "Canvas/tips_profile(Clone)/";
    private const string Artwork = "MapRoot/maproot(Clone)/LayerNear/number/artwork/";

    // Signs in with the start screen's button, lets the profile be set up, then opens the stage's level map.
    private string ToMap(string button = "guest", int stage = 0, Action<Profile> before = null)
    {
        Player.Start();
        // The sign-in button is tapped only once it is shown as a button, because the start screen
        // appears only after loading.
        ShowWhen("Canvas/startgame/login/" + button + ": [button]");
        Player.Run("tap Canvas/startgame/login/" + button);
        // The second stage item's status text marks the stage list as filled. The profile exists
        // by then, so before can edit it.
        ShowWhen("stageitem(Clone)[1]/status: ");
        // before runs after sign-in but before the map opens, so the map is built from whatever it
        // changed, such as the fish or the level.
        before?.Invoke(DataCenter.Instance.CurrentProfile);
        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[" + stage + "]/bg");
        return ShowWhen("map: level ");
    }

    private static AudioSource Bubble()
    {
        // The map's bubble sound. Its enabled flag shows whether the music and sound switches
        // reached a map that is already open.
        return GamePlayer.Find("MapRoot/maproot(Clone)/LayerNear/bubble_root/bubble").GetComponent<AudioSource>();
    }

    [Fact]
    public void SettingsSwitchMusicSoundAndDownloadAndOpenTheRateAndMailAddresses()
    {
        ToMap();
        AudioSource bubble = Bubble();
        Assert.True(bubble.enabled);
        // The panel's button1 is the music switch and button2 is the sound switch, as the mute
        // labels checked below show.
        Player.Run("tap Canvas/levelscene/setting/button");
        Player.Run("tap " + Panel + "button1");
        Player.Run("tap " + Panel + "button2");
        string shown = Player.Show();
        Assert.Contains(Panel + "button1/mute: music off", shown);
        Assert.Contains(Panel + "button2/mute: sound off", shown);
        // The switches are saved as 0 in PlayerPrefs, which is where
        // SavedSwitchesAreObeyedAtTheNextStart has them read back.
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.False(AudioManager.Instance.MusicStatus || AudioManager.Instance.SoundStatus);
        // The bubble goes quiet at once on the open map, not only at the next start.
        Assert.False(bubble.enabled);

        // button5 opens the settings dialog. Its sign-in text reads login for this guest, and auto
        // download starts out on.
        Player.Run("tap " + Panel + "button5");
        Assert.Contains(Dialog + "update/on: auto download on", ShowWhen(Dialog + "facebook/Text: login"));
        Player.Run("tap " + Dialog + "update");
        Assert.Contains(Dialog + "update/off: auto download off", Player.Show());
        // The auto download switch is saved under LevelInfoWrapper's own key rather than a literal
        // one.
        Assert.Equal(0, PlayerPrefs.GetInt(LevelInfoWrapper.AutoDownloadStageKey));

        // OpenURL calls are written to the console, so Printed captures them. Each button is
        // checked by the address it opens.
        string printed = Printed("tap " + Dialog + "rate", "tap " + Dialog + "mail");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.match3", printed);
        Assert.Contains("OpenURL: mailto:feedback@studio.example?subject=", printed);
        Player.Run("tap " + Dialog + "close");
        // The half-second wait lets the dialog's closing finish before it is looked for.
        Player.Wait(0.5f);
        Assert.DoesNotContain("tips_setting", Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SettingsSignInThenSignOutThroughTheSignInStandIn()
    {
        // The Facebook sign-in takes its user id and name from these variables. ToMap still signs
        // in as the guest, whose id is 1.
        Environment.SetEnvironmentVariable("FB_USER_ID", "600");
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann");
        ToMap();
        Assert.Equal("1", DataCenter.Instance.CurrentProfile.userid);
        Player.Run("tap Canvas/levelscene/setting/button");
        Player.Run("tap " + Panel + "button5");
        ShowWhen(Dialog + "facebook/info: login facebook");
        // Signing in from the dialog switches the profile to user 600 and returns to the stage
        // selector, which now offers the leaderboard.
        Player.Run("tap " + Dialog + "facebook");
        Assert.Contains("Canvas/stageselector/friends/leaderboard: [button]", ShowWhen("stageitem(Clone)[1]/status: "));
        Assert.Equal("600", DataCenter.Instance.CurrentProfile.userid);

        Player.Run("tap Canvas/stageselector/list/stageitem(Clone)[0]/bg");
        ShowWhen("map: level ");
        Player.Run("tap Canvas/levelscene/setting/button");
        Player.Run("tap " + Panel + "button5");
        ShowWhen(Dialog + "facebook/info: logout facebook");
        // Signing out goes back to the start scene, ends the Facebook session and deletes the
        // saved guest id.
        Player.Run("tap " + Dialog + "facebook");
        Assert.StartsWith("scene: StartGame", ShowWhen("Canvas/startgame/login/guest: [button]"));
        Assert.False(FB.IsLoggedIn);
        Assert.False(PlayerPrefs.HasKey(StartGameLoadingUIManager.GuestLoginId));
        Assert.Empty(PlayerLoop.Errors);
    }

    // From the level map, the play button, the fish's swim to the portal and the start dialog's play.
    private void PlayLevel()
    {
        Player.Run("tap Canvas/levelscene/play");
        ShowWhen("Canvas/tips_startgame(Clone)/move/title: ");
        // The wait lets the start dialog finish opening before play is tapped.
        Player.Wait(0.5f);
        Player.Run("tap Canvas/tips_startgame(Clone)/play");
        ShowWhen("board: level ");
    }

    [Fact]
    public void EndButtonLeavesTheLevelAtOnceButAsksOnceAMatchWasMade()
    {
        // A fish is chosen and saved beforehand so that the first-time guide, which asks for one,
        // does not open on the map.
        ToMap("guest", 0, p => { p.fish = 1; p.SaveFish(); });
        PlayLevel();
        Player.Run("tap Canvas/setting/button");
        Player.Run("tap Canvas/setting/setting_panel/button6");
        // Before any match the end button goes straight back to the map, and all three hearts are
        // kept.
        Assert.Contains("Canvas/levelscene/heart/number: 3", ShowWhen("map: level "));

        PlayLevel();
        // Level 1's lesson: the swap that makes the first match.
        ShowWhen(Guide + "root/dialog/Text: Match 3 same-color creatures");
        // This swipe makes the lesson's match. The two-second wait lets it resolve before the end
        // button is tapped.
        Player.Run("swipe 5 5 down");
        Player.Wait(2);
        Player.Run("tap Canvas/setting/button");
        Player.Run("tap Canvas/setting/setting_panel/button6");
        // Once a match was made, the end button keeps the game scene and opens the end-or-continue
        // dialog instead.
        Assert.StartsWith("scene: GameMain", ShowWhen("Canvas/tips_endorcontinue(Clone)/"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SkippedFireworkLessonPutsTheFireworkBackOnItsLayer()
    {
        // Moving the profile to level 5 makes the played level one that opens with the firework
        // lesson.
        ToMap("guest", 0, p => { p.fish = 1; p.SaveFish(); p.UpdateLevelNumber(5); });
        PlayLevel();
        ShowWhen(Guide + "root/dialog/Text: Use the Firwork");
        Transform firework = MainGameUIManager.Instance.FireworkGameobject.transform.Find("root");
        // While the lesson shows, the firework's sprite sits on the PopUI layer. Tapping the
        // lesson's control skips it, after which the sprite and yinxian are both on FrontUI.
        Assert.Equal(SortingLayer.NameToID("PopUI"), firework.Find("sprite").GetComponent<SpriteRenderer>().sortingLayerID);
        Player.Run("tap " + Guide + "root/control");
        Assert.Equal(SortingLayer.NameToID("FrontUI"), firework.Find("sprite").GetComponent<SpriteRenderer>().sortingLayerID);
        Assert.Equal(SortingLayer.NameToID("FrontUI"), firework.Find("yinxian").GetComponent<SpriteRenderer>().sortingLayerID);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SavedSwitchesAreObeyedAtTheNextStart()
    {
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetInt(LevelInfoWrapper.AutoDownloadStageKey, 0);
        // Music and auto download are saved off before the start. Sound has no saved key.
        string shown = ToMap();
        Assert.Contains(Panel + "button1/mute: music off", shown);
        // With no saved key, sound counts as on, so it gets no mute icon.
        Assert.DoesNotContain("button2/mute", shown);
        Assert.False(AudioManager.Instance.MusicStatus);
        Assert.True(AudioManager.Instance.SoundStatus);
        // The map's bubbles sound only while both switches are on.
        Assert.False(Bubble().enabled);
        Assert.False(LevelInfoWrapper.AutoDownloadStage);
        // Reading the sound switch at start stores its default, 1, under the sound key.
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
    }

    [Fact]
    public void FirstTimeGuideHasTheFishChosenThenLeadsToPlay()
    {
        ToMap();
        // With no fish chosen, the guide opens on the map by itself.
        ShowWhen(Guide + "root/dialog/Text: Welcome to the underwater world!");
        Player.Run("tap " + Guide + "root/control");
        // The chooser lists items [0] to [5], so it offers six fish and no seventh.
        string chooser = ShowWhen("Canvas/tips_choosefish(Clone)/scrollrect/list/fishchooseitem(Clone)[5]: [button]");
        Assert.DoesNotContain("fishchooseitem(Clone)[6]", chooser);
        // Tapping item [2] opens the confirm dialog for that fish. After ok, the profile saves
        // fish 3.
        Player.Run("tap Canvas/tips_choosefish(Clone)/scrollrect/list/fishchooseitem(Clone)[2]");
        ShowWhen("Canvas/tips_choosefish_confirm(Clone)/name: Louis");
        Player.Run("tap Canvas/tips_choosefish_confirm(Clone)/ok");
        string portal = ShowWhen(Guide + "root/dialog/Text: Help your fish open the shell");
        Assert.DoesNotContain("tips_choosefish", portal);
        // The profile is loaded afresh for user 1, so the fish must have been saved and not only
        // set in memory.
        Assert.Equal(3, Profile.CreateUserProfile("1").fish);
        // The fish swims from its spot beside the portal to it.
        GameObject fish = GamePlayer.Find("fish(Clone)");
        Vector3 start = fish.transform.position;
        // One second is enough for the fish to leave its starting spot.
        Player.Wait(1);
        Assert.NotEqual(start, fish.transform.position);

        Player.Run("tap " + Guide + "root/control");
        ShowWhen(Guide + "root/dialog/Text: Click the button to start this level!");
        // Tapping the guide's target starts the level, reaching GameMain without the start
        // dialog's play button.
        Player.Run("tap " + Guide + "target");
        ShowWhen("scene: GameMain");
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ChosenFishSwimsOnLaterVisitsAndItsPlayersPictureOpensTheCard()
    {
        Environment.SetEnvironmentVariable("FB_USER_ID", "601");
        Environment.SetEnvironmentVariable("FB_USER_NAME", "Ann");
        // Signs in through the Facebook button as user 601 with a fish already saved, so no guide
        // appears.
        string shown = ToMap("facebook", 0, p => { p.fish = 5; p.SaveFish(); });
        Assert.DoesNotContain("fishnotice", shown);
        GameObject fish = GamePlayer.Find("fish(Clone)");
        Assert.NotNull(fish);
        Player.Wait(3);
        // After three seconds the player's head picture stands at the fish's local position.
        Assert.Equal(fish.transform.localPosition, GamePlayer.Find("fishheadpic(Clone)").transform.localPosition);

        Player.Run("tap fishheadpic(Clone)/pic");
        // The card shows the Facebook name and has no login button, because the player is already
        // signed in.
        string card = ShowWhen(Card + "login/Text: Ann");
        Assert.DoesNotContain(Card + "login: [button]", card);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void FishStandingStillWhenPlayIsTappedSwimsOnToThePortal()
    {
        ToMap("guest", 0, p => { p.fish = 1; p.SaveFish(); });
        SimpleAi fish = GamePlayer.Find("fish(Clone)").GetComponent<SimpleAi>();
        Player.Run("tap Canvas/levelscene/play");
        ShowWhen("Canvas/tips_startgame(Clone)/close: [button]");
        Player.Wait(0.5f);
        // Closing the dialog lets the fish swim about on its own.
        Player.Run("tap Canvas/tips_startgame(Clone)/close"); // the fish swims about, then stands still a while
        // Polls every 0.1 s, up to 300 times (30 s), until the fish's SimpleAi has
        // DoWaitForCommand pending, which is its standing-still phase.
        for (int i = 0; i < 300 && !fish.IsInvoking("DoWaitForCommand"); i++) Player.Wait(0.1f);
        // Play is tapped while the fish stands still. Six seconds later its action must be the
        // swim to the portal, and the start dialog must be open again.
        Player.Run("tap Canvas/levelscene/play");
        Player.Wait(6);
        Assert.Equal(SimpleAi.FishActionType.ToLevelPortal, fish.ActionType);
        ShowWhen("Canvas/tips_startgame(Clone)/play: [button]");
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ProfileCardShowsLevelStarsXpAchievementsAndTheNextArtwork()
    {
        ToMap("guest", 0, p =>
        {
            // Each value is saved right after being set, before the map and card read it.
            p.stars = 7; p.SaveStars();
            p.xp = 120; p.SaveXp();
            p.achievements = 2; p.SaveAchievements();
        });
        Player.Run("tap Canvas/levelscene/profile");
        // The card is read once its level shows 1, the profile's starting level.
        string card = ShowWhen(Card + "level: 1");
        Assert.Contains(Card + "stars: 7", card);
        Assert.Contains(Card + "xp: 120", card);
        Assert.Contains(Card + "achievements: 2", card);
        // A guest has not signed in, so the card offers Login.
        Assert.Contains(Card + "login/Text: Login", card);
        // The stage's artwork unlocked at level 1 takes the place of the default goal.
        Assert.DoesNotContain("nextgoal/default", card);
        Assert.NotNull(GamePlayer.Find(Card + "nextgoal/root(Clone)/artwork"));
        Player.Run("tap " + Card + "close");
        Player.Wait(0.5f);
        Assert.DoesNotContain("tips_profile", Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void TappedArtworkShowsItsDetailsOnceThenClosesItself()
    {
        ToMap();
        // The same artwork is tapped twice in a row.
        Player.Run("tap " + Artwork + "0/root/artwork");
        Player.Run("tap " + Artwork + "0/root/artwork");
        string shown = Player.Show();
        Assert.Contains(Artwork + "tips_artworkdetails(Clone)/dialog/description: The reef wakes up", shown);
        Assert.Contains(Artwork + "tips_artworkdetails(Clone)/dialog/xp: 50", shown);
        Assert.Contains(Artwork + "tips_artworkdetails(Clone)/dialog/coin: 100", shown);
        // At 5.5 s the details are still open, and by 6 s they are gone, so the dialog closes
        // itself between those times.
        Player.Wait(5.5f);
        Assert.Contains("tips_artworkdetails", Player.Show());
        Player.Wait(0.5f);
        Assert.DoesNotContain("tips_artworkdetails", Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void PassedArtworkOpensNoDetailsAndIsNoLongerTheNextGoal()
    {
        // Level 2 is past the artwork unlocked at level 1.
        ToMap("guest", 0, p => p.UpdateLevelNumber(2));
        Player.Run("tap " + Artwork + "0/root/artwork");
        Assert.DoesNotContain("tips_artworkdetails", Player.Show());
        Player.Run("tap Canvas/levelscene/profile");
        // With that artwork passed, the card's next goal falls back to its default text.
        Assert.Contains(Card + "nextgoal/default: no artwork to unlock here", ShowWhen(Card + "level: 2"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void GiftOfTheStagesLastLevelStandsByItsLastEntry()
    {
        ToMap("guest", 0, p =>
        {
            p.UpdateLevelNumber(10);
            // The list is filled first so that its first entry exists to edit. Giving it unlock
            // level 9 places that entry's gift box on a stage whose progress is at level 10.
            LevelInfoWrapper.Instance.InitDaojuInfoList();
            LevelInfoWrapper.Instance.DaojuInfoList[0].unlockLevel = 9;
        });
        float last = GamePlayer.Find("MapRoot/maproot(Clone)/LayerNear/level/9").transform.position.x;
        // The box's x position must equal that of the map entry named 9.
        Assert.Equal(last, GamePlayer.Find(Artwork + "box(Clone)[0]").transform.position.x);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void DragPansTheMapCameraWhichEasesBackToTheMapsEnd()
    {
        ToMap();
        // The camera starts at x 0.
        Assert.Contains("camera: x 0.00", Player.Show());
        // A 200-pixel drag to the left leaves the camera at x 7.95 once it has eased for five
        // seconds.
        Player.Run("drag 400 300 200 300");
        Player.Wait(5);
        Assert.Contains("camera: x 7.95", Player.Show());
        // The map's end is the camera range's upper bound, formatted with the invariant culture so
        // the decimal point matches the shown text on any machine.
        string end = "camera: x " + MapRootManager.Instance.cameraRange.y.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        // A 1200-pixel drag would overshoot the range. After ten seconds the camera rests at the
        // end instead.
        Player.Run("drag 1200 300 0 300");
        Player.Wait(10);
        Assert.Contains(end, Player.Show());
        // A second long drag from the end still leaves the camera at the end.
        Player.Run("drag 1200 300 0 300");
        Player.Wait(10);
        Assert.Contains(end, Player.Show());
        Assert.Empty(PlayerLoop.Errors);
    }

    // What the stand-ins print (OpenURL) and log (Debug.Log) while the commands run.
    private string Printed(params string[] commands)
    {
        // Both console streams are sent to one writer so that printed and logged lines come back
        // together in order.
        TextWriter output = Console.Out, error = Console.Error;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(printed);
        try { foreach (string command in commands) Player.Run(command); }
        finally { Console.SetOut(output); Console.SetError(error); }
        return printed.ToString();
    }

    [Fact]
    public void PauseAndResumeStopAndRestartTheMusicAndTellUmengButMusicOffStaysPaused()
    {
        ToMap();
        Assert.DoesNotContain("onPause", Printed("resume")); // as the engine tells a script at launch
        // A pause followed by a resume pauses and then resumes the stage music, and reports each
        // step to analytics.
        string logged = Printed("pause", "resume");
        Assert.Contains("[ANAMusic] pauseAll sound/music/Stage.mp3", logged);
        Assert.Contains("[Umeng] onPause", logged);
        Assert.Contains("[ANAMusic] resumeAll sound/music/Stage.mp3", logged);
        Assert.Contains("[Umeng] onResume", logged);

        Player.Run("tap Canvas/levelscene/setting/button");
        // Switching music off and then pausing and resuming still reports the resume, but the
        // music stays paused.
        Player.Run("tap " + Panel + "button1");
        logged = Printed("pause", "resume");
        Assert.Contains("[Umeng] onResume", logged);
        Assert.DoesNotContain("resumeAll", logged);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ValueSetBeforeTheProgressBarStartsIsKept()
    {
        // The bar is built bare, outside any scene, with an Image as its fill.
        GameObject bar = new GameObject("bar");
        UnityEngine.UI.Image fill = bar.AddComponent<UnityEngine.UI.Image>();
        bar.AddComponent<ProgressBar.ProgressRadialBehaviour>().ProgressSpeed = 1;
        // Instance is set before the first frame.
        ProgressBar.ProgressRadialBehaviour.Instance.Value = 40; // as another script's Awake
        // Run(1) lets the behaviour start and advance. A value of 40 must show as a fill of 0.4,
        // within three decimals, so the start did not reset it.
        Run(1);
        Assert.Equal(0.4f, fill.fillAmount, 3);
    }
}
