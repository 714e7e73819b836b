/*
 * Loads level data from the SQLite tables level and level_details into Level objects, each built
 * around a grid of Cell records, and picks random chip types for a level. A Level is filled either
 * all at once by the (DbAccess, int) constructor or in two steps. In the two-step path,
 * PreloadLevel reads the summary columns for a range of levels into a dictionary, and
 * CompleteLevelInfo later adds chip sets, special options and the cell grid to one of them. Both
 * paths place level_details rows into cellMatrix at [cell, line], and any position without a row
 * stays null. Reset restores the per-attempt time and move counters from the loaded limits.
 */
using UnityEngine;
using System.Text;
using Mono.Data.Sqlite;
using System.Collections.Generic;

/// <summary>
/// One grid position as stored in a level_details row. The fields start at Utility.DATANULL
/// sentinels or a Random color, and both loaders overwrite every one of them from the row.
/// </summary>
public class Cell

{
    public bool existence ;
    public bool isBornPoint;
    public int locks;
    public int ice;
    public int paints;
    public ChipType color = ChipType.Random;
    public GroundType ground;
    public BoxType box;
    public int nestedBoxes;
    public int nestedTrash = Utility.DATANULL;
    public int jellyFish = Utility.DATANULL;
    public WhirlPoolDirection whirlPoolDirection = (WhirlPoolDirection)Utility.DATANULL;
    public bool reshufflable=true;
	public int portal_idx=Utility.DATANULL;
    public bool passable;
    public CoralType coral=(CoralType)Utility.DATANULL;
}

public class Level 
{
    /// <summary>
    /// The bounds come from max and min of the level's cell and line columns; width follows cell
    /// and height follows line.
    /// </summary>
    public int minWidth;
    public int maxWidth;
    public int maxHeight;
    public int minHeight;

    public int level;
    public int timeLimit;
    public int movesLimit;
    /// <summary>
    /// Chip type values parsed from the '|'-separated chipSets column. The random pickers index
    /// into this list, so it must be non-empty before they are called.
    /// </summary>
    public List<int> chipSets = new List<int>();
    public int trashChipsMax;
    public int trashChipChance;
    public int whirlpoolMovesToRotation = Utility.DATANULL;
    public int whirlpoolStepSize;
    public int toLightEnough;
    public int jellyfishBornMovesCount;
    public int jellyfishRebornMovesCount;
    public int jellyfishTargetCount;
    public int jellyfishMaxCount;
    public int trashChipsLevel;
    public int levelReward;
    public int xpReward;

    public int levelgoalrequired_shell;
    public int levelgoalrequired_diamond;
    public int levelgoalrequired_haixing;


    /// <summary>
    /// Counters for the running attempt; both loaders set them equal to the limits, and Reset
    /// copies the limits back.
    /// </summary>
    public int currentTimeLimit;
    public int currentMovesLimit;

     /// <summary>
     /// Indexed [cell, line], so the first index is width and the second height, with one more line
     /// index than Utility.MapHeight; positions with no level_details row stay null.
     /// </summary>
     public Cell[,] cellMatrix = new Cell[Utility.MapWidth, Utility.MapHeight + 1];

    public Level()
    {
    }

    /// <summary>
    /// 从数据库读取指定关卡的全部信息
    /// </summary>
    public Level(DbAccess pDba, int pLevelNumber)
    {
        //1. get row numbers and cell numbers from data base
        using (SqliteDataReader boundsRs = pDba.ExecuteQuery("select max(line),max(cell),min(line),min(cell) from level_details where level=" + pLevelNumber))
        {
            // The aggregate query without GROUP BY returns one row, so this loop runs once.
            while (boundsRs.Read())
            {
                this.maxHeight = boundsRs.GetInt32(0);
                this.maxWidth = boundsRs.GetInt32(1);
                this.minHeight = boundsRs.GetInt32(2);
                this.minWidth = boundsRs.GetInt32(3);
            }
        }

        //2. get level options from data base
        using (SqliteDataReader optionRs = pDba.ReadFullTable("level", " where level=" + pLevelNumber))
        {
            while (optionRs.Read())
            {
                this.level = optionRs.GetInt32(optionRs.GetOrdinal("level"));
                this.currentTimeLimit = this.timeLimit = optionRs.GetInt32(optionRs.GetOrdinal("timeLimit"));
                this.currentMovesLimit = this.movesLimit = optionRs.GetInt32(optionRs.GetOrdinal("movesLimit"));
                // Example: "1|3|5" adds 1, 3 and 5; int.Parse throws on an empty or non-numeric
                // piece.
                foreach (string chipSet in optionRs.GetString(optionRs.GetOrdinal("chipSets")).Split('|'))
                {
                    this.chipSets.Add(int.Parse(chipSet));
                }
                this.trashChipsMax = optionRs.GetInt32(optionRs.GetOrdinal("TrashChips_max"));
                this.trashChipChance = optionRs.GetInt32(optionRs.GetOrdinal("TrashChips_chance"));
                this.whirlpoolMovesToRotation = optionRs.GetInt32(optionRs.GetOrdinal("WhirlpoolOptions_moves_to_rotation"));
                this.whirlpoolStepSize = optionRs.GetInt32(optionRs.GetOrdinal("WhirlpoolOptions_step_size"));
                this.toLightEnough = optionRs.GetInt32(optionRs.GetOrdinal("TO_LIGHTNING_ENOUGH"));
                this.jellyfishBornMovesCount = optionRs.GetInt32(optionRs.GetOrdinal("JellyfishOptions_born_moves_count"));
                this.jellyfishRebornMovesCount = optionRs.GetInt32(optionRs.GetOrdinal("JellyfishOptions_re_born_moves_count"));
                this.jellyfishTargetCount = optionRs.GetInt32(optionRs.GetOrdinal("JellyfishOptions_squid_level_target"));
                int maxCount = optionRs.GetInt32(optionRs.GetOrdinal("JellyfishOptions_squid_max_count"));
                // A stored DATANULL is replaced by 100, and trashChipsLevel below falls back to 0
                // in the same way.
                this.jellyfishMaxCount = maxCount == Utility.DATANULL ? 100 : maxCount;
                int trashLevel = optionRs.GetInt32(optionRs.GetOrdinal("TrashChips_level"));
                this.trashChipsLevel = trashLevel == Utility.DATANULL ? 0 : trashLevel;
                this.levelReward = optionRs.GetInt32(optionRs.GetOrdinal("levelReward"));
                this.xpReward = optionRs.GetInt32(optionRs.GetOrdinal("xpReward"));
                this.levelgoalrequired_shell = optionRs.GetInt32(optionRs.GetOrdinal("levelgoalrequired_shell"));
                this.levelgoalrequired_diamond = optionRs.GetInt32(optionRs.GetOrdinal("levelgoalrequired_diamond"));
                this.levelgoalrequired_haixing = optionRs.GetInt32(optionRs.GetOrdinal("levelgoalrequired_haixing"));
            }
        }

        //3. initialise the level object
        using (SqliteDataReader cellRs = pDba.ReadFullTable("level_details", " where level=" + pLevelNumber))
        {
            while (cellRs.Read())
            {
                // cell is the first grid index and line the second, matching the bounds query;
                // values outside the matrix size throw IndexOutOfRangeException.
                int cellAt = cellRs.GetInt32(cellRs.GetOrdinal("cell"));
                int lineAt = cellRs.GetInt32(cellRs.GetOrdinal("line"));
                Cell cell = new Cell();
                cell.existence = cellRs.GetInt32(cellRs.GetOrdinal("existence")) == 1;
                cell.isBornPoint = cellRs.GetInt32(cellRs.GetOrdinal("isBornPoint")) == 1;
                cell.locks = cellRs.GetInt32(cellRs.GetOrdinal("locks"));
                cell.ice = cellRs.GetInt32(cellRs.GetOrdinal("ice"));
                cell.paints = cellRs.GetInt32(cellRs.GetOrdinal("paints"));
                cell.ground = (GroundType)cellRs.GetInt32(cellRs.GetOrdinal("ground"));
                cell.box = (BoxType)cellRs.GetInt32(cellRs.GetOrdinal("box"));
                cell.nestedBoxes = cellRs.GetInt32(cellRs.GetOrdinal("nested_boxes"));
                cell.color = (ChipType)cellRs.GetInt32(cellRs.GetOrdinal("color"));
                cell.nestedTrash = cellRs.GetInt32(cellRs.GetOrdinal("nested_trash"));
                cell.jellyFish = cellRs.GetInt32(cellRs.GetOrdinal("jellyfish"));
                cell.whirlPoolDirection = (WhirlPoolDirection)cellRs.GetInt32(cellRs.GetOrdinal("whirlpool"));
                // Any nonzero value counts as reshufflable, while existence, isBornPoint and
                // passable need exactly 1.
                cell.reshufflable = cellRs.GetInt32(cellRs.GetOrdinal("reshufflable")) != 0;
                cell.portal_idx = cellRs.GetInt32(cellRs.GetOrdinal("portal_idx"));
                cell.passable = cellRs.GetInt32(cellRs.GetOrdinal("passable")) == 1;
                cell.coral = (CoralType)cellRs.GetInt32(cellRs.GetOrdinal("coral"));
                this.cellMatrix[cellAt, lineAt] = cell;
            }
        }
    }

    /// <summary>
    /// 有概率生成垃圾
    /// </summary>
    /// <returns></returns>
    public ChipType GetRandomChipTypeWithTrash(){
        ChipType type;
        if (this.trashChipChance > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so percent runs from 1 to 99.
            // Example: a trashChipChance of 20 opens the trash branch for 20 of those 99 values.
            int percent = Random.Range (1, 100);
            if (percent > this.trashChipChance) {
                type = (ChipType)chipSets[Random.Range (0, chipSets.Count)];
            }
            //只有小于垃圾Max的时候才掉垃圾
            else if (ChipTrash.PingziCounter < this.trashChipsMax || this.trashChipsMax <= 0)
            {
                // A trashChipsMax of 0 or less means no cap. Otherwise trash is chosen only while
                // ChipTrash.PingziCounter is below the cap, and the next branch gives a regular
                // chip once the cap is reached.
                type = ChipType.PingZi;
            }
            else {
                type = (ChipType)chipSets[Random.Range (0, chipSets.Count)]; 
            }
        }
        else
        {
            // A chance of 0 or less never yields trash.
            type = (ChipType)chipSets[Random.Range (0, chipSets.Count)];
        }
        return type;
    }

    /// <summary>
    /// 不包含垃圾生成 
    /// </summary>
    public ChipType GetRandomChipTypeWithoutTrash(){
        // A uniform pick over chipSets, so a repeated entry raises that chip's odds.
        return  (ChipType)chipSets[Random.Range (0, chipSets.Count)];
    }

    /*
     * DbAccess pDba, current DataBase Access Object reference
     * Dictionary<int,Level> levelDic, the dictionary will be fulfilled by incomplete level info.
     * startLevel, from which level will the dictionary start?
     * endLevel, over which the level will keep the status of incomplete.
     */
    public static void PreloadLevel(DbAccess pDba, Dictionary<int, Level> levelDic, int startLevel, int endLevel)
    {
        // The range is inclusive at both ends. Only the summary columns are read; chipSets and
        // cellMatrix stay empty until CompleteLevelInfo runs for that level.
        using (SqliteDataReader myRs = pDba.ExecuteQuery("select level,timeLimit,movesLimit,JellyfishOptions_squid_level_target,levelgoalrequired_shell,levelgoalrequired_diamond,levelgoalrequired_haixing,levelReward,xpReward from level where level>=" + startLevel + " and level<=" + endLevel))
        {
            while (myRs.Read())
            {
                Level l = new Level();
                l.level = myRs.GetInt32(0);
                l.currentTimeLimit = l.timeLimit = myRs.GetInt32(1);
                l.currentMovesLimit = l.movesLimit = myRs.GetInt32(2);
                l.jellyfishTargetCount = myRs.GetInt32(3); //JellyfishOptions_squid_level_target

                l.levelgoalrequired_shell = myRs.GetInt32(4);
                l.levelgoalrequired_diamond = myRs.GetInt32(5);
                l.levelgoalrequired_haixing = myRs.GetInt32(6);
                l.levelReward = myRs.GetInt32(7);
                l.xpReward = myRs.GetInt32(8);
                // Dictionary.Add throws ArgumentException if levelDic already holds this level
                // number.
                levelDic.Add(l.level, l);
            }
        }
    }

    /// <summary>
    /// level.level must already be set, as PreloadLevel does. This method fills in what
    /// PreloadLevel skipped, using the same queries as the constructor, and it appends to chipSets
    /// without clearing the list first.
    /// </summary>
    public static void CompleteLevelInfo(DbAccess pDba, Level level)
    {
        //1. get row numbers and cell numbers from data base
        using (SqliteDataReader myRs = pDba.ExecuteQuery("select max(line),max(cell),min(line),min(cell) from level_details where level="+level.level))
        {
            while (myRs.Read())
            {
                level.maxHeight = myRs.GetInt32(0);
                level.maxWidth = myRs.GetInt32(1);
                level.minHeight = myRs.GetInt32(2);
                level.minWidth = myRs.GetInt32(3);
            }
        }

        //2. get level options from data base
        using (SqliteDataReader myRs = pDba.ReadFullTable ("level"," where level="+level.level)) 
        {
            while (myRs.Read())
            {
                string[] chipSetStrings = myRs.GetString(myRs.GetOrdinal("chipSets")).Split('|');
                for(int i=0;i<chipSetStrings.Length;i++){
                    level.chipSets.Add(int.Parse(chipSetStrings[i]));
                }
                level.trashChipsMax = myRs.GetInt32(myRs.GetOrdinal("TrashChips_max"));
                level.trashChipChance = myRs.GetInt32(myRs.GetOrdinal("TrashChips_chance"));
                level.whirlpoolMovesToRotation = myRs.GetInt32(myRs.GetOrdinal("WhirlpoolOptions_moves_to_rotation"));
                level.whirlpoolStepSize=myRs.GetInt32(myRs.GetOrdinal("WhirlpoolOptions_step_size"));
                level.toLightEnough=myRs.GetInt32(myRs.GetOrdinal("TO_LIGHTNING_ENOUGH"));
                level.jellyfishBornMovesCount=myRs.GetInt32(myRs.GetOrdinal("JellyfishOptions_born_moves_count"));
                level.jellyfishRebornMovesCount=myRs.GetInt32(myRs.GetOrdinal("JellyfishOptions_re_born_moves_count"));
                int maxCount=myRs.GetInt32(myRs.GetOrdinal("JellyfishOptions_squid_max_count"));
                level.jellyfishMaxCount=maxCount==Utility.DATANULL?100:maxCount;
                // The same DATANULL-to-0 fallback as in the constructor.
                level.trashChipsLevel=myRs.GetInt32(myRs.GetOrdinal("TrashChips_level"));
                level.trashChipsLevel=level.trashChipsLevel == Utility.DATANULL ? 0 : level.trashChipsLevel;
            }
        }
        //3. initialise the level object 
        using (SqliteDataReader myRs = pDba.ReadFullTable ("level_details"," where level="+level.level))
        {
            // Scratch value for the flag columns below, compared against 1 or 0 to make each bool.
            int columnValue=0;
            while (myRs.Read())
            {
                int cellAt = myRs.GetInt32(myRs.GetOrdinal("cell"));
                int lineAt = myRs.GetInt32(myRs.GetOrdinal("line"));
                Cell cell = new Cell();
                columnValue=myRs.GetInt32(myRs.GetOrdinal("existence"));
                cell.existence= columnValue == 1 ? true : false;
                columnValue=myRs.GetInt32(myRs.GetOrdinal("isBornPoint"));
                cell.isBornPoint=columnValue==1?true:false;
                cell.locks = myRs.GetInt32(myRs.GetOrdinal("locks"));
                cell.ice = myRs.GetInt32(myRs.GetOrdinal("ice"));
                cell.paints = myRs.GetInt32(myRs.GetOrdinal("paints"));
                cell.ground = (GroundType)myRs.GetInt32(myRs.GetOrdinal("ground"));
                cell.box = (BoxType)myRs.GetInt32(myRs.GetOrdinal("box"));
                cell.nestedBoxes = myRs.GetInt32(myRs.GetOrdinal("nested_boxes"));
                cell.color =(ChipType)myRs.GetInt32(myRs.GetOrdinal("color"));
                cell.nestedTrash = myRs.GetInt32(myRs.GetOrdinal("nested_trash"));
                cell.jellyFish = myRs.GetInt32(myRs.GetOrdinal("jellyfish"));
                cell.whirlPoolDirection = (WhirlPoolDirection)myRs.GetInt32(myRs.GetOrdinal("whirlpool"));
                columnValue=myRs.GetInt32(myRs.GetOrdinal("reshufflable"));
                cell.reshufflable=columnValue==0?false:true;
                cell.portal_idx=myRs.GetInt32(myRs.GetOrdinal("portal_idx"));
                columnValue=myRs.GetInt32(myRs.GetOrdinal("passable"));
                cell.passable = columnValue ==1 ? true : false;
                cell.coral = (CoralType)myRs.GetInt32(myRs.GetOrdinal("coral"));
                level.cellMatrix[cellAt, lineAt] = cell;
            }
        }
    }

    /// <summary>
    /// Call before replaying a level to restore the move and time counters; no other field is
    /// changed.
    /// </summary>
    public void Reset()
    {
        currentTimeLimit = timeLimit;
        currentMovesLimit = movesLimit;
    }
}
