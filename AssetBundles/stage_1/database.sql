-- Stage 1's levels (read through DataCenter.StageDbAccess once the stage is loaded). The server
-- stand-in's build turns this text into the bundle's "database" entry with sqlite3.
-- Every column is read with GetInt32 but chipSets and description (GetString); -100 (Utility.DATANULL)
-- means "none" wherever the code compares with it.

-- One row a level (Level, LevelManager.cs).
--   timeLimit / movesLimit   seconds for a timed level (timeLimit > 0), else the moves allowed
--   chipSets                 the ChipType numbers that fall, e.g. '0|1|2|3|4'
--   TrashChips_*             trash (bottle) chips: max on the board, chance in percent of a new chip,
--                            level (-100: 0)
--   WhirlpoolOptions_*       moves between turns and slots a turn (-100: no whirlpool)
--   TO_LIGHTNING_ENOUGH      charges that fill the lightning meter (not 0: the meter divides by it)
--   JellyfishOptions_*       moves before the first and the next jellyfish, jellyfish to collect (the
--                            goal, 0 none), most on the board (-100: 100)
--   levelReward / xpReward   coins and xp for a first win
--   levelgoalrequired_*      goals: shells (from painted cells), diamonds, starfish (0 none)
CREATE TABLE level (
    level INTEGER PRIMARY KEY,
    timeLimit INTEGER NOT NULL,
    movesLimit INTEGER NOT NULL,
    chipSets TEXT NOT NULL,
    TrashChips_max INTEGER NOT NULL,
    TrashChips_chance INTEGER NOT NULL,
    TrashChips_level INTEGER NOT NULL,
    WhirlpoolOptions_moves_to_rotation INTEGER NOT NULL,
    WhirlpoolOptions_step_size INTEGER NOT NULL,
    TO_LIGHTNING_ENOUGH INTEGER NOT NULL,
    JellyfishOptions_born_moves_count INTEGER NOT NULL,
    JellyfishOptions_re_born_moves_count INTEGER NOT NULL,
    JellyfishOptions_squid_level_target INTEGER NOT NULL,
    JellyfishOptions_squid_max_count INTEGER NOT NULL,
    levelReward INTEGER NOT NULL,
    xpReward INTEGER NOT NULL,
    levelgoalrequired_shell INTEGER NOT NULL,
    levelgoalrequired_diamond INTEGER NOT NULL,
    levelgoalrequired_haixing INTEGER NOT NULL
);

-- One row a board cell of a level: cell is the column (0 left, up to 11), line the row (0 bottom, up
-- to 8); a cell with no row is no part of the board.
--   existence       1 a board cell, 0 a hole
--   isBornPoint     1 where new chips fall in (on the top row)
--   locks, ice      hits that free the chip (0 none)
--   paints          shell blocks under the chip: hits, one shell each of the last two (0 none)
--   ground          GroundType (0 none); box BoxType (0 none), nested_boxes its layers (-100 none)
--   color           ChipType of a fixed chip (-100 random)
--   nested_trash    level of a fixed trash chip; jellyfish, whirlpool (WhirlPoolDirection), portal_idx
--                   (-n entry, n exit of pair n), coral (CoralType): -100 none
--   reshufflable    0 keeps the chip in place when the board is reshuffled
--   passable        1 lets chips fall through this hole
CREATE TABLE level_details (
    level INTEGER NOT NULL,
    cell INTEGER NOT NULL,
    line INTEGER NOT NULL,
    existence INTEGER NOT NULL,
    isBornPoint INTEGER NOT NULL,
    locks INTEGER NOT NULL,
    ice INTEGER NOT NULL,
    paints INTEGER NOT NULL,
    ground INTEGER NOT NULL,
    box INTEGER NOT NULL,
    nested_boxes INTEGER NOT NULL,
    color INTEGER NOT NULL,
    nested_trash INTEGER NOT NULL,
    jellyfish INTEGER NOT NULL,
    whirlpool INTEGER NOT NULL,
    reshufflable INTEGER NOT NULL,
    portal_idx INTEGER NOT NULL,
    passable INTEGER NOT NULL,
    coral INTEGER NOT NULL,
    PRIMARY KEY (level, cell, line)
);

-- The stage's artworks, unlocked by reaching a level (Artwork.cs).
CREATE TABLE artwork (
    id INTEGER PRIMARY KEY,
    description TEXT NOT NULL,
    unlock_level INTEGER NOT NULL
);

-- Level 2: six kinds of chip on a 9 x 8 board, 25 moves to free the 6 shells across its middle.
INSERT INTO level VALUES (2, 0, 25, '0|1|2|3|4|5', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 120, 60, 6, 0, 0);
WITH RECURSIVE n(v) AS (SELECT 0 UNION ALL SELECT v + 1 FROM n WHERE v < 8)
INSERT INTO level_details
SELECT 2, c.v, l.v, 1, l.v = 7, 0, 0, c.v IN (3, 4, 5) AND l.v IN (3, 4), 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100
FROM n AS c, n AS l WHERE l.v < 8;

INSERT INTO artwork VALUES (0, 'The deep garden', 2);
