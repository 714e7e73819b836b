/*
 * Reads every row of the artwork table in the currently loaded stage database, in id order, into
 * ArtworkInfo objects holding id, description and unlock level. DataCenter.LoadStageDatabase must
 * have opened that stage database first.
 */
using System.Collections.Generic;
using Mono.Data.Sqlite;
using UnityEngine;

public class ArtworkInfo {
    public int id;
    public string description;
    public int unlock_level;

    public ArtworkInfo(int pid, string pdescription, int unlockLevel) {
        id = pid;
        description = pdescription;
        unlock_level = unlockLevel;
    }
}

public class Artwork{
    public Artwork() {
    }

    public static List<ArtworkInfo> ReadArtworkInfo() {
        List<ArtworkInfo> ret = new List<ArtworkInfo>();

        using (SqliteDataReader reader = DataCenter.Instance.StageDbAccess.ReadFullTable("artwork", " order by id asc")) {
            while (reader.Read()) {
                ret.Add(new ArtworkInfo(reader.GetInt32(reader.GetOrdinal("id")), reader.GetString(reader.GetOrdinal("description")), reader.GetInt32(reader.GetOrdinal("unlock_level"))));
            }
        }


        return ret;
    }
}
