-- Stage 0's levels (read through DataCenter.StageDbAccess once the stage is loaded). The server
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

-- The boards are laid on a 9 x 8 grid (cells 0-8, lines 0-7) with new chips born on line 7: every level's
-- cells start as plain random ones from this temporary table (not kept in the file), then each level's
-- updates below give cells their chips, obstacles and goals.
CREATE TEMP TABLE grid AS WITH RECURSIVE n(v) AS (SELECT 0 UNION ALL SELECT v + 1 FROM n WHERE v < 8)
SELECT c.v AS cell, l.v AS line FROM n AS c, n AS l WHERE l.v < 8;

-- Level 1 (the guide's first match: swap the chip at 5,5 down to line 4's pair): four kinds of chip,
-- 20 moves to free the 4 shells under the guide's chips.
INSERT INTO level VALUES (1, 0, 20, '0|1|2|3', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 100, 50, 4, 0, 0);
INSERT INTO level_details SELECT 1, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET paints = 1 WHERE level = 1 AND (cell, line) IN (VALUES (5, 5), (4, 4), (6, 4), (5, 4));
UPDATE level_details SET color = 0 WHERE level = 1 AND (cell, line) IN (VALUES (5, 5), (4, 4), (6, 4));
UPDATE level_details SET color = 1 WHERE level = 1 AND cell = 5 AND line = 4;

-- Level 2 (the guide's first bomb: four in a row make a firecracker at 4,5, a tap sets it off): 20 moves
-- for 8 shells.
INSERT INTO level VALUES (2, 0, 20, '0|1|2|3', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 100, 50, 8, 0, 0);
INSERT INTO level_details SELECT 2, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET paints = 1 WHERE level = 2 AND (line = 5 AND cell BETWEEN 2 AND 6 OR line = 4 AND cell BETWEEN 3 AND 5);
UPDATE level_details SET color = 0 WHERE level = 2 AND (cell, line) IN (VALUES (4, 6), (2, 5), (3, 5), (5, 5));
UPDATE level_details SET color = 1 WHERE level = 2 AND cell = 4 AND line = 5;

-- Level 3 (the guide's lightning at 5,4: swapped with a chip, it strikes every chip of that kind): five
-- kinds, 20 moves for 10 shells.
INSERT INTO level VALUES (3, 0, 20, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 120, 60, 10, 0, 0);
INSERT INTO level_details SELECT 3, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET paints = 1 WHERE level = 3 AND cell BETWEEN 2 AND 6 AND line BETWEEN 3 AND 4;
UPDATE level_details SET color = 36 WHERE level = 3 AND cell = 5 AND line = 4;
UPDATE level_details SET color = 2 WHERE level = 3 AND cell = 6 AND line = 4;

-- Level 4 (the guide's ground: a match next to ground breaks it): two lines of ground of every plain kind
-- (empty, stones, double stones, gold, double gold, stones and gold); 22 moves to dig out 8 diamonds.
INSERT INTO level VALUES (4, 0, 22, '0|1|2|3', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 120, 60, 0, 8, 0);
INSERT INTO level_details SELECT 4, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET ground = CASE cell WHEN 3 THEN 9 WHEN 5 THEN 9 WHEN 6 THEN 9 WHEN 7 THEN 9 WHEN 1 THEN 13 ELSE 1 END
WHERE level = 4 AND line = 3;
UPDATE level_details SET ground = CASE cell WHEN 0 THEN 13 WHEN 1 THEN 4 WHEN 2 THEN 15 WHEN 3 THEN 3 WHEN 4 THEN 1 WHEN 5 THEN 3
    WHEN 6 THEN 15 WHEN 7 THEN 4 ELSE 13 END WHERE level = 4 AND line = 2;
UPDATE level_details SET color = 0 WHERE level = 4 AND (cell, line) IN (VALUES (6, 5), (5, 4), (7, 4));
UPDATE level_details SET color = 1 WHERE level = 4 AND cell = 6 AND line = 4;

-- Level 5 (the guide's firework power-up): a time level, 90 seconds to free 10 shells under ice.
INSERT INTO level VALUES (5, 90, 0, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 150, 70, 10, 0, 0);
INSERT INTO level_details SELECT 5, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET paints = 1, ice = 1 WHERE level = 5 AND cell BETWEEN 2 AND 6 AND line BETWEEN 2 AND 3;

-- Level 6 (the guide's lock: match the locked chip at 8,4 to break its lock): locked chips over shells,
-- one lock of two layers; 25 moves for 8 shells.
INSERT INTO level VALUES (6, 0, 25, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 150, 70, 8, 0, 0);
INSERT INTO level_details SELECT 6, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET locks = 1, paints = 1 WHERE level = 6 AND line = 2 AND cell BETWEEN 1 AND 7;
UPDATE level_details SET locks = 2, paints = 1 WHERE level = 6 AND cell = 4 AND line = 1;
UPDATE level_details SET color = 0 WHERE level = 6 AND (cell, line) IN (VALUES (7, 5), (8, 4), (8, 6));
UPDATE level_details SET locks = 1 WHERE level = 6 AND cell = 8 AND line = 4;
UPDATE level_details SET color = 1 WHERE level = 6 AND cell = 8 AND line = 5;

-- Level 7: trash (two bottles of two layers, and a few more falling in), chips in boxes, empty boxes, and
-- three starfish to free in 25 moves.
INSERT INTO level VALUES (7, 0, 25, '0|1|2|3|4', 3, 8, 0, -100, -100, 10, -100, -100, 0, -100, 180, 80, 0, 0, 3);
INSERT INTO level_details SELECT 7, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET color = 6, nested_trash = 1 WHERE level = 7 AND line = 3 AND cell IN (1, 7);
UPDATE level_details SET box = 3, nested_boxes = 0 WHERE level = 7 AND line = 1 AND cell BETWEEN 2 AND 6;
UPDATE level_details SET box = 1, nested_boxes = 1 WHERE level = 7 AND line = 0 AND cell IN (0, 8);
UPDATE level_details SET box = 8, nested_boxes = CASE cell WHEN 4 THEN 1 ELSE 0 END WHERE level = 7 AND (cell, line) IN (VALUES (4, 4), (2, 5), (6, 5));

-- Level 8: every kind of ground: with a firecracker, bomb, dynamite, nuke, lightning or trash inside, with
-- stones, gold or both, and granite that only explosions break; 30 moves to dig out 6 diamonds.
INSERT INTO level VALUES (8, 0, 30, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 200, 90, 0, 6, 0);
INSERT INTO level_details SELECT 8, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET ground = 2 + cell WHERE level = 8 AND line = 3;
UPDATE level_details SET ground = CASE cell WHEN 0 THEN 13 WHEN 1 THEN 14 WHEN 2 THEN 15 WHEN 3 THEN 16 WHEN 4 THEN 17 WHEN 5 THEN 11
    WHEN 6 THEN 12 WHEN 7 THEN 1 ELSE 10 END WHERE level = 8 AND line = 2;

-- Level 9: holes on line 4 that chips fall through, a wall on line 3 and a portal that takes chips from
-- 4,4 past it to 4,2; 25 moves for the 9 shells under the wall.
INSERT INTO level VALUES (9, 0, 25, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 200, 90, 9, 0, 0);
INSERT INTO level_details SELECT 9, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET existence = 0, passable = 1 WHERE level = 9 AND line = 4 AND cell BETWEEN 0 AND 2;
UPDATE level_details SET existence = 0 WHERE level = 9 AND line = 3 AND cell BETWEEN 3 AND 5;
UPDATE level_details SET portal_idx = -1 WHERE level = 9 AND cell = 4 AND line = 4;
UPDATE level_details SET portal_idx = 1 WHERE level = 9 AND cell = 4 AND line = 2;
UPDATE level_details SET paints = 1 WHERE level = 9 AND cell BETWEEN 3 AND 5 AND line BETWEEN 0 AND 2;

INSERT INTO artwork VALUES (0, 'The reef wakes up', 1);
