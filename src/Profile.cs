/*
 * Keeps the current player's profile in memory and writes single fields to the "profile" table
 * through DataCenter.ProfileDbAccess. Hearts regenerate over time: UpdateHeartAndTime compares a
 * per-user start timestamp kept in PlayerPrefs with DataCenter.TimeStamp. The CurrentHeart setter
 * restarts that timer when a full stock is first spent. An unlimited-heart pass, also stored in
 * PlayerPrefs as a start and a length, makes CurrentHeart read as maxHeart and ignore writes while
 * time remains. StartCountHeartTime runs after loading to create the timer key and restore the
 * pass flag, which is not stored.
 */
using System.Data;
using Mono.Data.Sqlite;
using UnityEngine;

public class Profile
{
    /// <summary>
    /// Held in memory only. SetNoLimitedHeart or StartCountHeartTime sets it, and the next
    /// CurrentHeart access after the pass runs out clears it.
    /// </summary>
    bool noLimitedHeartOpen = false;
    public bool NoLimitedHeartOpen
    {
        get
        {
            return noLimitedHeartOpen;
        }
    }
    public string userid;
    public string name;
    public string picurl;

    public int fish;
    public int maxHeart;
    int currentHeart;
    /// <summary>
    /// While the pass lasts, reads return maxHeart and writes are dropped without touching the
    /// stored count.
    /// </summary>
    public int CurrentHeart
    {
        get
        {
            if (noLimitedHeartOpen)
            {
                if (GetNoLimitedHeartTimeLeft() > 0)
                {
                    return maxHeart;
                }
                else
                {
                    noLimitedHeartOpen = false;
                }
            }
            return currentHeart;
        }
        set
        {
            if (noLimitedHeartOpen)
            {
                if (GetNoLimitedHeartTimeLeft() > 0)
                {
                    return;
                }
                else
                {
                    noLimitedHeartOpen = false;
                }
            }
            // Comparing against the current profile's maxHeart detects the step from full to not
            // full. Saving the time here starts regeneration from this moment, because
            // UpdateHeartAndTime leaves the timer alone while hearts are full.
            if (currentHeart == DataCenter.Instance.CurrentProfile.maxHeart && value < currentHeart)
            {
                SaveHeartTime();
            }
            currentHeart = value;
        }
    }
    public long goldCount;
    public long diamondCount;

    public int currentLevelNumber;

    public int xp;
    public int stars;
    public int achievements;
    public int currentRewardCoinCount;
    public bool levelSuccess;

    public int topHeart;

    public int currentHeartTime;

    /// <summary>
    /// Formats a value for SQL text. Null or empty is returned as is, and a whole number with an
    /// optional sign comes back unquoted. Anything else is wrapped in single quotes with inner
    /// quotes doubled, so O'Neil becomes 'O''Neil' while -42 stays -42.
    /// </summary>
    internal static string ToSqlValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        long number;
        if (long.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            return value;
        }
        return "'" + value.Replace("'", "''") + "'";
    }

    /// <summary>
    /// The key is per user. shift moves the stored start back by the seconds already earned toward
    /// the next heart.
    /// </summary>
    public void SaveHeartTime(int shift = 0)
    {
        string key = DataCenter.Instance.CurrentProfile.userid + "/hearttime";
        int ts = DataCenter.Instance.TimeStamp;
        PlayerPrefs.SetInt(key, ts - shift);
    }

    /// <summary>
    /// Example with HeartTime 600, 3 of 5 hearts and 1500 seconds since the start: addHeart is 2
    /// and leftOver 300, the start moves to now minus 300, hearts become 5 and currentHeartTime
    /// becomes 300. A sum above maxHeart is capped, and currentHeartTime resets to a full
    /// HeartTime. This writes the field directly, bypassing the pass logic in CurrentHeart, then
    /// saves the count.
    /// </summary>
    public void UpdateHeartAndTime()
    {
        if (currentHeart >= maxHeart)
        {
            return;
        }
        int ts = DataCenter.Instance.TimeStamp;
        string key = DataCenter.Instance.CurrentProfile.userid + "/hearttime";
        int startTime = PlayerPrefs.GetInt(key);
        int deltaTime = ts - startTime;
        int addHeart = deltaTime / Utility.HeartTime;
        int leftOver = deltaTime % Utility.HeartTime;
        if (addHeart > 0)
        {
            SaveHeartTime(leftOver);
        }
        int heartCount = addHeart + currentHeart;
        if (heartCount > maxHeart)
        {
            currentHeart = maxHeart;
            currentHeartTime = Utility.HeartTime;
        }
        else
        {
            currentHeart = heartCount;
            currentHeartTime = Utility.HeartTime - leftOver;
        }

        SaveCurrentHeart();
    }

    /// <summary>
    /// Each Save method updates one column of the row whose userid matches, and it disposes the
    /// reader that UpdateInto returns.
    /// </summary>
    public void SaveCurrentHeart()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "current_heart" }, new int[] { currentHeart }, "userid", userid))
        {
        }
    }

    /// <summary>
    /// The table receives goldCount plus the reward, while goldCount in memory stays unchanged. The
    /// reward is kept in currentRewardCoinCount so that CopyToProfileModel adds it, until ResetFlag
    /// clears it.
    /// </summary>
    public void SaveRewardToCoin(int rewardCount)
    {
        currentRewardCoinCount = rewardCount;
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "gold" }, new long[] { goldCount + rewardCount }, "userid", userid))
        {

        }
    }

    /// <summary>
    /// Negative counts become 0, both in memory and in the table.
    /// </summary>
    public void SaveDiamondCount(long count)
    {
        diamondCount = count >= 0 ? count : 0;
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "diamond" }, new long[] { diamondCount }, "userid", userid))
        {
        }
    }

    public void SaveCoinCount(long count)
    {
        goldCount = count >= 0 ? count : 0;
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "gold" }, new long[] { goldCount }, "userid", userid))
        {
        }
    }

    public void UpdateLevelNumber(int levelNumber)
    {
        currentLevelNumber = levelNumber;
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "level" }, new int[] { levelNumber }, "userid", userid))
        {
        }
    }

    public void SaveMaxHeart()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "max_heart" }, new int[] { maxHeart }, "userid", userid))
        {
        }
    }

    public void SaveFish()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "fish" }, new int[] { fish }, "userid", userid))
        {
        }
    }

    public void SaveStars()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "stars" }, new int[] { stars }, "userid", userid))
        {
        }
    }

    public void SaveXp()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "xp" }, new int[] { xp }, "userid", userid))
        {
        }
    }

    public void SaveAchievements()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { "achievements" }, new int[] { achievements }, "userid", userid))
        {
        }
    }

    public void ResetFlag()
    {
        currentRewardCoinCount = 0;
        levelSuccess = false;
    }

    /// <summary>
    /// Carries any remaining pass time forward. With 3600 seconds left and day 1, the start becomes
    /// now and the length becomes 3600 + 86400. An expired pass counts as zero time left.
    /// </summary>
    public void SetNoLimitedHeart(int day)
    {
        int curTime = DataCenter.Instance.TimeStamp;
        int passStart = 0;
        int passLength = 0;
        if (PlayerPrefs.HasKey("no_limited_heart_start"))
        {
            passStart = PlayerPrefs.GetInt("no_limited_heart_start");
        }
        if (PlayerPrefs.HasKey("no_limited_heart_last"))
        {
            passLength = PlayerPrefs.GetInt("no_limited_heart_last");
        }
        int timeLeft = passStart + passLength - curTime;
        timeLeft = timeLeft < 0 ? 0 : timeLeft;
        PlayerPrefs.SetInt("no_limited_heart_start", curTime);
        PlayerPrefs.SetInt("no_limited_heart_last", timeLeft + day * 24 * 60 * 60);
        noLimitedHeartOpen = true;
    }

    /// <summary>
    /// Missing keys count as 0. The result turns negative once the pass has ended, so callers test
    /// for &gt; 0.
    /// </summary>
    public int GetNoLimitedHeartTimeLeft()
    {
        int curTime = DataCenter.Instance.TimeStamp;
        int passStart = 0;
        int passLength = 0;
        if (PlayerPrefs.HasKey("no_limited_heart_start"))
        {
            passStart = PlayerPrefs.GetInt("no_limited_heart_start");
        }
        if (PlayerPrefs.HasKey("no_limited_heart_last"))
        {
            passLength = PlayerPrefs.GetInt("no_limited_heart_last");
        }
        return passStart + passLength - curTime;
    }

    /// <summary>
    /// The open flag stays set here, but it clears itself on the next CurrentHeart access because
    /// no time then remains.
    /// </summary>
    public void ResetNoLimitHeart()
    {
        PlayerPrefs.SetInt("no_limited_heart_start", 0);
        PlayerPrefs.SetInt("no_limited_heart_last", 0);
    }

    /// <summary>
    /// Builds the profile from the first row for userid, or returns null when no row exists. The
    /// pass flag starts off until StartCountHeartTime runs.
    /// </summary>
    public static Profile CreateUserProfile(string userid)
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("profile", "where userid=" + ToSqlValue(userid)))
        {
            while (reader.Read())
            {
                return new Profile()
                {
                    maxHeart = reader.GetInt32(reader.GetOrdinal("max_heart")),
                    currentHeart = reader.GetInt32(reader.GetOrdinal("current_heart")),
                    currentHeartTime = reader.GetInt32(reader.GetOrdinal("current_heart_time")),
                    goldCount = reader.GetInt64(reader.GetOrdinal("gold")),
                    diamondCount = reader.GetInt64(reader.GetOrdinal("diamond")),
                    currentLevelNumber = reader.GetInt32(reader.GetOrdinal("level")),
                    xp = reader.GetInt32(reader.GetOrdinal("xp")),
                    stars = reader.GetInt32(reader.GetOrdinal("stars")),
                    achievements = reader.GetInt32(reader.GetOrdinal("achievements")),
                    topHeart = reader.GetInt32(reader.GetOrdinal("top_heart")),
                    name = reader.GetString(reader.GetOrdinal("name")),
                    picurl = reader.GetString(reader.GetOrdinal("picurl")),
                    fish = reader.GetInt32(reader.GetOrdinal("fish")),
                    userid = userid
                };
            }
        }
        return null;
    }

    public static void UpdateOrInsertUserProfile(ProfileModel pm)
    {
        // The update applies when the stored level is at most the incoming one, so a newer copy at
        // the same level (more xp) replaces it, and an older snapshot never overwrites progress.
        int effect = DataCenter.Instance.ProfileDbAccess.UpdateInto("profile", new string[] { 
            "max_heart","current_heart","gold","diamond",
            "level","xp","stars","achievements",
            "name","picurl" ,"fish" }, new string[] { 
            pm.maxHeart+"",pm.currentHeart+"",pm.goldCount+"",pm.diamondCount+"",
            pm.currentLevelNumber+"",pm.xp+"",pm.stars+"",pm.achievements+"",
            pm.name,pm.picurl,  pm.fish + ""},  
            "userid" + "=" +ToSqlValue(pm.userid)+" and "+"level"+"<="+pm.currentLevelNumber);
        // No row changed means either no row exists or the stored level is already higher; in the
        // second case the table's ON CONFLICT IGNORE drops the insert and keeps the existing row.
        if (effect <= 0)
        {
            using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.InsertIntoSpecific("profile", new string[] { 
            "userid", "max_heart","current_heart","gold","diamond",
            "level","xp","stars","achievements",
            "name","picurl",   "fish" }, new string[] { 
            pm.userid,pm.maxHeart+"",pm.currentHeart+"",pm.goldCount+"",pm.diamondCount+"",
            pm.currentLevelNumber+"",pm.xp+"",pm.stars+"",pm.achievements+"",
            pm.name,pm.picurl,  pm.fish + "" }))
            { }
        }
    }

    /// <summary>
    /// Sets the regeneration start only when this user has none, so an existing start survives
    /// restarts.
    /// </summary>
    public void StartCountHeartTime()
    {
        string key = DataCenter.Instance.CurrentProfile.userid + "/hearttime";
        if (!PlayerPrefs.HasKey(key))
        {
            int ts = DataCenter.Instance.TimeStamp;
            PlayerPrefs.SetInt(key, ts);
        }
        if (GetNoLimitedHeartTimeLeft() > 0)
        {
            noLimitedHeartOpen = true;
        }
    }

    /// <summary>
    /// Gold includes the pending reward coins, and the long counts are narrowed to int.
    /// </summary>
    public void CopyToProfileModel(ProfileModel pm)
    {
        pm.userid = userid;
        pm.maxHeart = maxHeart;
        pm.currentHeart = currentHeart;
        pm.goldCount = (int)goldCount + currentRewardCoinCount;
        pm.diamondCount = (int)diamondCount;
        pm.currentLevelNumber = currentLevelNumber;
        pm.xp = xp;
        pm.stars = stars;
        pm.achievements = achievements;

        pm.fish = fish;
    }

    /// <summary>
    /// The picture is DataCenter's current profile picture; it is not fetched from picurl.
    /// </summary>
    public void CoptyToFriend(Friend tempFriend)
    {
        tempFriend.userid = userid;
        tempFriend.name = name;
        tempFriend.picurl = picurl;
        tempFriend.picture = DataCenter.Instance.CurrentProfilePicture;

        tempFriend.currentHeart = currentHeart;
        tempFriend.maxHeart = maxHeart;
        tempFriend.fish = fish;

        tempFriend.currentLevelNumber = currentLevelNumber;
        tempFriend.stars = stars;
        tempFriend.xp = xp;
        tempFriend.achievements = achievements;
        tempFriend.goldCount = (int)goldCount;
        tempFriend.diamondCount = (int)diamondCount;
    }

}
