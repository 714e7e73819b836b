/*
 * Loads achievement tier definitions from the map data database and the current user's achievement
 * progress from the profile database, and writes progress changes back. The constructor reads the
 * tier table into a flat array and then calls ReloadUserAchievement, so
 * DataCenter.Instance.CurrentProfile must be set first. The static helpers each build an
 * AchievementOfUser and pass it to UpdateOrInsert. That method tries an SQL update and inserts a
 * row when the update touched nothing. Per-user arrays are indexed directly by the numeric
 * achievement id.
 */
using UnityEngine;

public class Achievements {
    /// <summary>
    /// Max equals the number of ids before it (11) and sizes the per-user arrays, so new ids belong
    /// before Max.
    /// </summary>
    public enum AchievementId {
        ShellCollector, //收集贝壳达到最大
        DiamondMinner, //开钻石矿
        BigWinner,
        SuperBomberman,
        OceanAdventurer,
        TheArtist,
        SocialExpert,
        Philanthropist,
        TopPlayer,
        SignInEveryDay,
        GoldenMinner,
        Max
    }

    /// <summary>
    /// 目前成就的分级上限
    /// </summary>
    public enum AchievementGrade {

        Max = 9 //金奖10
    }
    public struct AchievementCell {
        public AchievementId id;
        public AchievementGrade grade;
        /// <summary>
        /// 这种情况下是积分到限制才激活成就
        /// </summary>
        public int limit;
        public int reward;
    }
    public struct AchievementOfUser {
        public string userid;
        public AchievementId id;
        public int score;
        public AchievementGrade grade;
    }

    /// <summary>
    /// Filled in table order, sorted by id then grade, rather than indexed by id; slots beyond the
    /// rows read keep default values.
    /// </summary>
    AchievementCell[] achievementCellArray;
    AchievementOfUser[] userAchievements;

    public AchievementCell[] AchievementCellArray {
        get { return achievementCellArray; }
    }

    public AchievementOfUser[] UserAchievements {
        get { return userAchievements; }
    }

    public Achievements() {
        // Capacity is id count times AchievementGrade.Max, 11 × 9 = 99 tier rows.
        achievementCellArray = new AchievementCell[(int)AchievementId.Max * (int)AchievementGrade.Max];
        userAchievements = new AchievementOfUser[(int)AchievementId.Max];
        int i = 0;
        //加载配置表
        using (var reader = DataCenter.Instance.MapdataDbAccess.ReadFullTable("achievement"," order by id asc,grade asc")) {
            while (reader.Read()) {
                achievementCellArray[i].id = (AchievementId)reader.GetInt32(reader.GetOrdinal("id"));
                achievementCellArray[i].grade = (AchievementGrade)reader.GetInt32(reader.GetOrdinal("grade"));
                achievementCellArray[i].limit = reader.GetInt32(reader.GetOrdinal("limit"));
                achievementCellArray[i].reward = reader.GetInt32(reader.GetOrdinal("reward"));
                i++;
            }
        }
        ReloadUserAchievement();
    }

    public void ReloadUserAchievement() {
        // Single quotes in the user id are doubled so it stays one SQL string literal. Each row is
        // stored at the slot equal to its id, so stored ids must lie in 0 to 10; ids with no row
        // keep their default entry.
        using (var reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("achievement","where userid ='"+DataCenter.Instance.CurrentProfile.userid.Replace("'", "''")+"' order by id asc")) {
            while (reader.Read()) {
                int id = reader.GetInt32(reader.GetOrdinal("id"));
                userAchievements[id].userid = DataCenter.Instance.CurrentProfile.userid;
                userAchievements[id].id = (AchievementId)id;
                userAchievements[id].score = reader.GetInt32(reader.GetOrdinal("score"));
                userAchievements[id].grade = (AchievementGrade)reader.GetInt32(reader.GetOrdinal("grade"));
            }
        }
    }

    /// <summary>
    /// With isSet, the stored score is replaced only where it is lower than aou.score, so it keeps
    /// a best value. Otherwise the given score and grade are added to the stored ones through SQL
    /// expressions such as score+5. When the update reports no affected rows, an insert-or-ignore
    /// with aou's values is attempted. With isSet, this also happens when the stored score is
    /// already equal or higher.
    /// </summary>
    public static void UpdateOrInsert(AchievementOfUser aou,bool isSet = false) {
        int ret = 0;
        if (isSet) {
            ret = DataCenter.Instance.ProfileDbAccess.UpdateIntoValueIsNotString("achievement", new string[] { "score" }, new string[] { aou.score +"" }, "score<" + aou.score + " and userid='" + aou.userid.Replace("'", "''") + "' and id=" + (int)aou.id + "");
        } else {
            ret = DataCenter.Instance.ProfileDbAccess.UpdateIntoValueIsNotString("achievement", new string[] { "score", "grade" }, new string[] { "score+" + aou.score, "grade+" + (int)aou.grade }, "userid='" + aou.userid.Replace("'", "''") + "' and id=" + (int)aou.id + "");
        }
        if (ret <= 0) {
            using (var reader = DataCenter.Instance.ProfileDbAccess.InsertOrIgnoreIntoSpecific("achievement", new string[] { "userid", "id", "score", "grade" }, new string[] { aou.userid, (int)aou.id + "", aou.score + "", (int)aou.grade + "" })) {

            }
        }
    }

    /// <summary>
    /// Adds score to the running total with no grade change; e.g. stored 20 plus 5 gives 25, or a
    /// new row holding 5 if none existed.
    /// </summary>
    public static void AddAchievements(AchievementId id,int score) {
        AchievementOfUser aou = new AchievementOfUser();
        aou.userid = DataCenter.Instance.CurrentProfile.userid;
        aou.id = id;
        aou.score = score;
        aou.grade = 0;
        UpdateOrInsert(aou);
    }

    /// <summary>
    /// Keeps the larger of the stored and given score; a null userid means the current profile.
    /// </summary>
    public static void SetAchievements(AchievementId id, int score,string userid = null) {
        AchievementOfUser aou = new AchievementOfUser();
        if(userid == null) {
            aou.userid = DataCenter.Instance.CurrentProfile.userid;
        } else {
            aou.userid = userid;
        }
        
        aou.id = id;
        aou.score = score;
        aou.grade = 0;
        UpdateOrInsert(aou,true);
    }

    //以下是升一格的函数
    public static void UpgradeAchievements(AchievementId id) {
        // Adds one grade and zero score; a user with no row gets a new row at grade 1.
        AchievementOfUser aou = new AchievementOfUser();
        aou.userid = DataCenter.Instance.CurrentProfile.userid;
        aou.id = id;
        aou.score = 0;
        aou.grade = (AchievementGrade)1;
        UpdateOrInsert(aou);
    }

    /// <summary>
    /// 批量操作
    /// </summary>
    /// <param name="achievementArray"></param>
    public static void UpdateOrInsert(AchievementCollection.Achievement[] achievementArray ) {
        // Hands the whole array to a single ProfileDbAccess call instead of the per-row
        // update-then-insert path above.
        DataCenter.Instance.ProfileDbAccess.TransactionUpdateIntoAchievement(achievementArray);       
    }
    /// <summary>
    /// 返回所有数据
    /// </summary>
    public static AchievementCollection.Achievement[] ReadAllAchievement(string userid,out int length) {
        length = 0;
        // length counts rows read, not the highest filled slot: rows for ids 2 and 7 give length 2
        // with data at [2] and [7], and every other slot left default.
        AchievementCollection.Achievement[] allAchievements = new AchievementCollection.Achievement[(int)AchievementId.Max];
        using (var reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("achievement", "where userid='" + userid.Replace("'", "''") + "' order by id asc")) {
            while (reader.Read()) {
                length++;
                int id = reader.GetInt32(reader.GetOrdinal("id"));
                allAchievements[id].userid = reader.GetString(reader.GetOrdinal("userid"));
                allAchievements[id].id = id;
                allAchievements[id].score = reader.GetInt32(reader.GetOrdinal("score"));
                allAchievements[id].grade = reader.GetInt32(reader.GetOrdinal("grade"));
            }
        }
        return allAchievements;
    }

}
