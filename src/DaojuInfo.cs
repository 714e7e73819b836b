/*
 * Holds shop definitions of item packs and the player's owned item counts. DaojuManager reads pack
 * definitions from the shop table in the map data database and builds the per-user list from the
 * profile database's daoju table. UserDaoju.SaveToDatabase writes one entry back, updating its row
 * or inserting one when none exists.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;

public class DaojuInfo {
    public DaojuTypeNew type;
    public string name;
    public int diamondCost; // diamond cost
    public int coinCost; // how many coin it cost.
    public int unlockLevel;
    public int count;
    public Sprite daojuSprite;
    public DaojuInfo() {

    }
}

public class UserDaoju {
    public DaojuTypeNew type; // the daoju index.
    public int count; // how many such daoju the player has.
    public string userid;
    public bool isGetFree;
    public UserDaoju() {
    }
    public void SaveToDatabase() {
        // A negative count is never saved; the method returns without touching the database.
        if(count < 0) {
            return;
        }
        int isFreeInt = (isGetFree==true)?1:0;
        DbAccess da = DataCenter.Instance.ProfileDbAccess;
        // Updates count and the free-claim flag, stored as 1 or 0, for this user and item id; zero
        // affected rows means the row is missing, so it is inserted.
        int ret = da.UpdateInto("daoju", new string[] { "count", "getfree" }, new int[] { count,isFreeInt  }, " userid='" + userid.Replace("'", "''") + "' and id=" + (int)type);
        if(ret <= 0) {
            using (var reader = da.InsertIntoSpecific("daoju", new string[]{"id","count","userid","getfree"}, new string[]{(int)type+"",count+"",userid,isFreeInt+""}) ){

            }
        }
    }
}

public class DaojuManager {
    public DaojuManager() {
    }

    public static List<DaojuInfo> ReadDaojuInfoList() {
        List<DaojuInfo> ret = new List<DaojuInfo>();

        // Only shop rows of type DaojuPack are read; their id doubles as the DaojuTypeNew value
        // and the cost column is the diamond price.
        using (SqliteDataReader reader = DataCenter.Instance.MapdataDbAccess.ReadFullTable("shop_object_info", " where type=" + (int)ShopObjectType.DaojuPack + " order by id asc")) {
            while (reader.Read()) {
                DaojuInfo di = new DaojuInfo();
                di.type = (DaojuTypeNew)reader.GetInt32(reader.GetOrdinal("id"));
                di.name = reader.GetString(reader.GetOrdinal("name"));
                di.diamondCost = reader.GetInt32(reader.GetOrdinal("cost"));
                di.coinCost = reader.GetInt32(reader.GetOrdinal("coin_cost"));
                di.count = reader.GetInt32(reader.GetOrdinal("count"));
                di.unlockLevel = reader.GetInt32(reader.GetOrdinal("unlock_level"));
                ret.Add(di);
            }
        }

        return ret;
    }

    public static List<UserDaoju> ReadUserDaojuCount(int max) {
        List<UserDaoju> ret = new List<UserDaoju>();
        // Pre-fills max entries with count 0 and isGetFree false, typed BombCombination1 + i, so
        // items the user never saved still appear.
        for (int i = 0; i < max; i++) {
            UserDaoju ud = new UserDaoju();
            ud.userid = DataCenter.Instance.CurrentProfile.userid;
            ud.type =(DaojuTypeNew)(i+(int)DaojuTypeNew.BombCombination1);
            ret.Add(ud);
        }

        using (var reader = DataCenter.Instance.ProfileDbAccess.ReadFullTable("daoju", "where userid='" + DataCenter.Instance.CurrentProfile.userid.Replace("'", "''") + "' order by id asc")) {
            while (reader.Read()) {
                int id = reader.GetInt32(reader.GetOrdinal("id"));
                int count = reader.GetInt32(reader.GetOrdinal("count"));
                // A stored id maps to its list slot by subtracting BombCombination1, e.g.
                // BombCombination1 + 2 goes to slot 2, so stored ids must fall within the first
                // max types.
                int index = id-(int)DaojuTypeNew.BombCombination1;
                ret[index].count = count;
                ret[index].type = (DaojuTypeNew)id;
                int isFreeInt = reader.GetInt32(reader.GetOrdinal("getfree"));
                ret[index].isGetFree = isFreeInt == 0 ? false : true;
            }
        }

        return ret;
    }
}
