/*
 * Describes shop items loaded from the "shop_object_info" table of the map data database, each
 * with its type, price fields, unlock level, item count and cash type. Both static readers return
 * dictionaries keyed by item name: one reads a single ShopObjectType, and the other reads every
 * type whose numeric value is at most CoinPack.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Text;

public class ShopObjectInfo
{
    public int id;
    public ShopObjectType type;
    public string name;
    public int cost;
    /// <summary>
    /// 1000 means 1000 gold coin
    /// </summary>
    public int coinCost;

    public int unlockLevel;

    public int count;

    public CashType cashType;
    /// <summary>
    /// Neither the constructor nor the readers set it, so it stays null until assigned.
    /// </summary>
    public string iabCostString;
    public ShopObjectInfo(int pid, ShopObjectType ptype, string pname, int pcost, int pCoinCost, int level,
    int pcount, CashType pcashtype)
    {
        id = pid;
        type = ptype;
        name = pname;
        cost = pcost;
        count = pcount;
        cashType = pcashtype;
        coinCost = pCoinCost;
        unlockLevel = level;
    }

    /// <summary>
    /// name, ShopObjectInfo
    /// </summary>
    public static Dictionary<string, ShopObjectInfo> ReadShopObjectInfo(ShopObjectType type)
    {
        Dictionary<string, ShopObjectInfo> info = new Dictionary<string, ShopObjectInfo>();
        using (SqliteDataReader reader = DataCenter.Instance.MapdataDbAccess.ReadFullTable("shop_object_info", "where " + "type" + "=" + (int)type))
        {
            while (reader.Read())
            {
                string name = reader.GetString(reader.GetOrdinal("name"));
                // Dictionary.Add throws if two rows of the requested type share a name.
                info.Add(name, new ShopObjectInfo(reader.GetInt32(reader.GetOrdinal("id")),
                (ShopObjectType)reader.GetInt32(reader.GetOrdinal("type")), name,
                reader.GetInt32(reader.GetOrdinal("cost")),
                reader.GetInt32(reader.GetOrdinal("coin_cost")),
                reader.GetInt32(reader.GetOrdinal("unlock_level")),
                reader.GetInt32(reader.GetOrdinal("count")),
                (CashType)reader.GetInt32(reader.GetOrdinal("cash_type"))));
            }
        }
        return info;
    }

    /// <summary>
    /// name, ShopObjectInfo
    /// </summary>
    public static Dictionary<string, ShopObjectInfo> ReadBasicShopObjectInfo()
    {
        Dictionary<string, ShopObjectInfo> info = new Dictionary<string, ShopObjectInfo>();
        // The filter compares the enum's numeric value, so which types are included depends on how
        // ShopObjectType members are numbered up to CoinPack.
        using (SqliteDataReader reader = DataCenter.Instance.MapdataDbAccess.ReadFullTable("shop_object_info", "where " + "type" + "<=" + (int)ShopObjectType.CoinPack))
        {
            while (reader.Read())
            {
                string name = reader.GetString(reader.GetOrdinal("name"));
                // Names must also be unique across all of these types, or Add throws.
                info.Add(name, new ShopObjectInfo(reader.GetInt32(reader.GetOrdinal("id")),
                (ShopObjectType)reader.GetInt32(reader.GetOrdinal("type")), name,
                reader.GetInt32(reader.GetOrdinal("cost")),
                reader.GetInt32(reader.GetOrdinal("coin_cost")),
                reader.GetInt32(reader.GetOrdinal("unlock_level")),
                reader.GetInt32(reader.GetOrdinal("count")),
                (CashType)reader.GetInt32(reader.GetOrdinal("cash_type"))));
            }
        }
        return info;
    }
}
