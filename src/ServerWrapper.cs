/*
 * Scene singleton that builds server requests as WWW objects; callers wait on the returned object.
 * Each data call turns a model into JSON with JsonUtility and sends it through PostData, which
 * adds a JSON content type and a sign header. The version check and the asset bundle loads are
 * plain downloads, and the bundle loads are cached by version number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ServerWrapper : MonoBehaviour
{
	
	/// <summary>
	/// Set in Awake, so it is null until a ServerWrapper has awoken, and the last one to awake
	/// replaces any earlier one.
	/// </summary>
	public static ServerWrapper Instance;
	
    /// <summary>
    /// Secret mixed into every request signature. The server has to use the same value to check the
    /// sign header.
    /// </summary>
    private static string key = "YOUR_SIGN_KEY";

    // The server's base: GAME_SERVER_URL when set (runs and tests point it at the stand-in), else the fixed address.
    private static string server = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://203.0.113.10";

    /// <summary>
    /// Static initialisers run in order, so server is already set when these URLs are built. The
    /// environment variable is read only once.
    /// </summary>
    private static string url_get_user_profile = server + "/getuserprofile.php";
    private static string url_update_user_profile = server + "/updateuserprofile.php";
    private static string url_get_user_stars = server + "/getuserstars.php";
    private static string url_submit_user_stars = server + "/setuserstars.php";
    private static string url_get_users_score = server + "/getusersscore.php";
    private static string url_get_achievement = server + "/synchroachievement.php";
    private static string url_get_timestamp = server + "/timestamp.php";
    private static string url_get_leaderboard = server + "/getleaderboard.php";
    private static string url_asset = server + "/asset/";

    void Awake() 
    {
		Instance = this;
	}
    
    private WWW PostData(string json, string url)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json;charset=utf-8");
        // The sign is the MD5 hex of the JSON followed by "|key=" and the key. For example the
        // body "{}" signs the string "{}|key=" with the key appended.
        string sign = Utility.Md5Sum(json + "|key=" + key);
        headers.Add("sign", sign);
        // Passing a byte body makes WWW send a POST.
        return new WWW(url, Encoding.UTF8.GetBytes(json.ToCharArray()), headers);
    }

    public WWW GetUserProfile(ProfileModel pm)
    {
        return PostData(JsonUtility.ToJson(pm), url_get_user_profile);
    }

    public WWW UpdateProfile(ProfileModel pu)
    {
        return PostData(JsonUtility.ToJson(pu), url_update_user_profile);
    }

    public WWW GetUserStars(UserIdModeLevel uim)
    {
        return PostData(JsonUtility.ToJson(uim), url_get_user_stars);
    }

    public WWW SubmitStars(StarCollection sc)
    {
        return PostData(JsonUtility.ToJson(sc), url_submit_user_stars);
    }

    public WWW GetAchievement(AchievementCollection ac)
    {
        return PostData(JsonUtility.ToJson(ac), url_get_achievement);
    }

    public WWW GetUsersScore(UserIdCollection uic)
    {
        return PostData(JsonUtility.ToJson(uic), url_get_users_score);
    }

    public WWW GetTimeStamp(UserIdModel uim) 
    {
        return PostData(JsonUtility.ToJson(uim), url_get_timestamp);
    }

    public WWW GetLeaderboard(LeaderboardModel lm)
    {
        return PostData(JsonUtility.ToJson(lm), url_get_leaderboard);
    }

    public WWW GetVersion()
    {
        return new WWW(url_asset + "version.txt");
    }

    public WWW LoadAssetFromLocal(string assetName, int version)
    {
        string path = "jar:file://" + Application.dataPath + "!/assets/";
        string url = path + assetName;
        // LoadFromCacheOrDownload reuses a cached bundle with the same URL and version number.
        return WWW.LoadFromCacheOrDownload(url, version);
    }

    public WWW LoadAssetFromServer(string assetName, int version)
    {
        return WWW.LoadFromCacheOrDownload(url_asset + assetName, version);
    }
}
