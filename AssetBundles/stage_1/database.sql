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

-- The boards are laid on a 9 x 8 grid (cells 0-8, lines 0-7) with new chips born on line 7: every level's
-- cells start as plain random ones from this temporary table (not kept in the file), then each level's
-- updates below give cells their chips, obstacles and goals.
CREATE TEMP TABLE grid AS WITH RECURSIVE n(v) AS (SELECT 0 UNION ALL SELECT v + 1 FROM n WHERE v < 8)
SELECT c.v AS cell, l.v AS line FROM n AS c, n AS l WHERE l.v < 8;

-- Level 10: seaweed that spreads every two moves and breaks when matched next to, and two stable corals
-- that never break; 25 moves for 8 shells.
INSERT INTO level VALUES (10, 0, 25, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 200, 90, 8, 0, 0);
INSERT INTO level_details SELECT 10, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET box = 1, coral = 1 WHERE level = 10 AND (cell, line) IN (VALUES (4, 3), (1, 1), (7, 1));
UPDATE level_details SET box = 1, coral = 2 WHERE level = 10 AND line = 6 AND cell IN (0, 8);
UPDATE level_details SET paints = 1 WHERE level = 10 AND (line = 2 AND cell BETWEEN 1 AND 7 OR cell = 4 AND line = 4);

-- Level 11: two whirlpools, turning the eight chips around them two steps every three moves (one way and the
-- other); 25 moves for 8 shells.
INSERT INTO level VALUES (11, 0, 25, '0|1|2|3|4', 0, 0, -100, 3, 2, 10, -100, -100, 0, -100, 220, 100, 8, 0, 0);
INSERT INTO level_details SELECT 11, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET box = 1, whirlpool = 0 WHERE level = 11 AND cell = 2 AND line = 3;
UPDATE level_details SET box = 1, whirlpool = 1 WHERE level = 11 AND cell = 6 AND line = 3;
UPDATE level_details SET paints = 1 WHERE level = 11 AND (line = 5 AND cell BETWEEN 1 AND 7 OR cell = 4 AND line = 3);

-- Level 12: jellyfish born at 2,0 and 6,0 (at once, then two moves after one is caught, two at most) swim up
-- a line a move; catch 4 by matching them before one gets away at the top, in 30 moves.
INSERT INTO level VALUES (12, 0, 30, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, 0, 2, 4, 2, 220, 100, 0, 0, 0);
INSERT INTO level_details SELECT 12, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET jellyfish = 1 WHERE level = 12 AND line = 0 AND cell IN (2, 6);

-- Level 13: a time level with bombs: a firecracker, bomb, dynamite and nuke in boxes, a lightning in a box, a
-- firecracker and a bomb in the open; 90 seconds for 12 shells.
INSERT INTO level VALUES (13, 90, 0, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 250, 110, 12, 0, 0);
INSERT INTO level_details SELECT 13, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET box = CASE cell WHEN 1 THEN 5 WHEN 3 THEN 2 WHEN 5 THEN 4 ELSE 7 END, nested_boxes = 0
WHERE level = 13 AND line = 1 AND cell IN (1, 3, 5, 7);
UPDATE level_details SET box = 6, nested_boxes = 0 WHERE level = 13 AND cell = 4 AND line = 6;
UPDATE level_details SET color = 32 WHERE level = 13 AND cell = 0 AND line = 4;
UPDATE level_details SET color = 33 WHERE level = 13 AND cell = 8 AND line = 4;
UPDATE level_details SET paints = 1 WHERE level = 13 AND cell BETWEEN 2 AND 7 AND line BETWEEN 3 AND 4;

-- Level 14: ice of two layers over shells that give two each, locks of two layers, trash that falls in with
-- two layers, and a starfish that takes four hits; 35 moves.
INSERT INTO level VALUES (14, 0, 35, '0|1|2|3|4', 2, 6, 1, -100, -100, 10, -100, -100, 0, -100, 250, 110, 10, 0, 1);
INSERT INTO level_details SELECT 14, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET ice = 2, paints = 2 WHERE level = 14 AND line = 2 AND cell BETWEEN 2 AND 6;
UPDATE level_details SET locks = 2 WHERE level = 14 AND line = 3 AND cell IN (0, 8);
UPDATE level_details SET box = 8, nested_boxes = 3 WHERE level = 14 AND cell = 4 AND line = 5;

-- Level 15: a time level, 120 seconds for the gold in the bottom line's ground and 5 shells.
INSERT INTO level VALUES (15, 120, 0, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, -100, -100, 0, -100, 250, 120, 5, 5, 0);
INSERT INTO level_details SELECT 15, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET ground = CASE cell WHEN 2 THEN 14 WHEN 6 THEN 14 ELSE 9 END WHERE level = 15 AND line = 1 AND cell IN (0, 2, 4, 6, 8);
UPDATE level_details SET ground = 1 WHERE level = 15 AND line = 1 AND cell IN (1, 3, 5, 7);
UPDATE level_details SET paints = 1 WHERE level = 15 AND line = 4 AND cell BETWEEN 2 AND 6;

-- Level 16: every goal at once: 3 shells, 2 diamonds, a starfish and 2 jellyfish (born after two moves at
-- 2,1 and 6,1); 35 moves.
INSERT INTO level VALUES (16, 0, 35, '0|1|2|3|4', 0, 0, -100, -100, -100, 10, 2, 3, 2, 2, 300, 150, 3, 2, 1);
INSERT INTO level_details SELECT 16, cell, line, 1, line = 7, 0, 0, 0, 0, 0, -100, -100, -100, -100, -100, 1, -100, 0, -100 FROM grid;
UPDATE level_details SET paints = 1 WHERE level = 16 AND line = 5 AND cell BETWEEN 3 AND 5;
UPDATE level_details SET ground = 9 WHERE level = 16 AND line = 0 AND cell IN (0, 8);
UPDATE level_details SET box = 8, nested_boxes = 1 WHERE level = 16 AND cell = 4 AND line = 2;
UPDATE level_details SET jellyfish = 1 WHERE level = 16 AND line = 1 AND cell IN (2, 6);

INSERT INTO artwork VALUES (0, 'The deep garden', 12);
