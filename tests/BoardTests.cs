// The board rules of a level, played in the game scene (GameMain) through the player's touch input, on small
// boards written for each test into a stage database of their own (read by the game's Level code).
using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;


/// <summary>
/// Every test writes its own board through Play, drives it with swaps, taps and waits, then reads
/// the result through At, TypeAt, Chips and Goal. Each one ends by asserting that PlayerLoop.Errors
/// is empty, so an error logged during play fails the test even when the board looks right.
/// </summary>
public class BoardTests : GameTest
{
    /// <summary>
    /// A level to write: rows top first, a token a cell (random chips are of the kinds 1-4 unless ChipSets says
    /// other, so fixed 0s and 5s are the only ones). The chip: x no cell, g a hole chips fall through, . a
    /// random chip, 0-5 a colour, Tn trash of n layers more, F B D N L a bomb, Sn starfish, En empty box, W
    /// whirlpool, Z seaweed, Gn ground of GroundType n; then marks: in ice, ln lock, bn box, pn shell block,
    /// j jellyfish, Pn portal (-n entry, n exit). New chips come in at the top row's cells (Born).
    /// </summary>
    internal sealed class Board
    {
        public string[] Rows;
        /// <summary>
        /// Only cells of the first row become born points, and only while this is true.
        /// </summary>
        public bool Born = true;
        /// <summary>
        /// These are written unchanged into the level row by WriteStage. Moves starts at 20, which
        /// is why a test that spends one swap expects 19 moves left and a refused swap leaves 20.
        /// </summary>
        public int Moves = 20, Time, Shells, Diamonds, Starfish, Jellyfish, WhirlpoolMoves = -100, WhirlpoolStep = 1;
        /// <summary>
        /// ToLightning fills the TO_LIGHTNING_ENOUGH column.
        /// ExplosionsChargeTheMeterThatDropsALightningOnTheBoard sets it to 1, so a single blast
        /// drops a lightning.
        /// </summary>
        public int JellyfishBorn = -100, JellyfishReborn = -100, ToLightning = 10;
        /// <summary>
        /// This goes to the chipSets column as it stands; ABoardWithNoMoveIsReshuffled widens it to
        /// five kinds.
        /// </summary>
        public string ChipSets = "1|2|3|4";
    }

    /// <summary>
    /// Built with TextWriter.Null, a writer that discards everything written to it.
    /// </summary>
    protected readonly GamePlayer Player = new GamePlayer(TextWriter.Null);

    /// <summary>
    /// i counts cells along a line and j counts lines from the bottom, matching where WriteStage
    /// put each token. The entry may be null, which TypeAt turns into ChipType.None.
    /// </summary>
    internal static Chip At(int i, int j) { return GameRoot.Instance.ChipsMatrixForShow[i, j]; }

    internal static ChipType TypeAt(int i, int j) { return At(i, j) == null ? ChipType.None : At(i, j).type; }

    /// <summary>
    /// The count collected so far for the goal of that type, as the level's info holds it.
    /// </summary>
    protected static int Goal(CollectItemType type) { return LevelInfoWrapper.Instance.GetCollectItem(type).currentCollectCount; }

    /// <summary>Writes the board as level 10 of stage 0 (a level with no guide), readies the game as the level
    /// map does and plays it until the board takes input.</summary>
    internal void Play(Board board)
    {
        // Some tests call Play twice, so the loop is reset here and not only in the GameTest
        // constructor.
        PlayerLoop.Reset();
        // Set while a lightning strikes, and left set when an earlier test's world was cleared in the middle of one.
        ChipBomb.TouchDisableSwitch = false;
        // One object carries the components the game scene looks for. DataCenter must be added and
        // given the user before the stage database is loaded.
        GameObject keeper = new GameObject("GameManager");
        DataCenter dc = keeper.AddComponent<DataCenter>();
        keeper.AddComponent<ServerWrapper>();
        keeper.AddComponent<FacebookManager>();
        LevelInfoWrapper info = keeper.AddComponent<LevelInfoWrapper>();
        // Resources.Load returns null for a missing asset, so a missing prefab fails here with a
        // null reference rather than later in the scene.
        info.collectItemPrefab = ((GameObject)Resources.Load("Prefab/UI/collectitem")).GetComponent<CollectItem>();
        info.collectItemSpriteList = new Sprite[4];
        info.daojuItem = ((GameObject)Resources.Load("Prefab/UI/daojuitem")).GetComponent<DaojuItem>();
        keeper.AddComponent<AudioManager>();
        keeper.AddComponent<SceneLoader>();
        dc.InitUserData("1");
        // The stage file must be written before LoadStageDatabase reads it. Level 10 here has to
        // match the number given to InitLevelInfo, CurrentLevelNumber and CaculateCollectionCount
        // below.
        WriteStage(Path.Combine(DataDir, "stage_0.db"), 10, board);
        dc.LoadStageDatabase("stage_0");
        info.InitLevelInfo(10, 10);
        info.InitStarsInfo();
        info.InitDaojuArray();
        dc.CurrentLevelNumber = 10;
        info.CaculateCollectionCount(10);
        // After one second of frames the scene has started. The assert that the main loop is not
        // paused is what tells that the board takes a swap.
        SceneManager.LoadScene("GameMain");
        Player.Wait(1);
        Assert.False(GameRoot.Instance.PauseMainLoop);
    }

    /// <summary>A swipe, and the time the swap takes.</summary>
    protected void Swap(int i, int j, string dir)
    {
        Player.Swipe(i, j, dir);
        // 0.4 s covers the swap alone; callers wait longer when a match has to clear and chips
        // have to fall.
        Player.Wait(0.4f);
    }

    /// <summary>A stage database holding the board as the given level (and an artwork, as a stage has).</summary>
    internal static void WriteStage(string file, int level, Board b)
    {
        // File.Delete does nothing when the file is missing, so each call starts from an empty
        // database and a second Play in a test never sees the first board.
        File.Delete(file);
        using (SqliteConnection db = new SqliteConnection("Data Source=" + file))
        {
            db.Open();
            // The columns carry no declared types, which SQLite allows, so each value is stored as
            // the parameter gives it.
            Exec(db, "create table level (level, timeLimit, movesLimit, chipSets, TrashChips_max, TrashChips_chance, TrashChips_level, " +
                "WhirlpoolOptions_moves_to_rotation, WhirlpoolOptions_step_size, TO_LIGHTNING_ENOUGH, JellyfishOptions_born_moves_count, " +
                "JellyfishOptions_re_born_moves_count, JellyfishOptions_squid_level_target, JellyfishOptions_squid_max_count, levelReward, " +
                "xpReward, levelgoalrequired_shell, levelgoalrequired_diamond, levelgoalrequired_haixing)");
            Exec(db, "create table level_details (level, cell, line, existence, isBornPoint, locks, ice, paints, ground, box, nested_boxes, " +
                "color, nested_trash, jellyfish, whirlpool, reshufflable, portal_idx, passable, coral)");
            Exec(db, "create table artwork (id, description, unlock_level)");
            Exec(db, "insert into artwork values (0, '', 1)");
            // Parameters are numbered in the order of the values after the SQL. So @p12 is the
            // level and fills the first column, @p0 the time limit and @p1 the moves, and Starfish
            // = 2 becomes @p11 in levelgoalrequired_haixing. The literal numbers fill the trash,
            // squid count and reward columns.
            Exec(db, "insert into level values (@p12, @p0, @p1, @p2, 0, 0, -100, @p3, @p4, @p5, @p6, @p7, @p8, -100, 100, 50, @p9, @p10, @p11)",
                b.Time, b.Moves, b.ChipSets, b.WhirlpoolMoves, b.WhirlpoolStep, b.ToLightning, b.JellyfishBorn, b.JellyfishReborn, b.Jellyfish,
                b.Shells, b.Diamonds, b.Starfish, level);
            for (int r = 0; r < b.Rows.Length; r++)
            {
                // RemoveEmptyEntries lets a row hold extra spaces without shifting its columns.
                string[] tokens = b.Rows[r].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tokens.Length; i++)
                {
                    // Born points go only to the first row's cells.
                    object[] cell = Cell(tokens[i], r == 0 && b.Born);
                    // A null from Cell (token x) writes no row, but i still advances, so the cells
                    // after it keep their columns. The values are cell and line, then Cell's
                    // sixteen columns, then the level: 19 values, @p0 to @p18, with @p18 filling
                    // the first column.
                    if (cell != null) Exec(db, "insert into level_details values (@p18, @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, " +
                        "@p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17)", new object[] { i, b.Rows.Length - 1 - r }.Concat(cell).Append(level).ToArray());
                }
            }
        }
    }

    // existence, isBornPoint, locks, ice, paints, ground, box, nested_boxes, color, nested_trash, jellyfish, whirlpool,
    // reshufflable, portal_idx, passable, coral
    private static object[] Cell(string token, bool born)
    {
        // Defaults follow the order of the comment above: the cell exists, with no lock, ice,
        // paint, ground or box, and reshufflable 1 and passable 0. Color, nested_trash, jellyfish,
        // whirlpool, portal_idx, coral and nested_boxes are -100; a '.' token keeps them all.
        object[] c = { 1, born ? 1 : 0, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 };
        int k = 1;
        // k starts after the first character, and the number read there is its argument, as in T1
        // or G13. It is 0 when a mark or the end follows; for 0i2 nothing is read and k stays at
        // 1.
        int arg = Number(token, ref k, 0);
        switch (token[0])
        {
            case 'x': return null;
            // A hole has no cell and no born point but is passable.
            case 'g': c[0] = 0; c[1] = 0; c[14] = 1; break;
            // Trash is written as the PingZi chip type, with arg as nested_trash.
            case 'T': c[8] = (int)ChipType.PingZi; c[9] = arg; break;
            case 'F': c[8] = (int)ChipType.FireCracker; break;
            case 'B': c[8] = (int)ChipType.Bomb; break;
            case 'D': c[8] = (int)ChipType.Dynamite; break;
            case 'N': c[8] = (int)ChipType.Nuke; break;
            case 'L': c[8] = (int)ChipType.Lighting; break;
            // S and E differ only in the box type; their arg is nested_boxes.
            case 'S': c[6] = (int)BoxType.BOX_WITH_PERL; c[7] = arg; break;
            case 'E': c[6] = (int)BoxType.BOX_EMPTY; c[7] = arg; break;
            // Whirlpool and seaweed sit in an empty box, with the direction or coral type in its
            // own column.
            case 'W': c[6] = (int)BoxType.BOX_EMPTY; c[11] = (int)WhirlPoolDirection.Clockwise; break;
            case 'Z': c[6] = (int)BoxType.BOX_EMPTY; c[15] = (int)CoralType.Removeable; break;
            case 'G': c[5] = arg; break;
            case '.': break;
            // Any other first character is taken as a digit: '5' - '0' gives colour 5.
            default: c[8] = token[0] - '0'; break;
        }
        // Each mark is one letter and an optional signed number, and Number leaves k on the next
        // mark. For .P-1 the loop reads mark P, then -1, so portal_idx is -1; for 0i2l1 it sets
        // ice 2 and locks 1. A mark not listed is read with its number and dropped, and j ignores
        // its number.
        while (k < token.Length)
        {
            char mark = token[k++];
            int n = Number(token, ref k, 0);
            switch (mark)
            {
                case 'i': c[3] = n; break;
                case 'l': c[2] = n; break;
                case 'b': c[6] = (int)BoxType.BOX_WITH_CHIP; c[7] = n; break;
                case 'p': c[4] = n; break;
                case 'j': c[10] = 1; break;
                case 'P': c[13] = n; break;
            }
        }
        return c;
    }

    private static int Number(string s, ref int k, int none)
    {
        // Reads an optional minus sign, then digits, and returns none when nothing was read. A
        // minus sign with no digit after it is still taken in, so int.Parse gets "-" and throws.
        int start = k;
        if (k < s.Length && s[k] == '-') k++;
        while (k < s.Length && char.IsDigit(s[k])) k++;
        return k > start ? int.Parse(s.Substring(start, k - start)) : none;
    }

    private static void Exec(SqliteConnection db, string sql, params object[] values)
    {
        using (SqliteCommand cmd = new SqliteCommand(sql, db))
        {
            // Names follow the array order, with @p0 for the first value, matching the numbers
            // written into the SQL.
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
        }
    }

    [Theory]
    [InlineData("3 in a row clear", ". . . . .|0 5 0 . .|. 0 . . .", 1, 0, ChipType.None)]
    [InlineData("4 in a row: firecracker", ". . . . .|0 5 0 0 .|. 0 . . .", 1, 0, ChipType.FireCracker)]
    [InlineData("5 in a row: bomb", ". . . . .|0 0 5 0 0|. . 0 . .", 2, 0, ChipType.Bomb)]
    [InlineData("L of 3 and 3: bomb", "0 . . . .|0 . . . .|5 0 0 . .|0 . . . .", 0, 0, ChipType.Bomb)]
    [InlineData("T of 3 and 3: bomb", ". 0 . . .|. 0 . . .|0 5 0 . .|. 0 . . .", 1, 0, ChipType.Bomb)]
    [InlineData("3 and 4: dynamite", ". 0 . . .|. 0 . . .|0 5 0 0 .|. 0 . . .", 1, 0, ChipType.Dynamite)]
    [InlineData("5 and 3: nuke", ". . 0 . .|. . 0 . .|0 0 5 0 0|. . 0 . .", 2, 0, ChipType.Nuke)]
    public void AMatchMakesTheBombItsSizeAndShapeSay(string name, string rows, int i, int j, ChipType bomb)
    {
        Play(new Board { Rows = rows.Split('|') });
        Swap(i, j, "up");
        // One swap spends one of the 20 moves.
        Assert.Equal(19, DataCenter.Instance.CurrentLevel.currentMovesLimit);
        // With no bomb expected, the chip that moved up must have died in the match; otherwise the
        // expected bomb must stand at that cell.
        Assert.True(bomb == ChipType.None ? At(i, j + 1).Status == Chip.ChipStatus.Died : TypeAt(i, j + 1) == bomb, name);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData("F", 1, 0.35f)]
    [InlineData("B", 5, 0.6f)]
    [InlineData("D", 13, 1f)]
    [InlineData("N", 20, 1.4f)]
    public void ATappedBombBlastsTheChipsInItsReach(string bomb, int reach, float after)
    {
        string line = ". . . . . . . . .";
        Play(new Board { Rows = new[] { line, line, line, ". . . . " + bomb + " . . . .", line, line, line } });
        Player.TapCell(4, 3);
        Player.TapCell(4, 3);
        Player.Wait(after);
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 7; j++)
                Assert.True((At(i, j).Status == Chip.ChipStatus.Died) == ((i - 4) * (i - 4) + (j - 3) * (j - 3) <= reach), i + "," + j);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void LightningStrikesTheKindItIsSwappedWithAndTwoStrikeTheBoard()
    {
        // The lightning at (2, 2) is swapped with the 0 beside it; two more 0s lie in far corners.
        Play(new Board { Rows = new[] { ". . . . 0", ". . . . .", ". . L 0 .", ". . . . .", "0 . . . ." } });
        Swap(2, 2, "right");
        // Checked at once after the swap: each chip but the lightning must be dead exactly when
        // its type is Haigui, so no other kind may be struck.
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
                if (At(i, j).type != ChipType.Lighting) Assert.True((At(i, j).Status == Chip.ChipStatus.Died) == (At(i, j).type == ChipType.Haigui));
        Player.Wait(1);
        // A second later the lightning itself must be gone.
        Assert.DoesNotContain(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>(), c => c != null && c.type == ChipType.Lighting);

        // Two lightnings swapped into each other must leave every chip on the board dead.
        Play(new Board { Rows = new[] { ". . . . .", ". . . . .", ". . L L .", ". . . . .", ". . . . ." } });
        Swap(2, 2, "right");
        Player.Wait(1.35f);
        Assert.All(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>().Where(c => c != null), c => Assert.Equal(Chip.ChipStatus.Died, c.Status));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ExplosionsChargeTheMeterThatDropsALightningOnTheBoard()
    {
        // With TO_LIGHTNING_ENOUGH at 1, the one firecracker blast alone must bring exactly one
        // lightning onto the board.
        Play(new Board { Rows = new[] { ". . . . .", ". . . . .", ". . F . .", ". . . . .", ". . . . ." }, ToLightning = 1 });
        Player.TapCell(2, 2);
        Player.TapCell(2, 2);
        Player.Wait(4);
        Assert.Single(GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>(), c => c != null && c.type == ChipType.Lighting);
        Assert.Equal(1, EffectManager.ExplosionCounter);
        Assert.Empty(PlayerLoop.Errors);
    }

    /// <summary>
    /// The board's chips, with empty entries left out.
    /// </summary>
    private static Chip[] Chips() { return GameRoot.Instance.ChipsMatrixForShow.Cast<Chip>().Where(c => c != null).ToArray(); }

    [Fact]
    public void IceAndLocksHoldAChipThatMatchesFreeLayerByLayer()
    {
        Play(new Board { Rows = new[] { ". . . . .", "0i2 0l1 5 . .", ". . 0 . ." } });
        Chip locked = At(1, 1);
        // A locked chip does not move, and the refused swap costs no move.
        Swap(1, 1, "up");
        Assert.Same(locked, At(1, 1));
        Assert.Equal(20, DataCenter.Instance.CurrentLevel.currentMovesLimit);
        Swap(2, 0, "up");
        Player.Wait(1);
        Assert.Equal(1, At(0, 1).Ices);
        Assert.Same(locked, At(1, 1));
        Assert.Equal(0, locked.Locks);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ALockedChipThatALongMatchFreesMakesNoBombInALaterThree()
    {
        Play(new Board { Rows = new[] { "0 . .", "0 . 5", "5 5 0", "0 . 0", "0l1 0 5" } });
        Chip locked = At(0, 0);
        Swap(2, 3, "down");
        Player.Wait(2);
        Assert.Equal(0, locked.Locks);
        Swap(2, 1, "down");
        Assert.Equal(Chip.ChipStatus.Died, locked.Status);
        // The second three, which holds the freed chip, must leave no firecracker anywhere on the
        // board.
        Assert.DoesNotContain(Chips(), c => c.type == ChipType.FireCracker);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void BoxesTrashAndStarfishLoseALayerToEachMatchOrBlastBeside()
    {
        Play(new Board { Rows = new[] { "0b1 E1 T1 S0 .", "0 5 0 0 .", ". 0 . . ." }, Starfish = 2 });
        Swap(1, 0, "up");
        Player.Wait(3);
        Assert.Equal(0, At(0, 2).Box);
        Assert.Equal(0, At(1, 2).Box);
        // The trash had a layer more, so one hit leaves it trash until the firecracker's blast.
        Assert.Single(Chips(), c => c is ChipTrash);
        Assert.Equal(1, Goal(CollectItemType.Haixing));
        Assert.Equal(ChipType.FireCracker, TypeAt(1, 1));
        Player.TapCell(1, 1);
        Player.TapCell(1, 1);
        Player.Wait(2);
        Assert.DoesNotContain(Chips(), c => c is ChipTrash || c is ChipEmpty);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void GroundBreaksToWhatItHoldsAndGraniteOnlyToBlasts()
    {
        Play(new Board { Rows = new[] { ". . 0 . .", "0 0 5 0 0", "G1 G13 G9 G2 G10", ". . . . ." }, Diamonds = 2 });
        Swap(2, 3, "down");
        Player.Wait(2);
        Assert.NotEqual(ChipType.Ground, TypeAt(0, 1));
        Assert.Equal(GroundType.GROUND_EMPTY, ((ChipGround)At(1, 1)).GroundType);
        Assert.Equal(1, Goal(CollectItemType.Diamond));
        // After the breaks and the fall, a bomb is expected at (3, 1) and granite still at (4, 1);
        // the bomb's blast must then clear every ground chip left.
        Assert.Equal(ChipType.Bomb, TypeAt(3, 1));
        Assert.Equal(GroundType.GROUND_WITH_GRANITE, ((ChipGround)At(4, 1)).GroundType);
        Player.TapCell(3, 1);
        Player.TapCell(3, 1);
        Player.Wait(2);
        Assert.DoesNotContain(Chips(), c => c is ChipGround);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void SeaweedSpreadsEveryTwoMovesAndBreaksBesideAMatch()
    {
        // Seaweed on every other cell has more ways to grow than the board has cells.
        string[] weed = { "Z . Z . Z . Z . Z . Z .", ". Z . Z . Z . Z . Z . Z" };
        Play(new Board { Rows = weed.Concat(weed).Concat(weed).Concat(new[] { ". . . . . . . . . . . .", "0 5 0 . 0 5 0 . . . . .", ". 0 . . . 0 . . . . . ." }).ToArray() });
        Swap(1, 0, "up");
        Player.Wait(1);
        Swap(5, 0, "up");
        Player.Wait(2.5f);
        // Two moves make one new seaweed: 36 + 1.
        Assert.Equal(37, Chips().Count(c => c is ChipHaizao));

        Play(new Board { Rows = new[] { ". . . . .", ". Z . . .", "0 5 0 . .", ". 0 . . ." } });
        Swap(1, 0, "up");
        Player.Wait(1);
        Assert.DoesNotContain(Chips(), c => c is ChipHaizao);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AWhirlpoolTurnsTheChipsAroundItAfterItsMoves()
    {
        // The whirlpool is at (2, 2), and the swap lines up three 0s in column 5, away from it;
        // with WhirlpoolMoves 1, that one move is enough to turn it.
        Play(new Board { Rows = new[] { ". . . . . . .", ". . . . . . .", ". . W . . 5 0", ". . . . . 0 .", ". . . . . 0 ." }, WhirlpoolMoves = 1 });
        Chip corner = At(1, 3);
        Swap(6, 2, "left");
        Player.Wait(1.5f);
        // One clockwise step moves the chip at the whirlpool's upper left, (1, 3), to the cell
        // right above it, (2, 3).
        Assert.Same(corner, At(2, 3));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void JellyfishSwimUpAMoveAndAreCaughtByAMatchOrGetAwayAtTheTop()
    {
        Play(new Board { Rows = new[] { ". . . . .", ". 0 . . .", "0j 5 0 . ." }, Jellyfish = 2, JellyfishBorn = 0, JellyfishReborn = 5 });
        Assert.IsType<ChipShuimu>(At(0, 0));
        Swap(1, 1, "down");
        Player.Wait(2.5f);
        Assert.Equal(1, Goal(CollectItemType.Shuimu));

        // The jellyfish starts at (3, 0). After the first move it has risen to (3, 1), the top
        // line, and after the second it has got away, which brings up the jellyfish loss screen.
        Play(new Board { Rows = new[] { "0 5 0 . 0 5 0", ". 0 . .j . 0 ." }, Jellyfish = 1, JellyfishBorn = 0 });
        Swap(1, 0, "up");
        Player.Wait(1);
        Assert.IsType<ChipShuimu>(At(3, 1));
        Swap(5, 0, "up");
        Player.Wait(1.5f);
        Assert.NotNull(GamePlayer.Find("Canvas/endgamefail_jellyfish(Clone)"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void AJellyfishIsFirstBornAfterItsBornMovesAlone()
    {
        // With JellyfishBorn 1 the marked cell holds no jellyfish until one move has been made.
        Play(new Board { Rows = new[] { "0 5 0 .", ". 0 . .j" }, Jellyfish = 1, JellyfishBorn = 1, JellyfishReborn = 5 });
        Assert.IsNotType<ChipShuimu>(At(3, 0));
        Swap(1, 0, "up");
        Player.Wait(1);
        Assert.IsType<ChipShuimu>(At(3, 0));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ADragThatStartsOffTheBoardSwapsNothing()
    {
        Play(new Board { Rows = new[] { ". . . . .", "0 5 0 . .", ". 0 . . ." } });
        // The test taps a cell first, then drags from screen point 0, 0, off the board; the move
        // count must stay at 20.
        Player.TapCell(1, 0);
        Player.Run("drag 0 0 640 720");
        Player.Wait(0.4f);
        Assert.Equal(20, DataCenter.Instance.CurrentLevel.currentMovesLimit);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void ChipsFallThroughHolesAndPortals()
    {
        Play(new Board { Rows = new[] { ". . .", ". .P-1 .", "g x .", ". 0P1 .", "0 5 0" } });
        Chip aboveHole = At(0, 3), atEntry = At(1, 3);
        Swap(1, 1, "down");
        Player.Wait(0.6f);
        // The chip above the hole drops through it to (0, 1), and the chip at the entry comes out
        // below the missing cell at (1, 1).
        Assert.Same(aboveHole, At(0, 1));
        Assert.Same(atEntry, At(1, 1));
        Assert.Equal(ChipType.ZhenZhu, TypeAt(1, 0));
        Assert.Empty(PlayerLoop.Errors);
    }

    // A swap of two neighbouring plain chips that lines up three of a kind, as the board stands: its first cell
    // and direction, or null.
    internal static Tuple<int, int, string> FindMove()
    {
        // Scans cells column by column, trying each with its right and its upper neighbour, and
        // returns the first pair found. The board is copied into t with every non-plain cell as
        // None, and the pair is exchanged only in the copy. A run through either moved cell makes
        // it a move, and the board itself is never touched.
        for (int i = 0; i < Utility.MapWidth; i++)
            for (int j = 0; j < Utility.MapHeight; j++)
                foreach (string dir in new[] { "right", "up" })
                {
                    int k = dir == "right" ? i + 1 : i, l = dir == "up" ? j + 1 : j;
                    if (k >= Utility.MapWidth || l >= Utility.MapHeight || !Plain(i, j) || !Plain(k, l)) continue;
                    ChipType[,] t = new ChipType[Utility.MapWidth, Utility.MapHeight];
                    for (int x = 0; x < Utility.MapWidth; x++)
                        for (int y = 0; y < Utility.MapHeight; y++) t[x, y] = Plain(x, y) ? TypeAt(x, y) : ChipType.None;
                    (t[i, j], t[k, l]) = (t[k, l], t[i, j]);
                    if (Run(t, i, j) || Run(t, k, l)) return Tuple.Create(i, j, dir);
                }
        return null;
    }

    /// <summary>
    /// Only chips of class ChipBasic that are swapable count, so other chip classes never form part
    /// of a move.
    /// </summary>
    private static bool Plain(int i, int j) { return At(i, j) is ChipBasic && At(i, j).Swapable(); }

    private static bool Run(ChipType[,] t, int i, int j)
    {
        // same is false off the board. It compares with the type at (i, j), so it can also match
        // None.
        Func<int, int, bool> same = (x, y) => x >= 0 && y >= 0 && x < Utility.MapWidth && y < Utility.MapHeight && t[x, y] == t[i, j];
        // h and v count the cell itself plus its like neighbours along the line and along the
        // column.
        int h = 1, v = 1;
        for (int x = i - 1; same(x, j); x--) h++;
        for (int x = i + 1; same(x, j); x++) h++;
        for (int y = j - 1; same(i, y); y--) v++;
        for (int y = j + 1; same(i, y); y++) v++;
        // A None cell never counts, so empty or blocked cells make no run. With A at (0, 0) and
        // (1, 0), an A moved to (2, 0) gets h = 1 + 2 = 3.
        return t[i, j] != ChipType.None && (h >= 3 || v >= 3);
    }

    [Fact]
    public void ABoardWithNoMoveIsReshuffled()
    {
        // A three by three board of random chips of five kinds.
        Play(new Board { Rows = new[] { ". . .", ". . .", ". . ." }, ChipSets = "1|2|3|4|5" });
        Animator notice = MainGameUIManager.Instance.transform.Find("nomove").GetComponent<Animator>();
        bool noticed = false;
        // Up to 200 rounds of 0.1 s each: play a move while one is found, until the no-move notice
        // shows.
        for (int k = 0; k < 200 && !noticed; k++)
        {
            // Moves are looked for only while all chips are steady, so the scan never reads a
            // board in mid-fall.
            Tuple<int, int, string> move = GameRoot.Instance.AllChipSteady ? FindMove() : null;
            if (move != null) Swap(move.Item1, move.Item2, move.Item3);
            Player.Wait(0.1f);
            noticed = notice.CurrentState == "nomove_show";
        }
        Assert.True(noticed);
        // Three seconds after the notice, the board must have a move again.
        Player.Wait(3);
        Assert.NotNull(FindMove());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(4, 0, 3)]
    [InlineData(2, 0, 2)]
    [InlineData(1, 0, 1)]
    [InlineData(0, 60, 3)]
    public void AWonLevelGetsStarsForTheMovesOrTimeLeftAndSavesThem(int moves, int time, int stars)
    {
        // One shell goal, with the shell block at (0, 1) on the matched line, so the one swap wins
        // the level. The swap leaves 3, 1 or 0 moves from 4, 2 or 1, for 3, 2 or 1 stars; a 60 s
        // level with Moves 0 gives 3.
        Play(new Board { Rows = new[] { ". . . . .", "0p1 5 0 . .", ". 0 . . ." }, Shells = 1, Moves = moves, Time = time });
        Swap(1, 0, "up");
        Player.Wait(8);
        Assert.NotNull(GamePlayer.Find("Canvas/endgamesuccess(Clone)/continue"));
        // The stars must be saved for level 10 and also set on the current profile.
        Assert.Equal(stars, Stars.ReadStarsDictionary("1", 0)[10].star);
        Assert.Equal(stars, DataCenter.Instance.CurrentProfile.stars);
        Assert.Empty(PlayerLoop.Errors);
    }
}
