/*
 * Maps rows of the "stars" table in the profile database to Stars objects, one row per user and
 * level holding the stars and xp earned there. Static methods read a user's rows from a level
 * upward as a list or a dictionary, insert a batch, or sum stars and xp over a level range.
 * Instances insert or update their own row. User ids pass through Profile.ToSqlValue before they
 * enter the SQL text.
 */
using System.Data;
using Mono.Data.Sqlite;
using UnityEngine;
using System.Collections.Generic;

public class Stars {
    public int level,star,xp;
    public string userid;

    public Stars(int pLevel,int pStar,int pXp)
    {
        level = pLevel;
        star = pStar;
        xp = pXp;
        // The current profile's, under which InsertToDatabase stores the row.
        userid = DataCenter.Instance.CurrentProfile.userid;
    }
    public Stars(int pLevel, int pStar, int pXp,string puserid)
    {
        level = pLevel;
        star = pStar;
        xp = pXp;
        userid = puserid;
    }

    /// <summary>
    /// Returns levels strictly above level, in ascending order; ReadStarsDictionary includes level
    /// itself.
    /// </summary>
    public static List<Stars> ReadAllStars(string userid,int level)
    {
        List<Stars> list = new List<Stars>();
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("stars", "where userid=" + Profile.ToSqlValue(userid) + " and level>"+level +" order by level asc"))
        {
            while (reader.Read())
            {
                Stars stars = new Stars(reader.GetInt32(reader.GetOrdinal("level")),
                                        reader.GetInt32(reader.GetOrdinal("star")),
                                        reader.GetInt32(reader.GetOrdinal("xp")),userid);
                list.Add(stars);
            }
        }
        return list;
    }

    /// <summary>
    /// Hands the whole array to ProfileDbAccess in a single call.
    /// </summary>
    public static void InsertInto( StarCollection.StarModel[] starsArray)
    {
        DataCenter.Instance.ProfileDbAccess.TransactionInsertIntoStars(starsArray);
    }

    /// <summary>
    /// ket=level
    /// </summary>
    public static Dictionary<int,Stars> ReadStarsDictionary(string userid,int level)
    {
        Dictionary<int, Stars> stars = new Dictionary<int, Stars>();
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("stars", "where userid=" + Profile.ToSqlValue(userid) + " and level>=" + level + " order by level asc"))
        {
            while (reader.Read())
            {
                int levelTemp = reader.GetInt32(reader.GetOrdinal("level"));
                Stars star = new Stars(reader.GetInt32(reader.GetOrdinal("level")),
                    reader.GetInt32(reader.GetOrdinal("star")),
                    reader.GetInt32(reader.GetOrdinal("xp")), userid);
                // The dictionary is keyed by level, so two rows with the same level for this user
                // would make Add throw.
                stars.Add(levelTemp, star);
            }
        }
        return stars;
    }

    public void InsertToDatabase()
    {
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.InsertIntoSpecific("stars", new string[] { "userid", "level", "star", "xp" }, new string[] { DataCenter.Instance.CurrentProfile.userid, level + "", star + "", xp + "" }))
        {

        }
    }

    /// <summary>
    /// Matches on this object's own userid and level; if no row matches, nothing is written.
    /// </summary>
    public void UpdateToDatabase()
    {
        DataCenter.Instance.ProfileDbAccess.UpdateInto("stars", new string[] { "star", "xp" }, new string[] { star+"" , xp+ "" }, "level" + "=" + level + " and " + "userid" + "=" + Profile.ToSqlValue(userid));
    }

    /// <summary>
    /// The results are strings, not numbers. If reading the sums fails, for example because SUM
    /// over no matching rows gives NULL, both come back as "0". Empty strings are returned only
    /// when the query yields no row at all.
    /// </summary>
    public static void ReadStarAndXp(int startLevel, int endLevel,out string star,out string xp)
    {
        string sql = "select sum(star),sum(xp) " +
            "from stars where userid="+Profile.ToSqlValue(DataCenter.Instance.CurrentProfile.userid)+ " and level>=" +startLevel +" and level<="+endLevel;
        using (SqliteDataReader reader = DataCenter.Instance.ProfileDbAccess.ExecuteQuery(sql))
        {
            while (reader.Read())
            {
                try
                {
                    star = reader.GetInt32(0) + "";
                    xp = reader.GetInt32(1) + "";
                }
                catch (System.Exception)
                {
                    star = "0";
                    xp = "0";
                }
                return;
            }
        }
        star = string.Empty;
        xp = string.Empty;
    }
}
