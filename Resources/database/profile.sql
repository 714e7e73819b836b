-- The player's saved data (read through DataCenter.ProfileDbAccess). The build turns this text
-- into profile.bytes with sqlite3; the game copies it once, when no profile database exists yet.
-- userid is TEXT everywhere (a sign-in id or "1" for the guest): the game reads it back with
-- GetString and compares it both quoted (userid='1') and unquoted (userid=1), which TEXT affinity
-- makes the same. Every other column is read with GetInt32/GetInt64, so they are INTEGER.

-- One row a user. The game's INSERT gives every column but current_heart_time and top_heart, so
-- those take the defaults below. The game inserts after an UPDATE that changed nothing, which also
-- happens when the user's row exists at the same or a higher level; ON CONFLICT IGNORE keeps that
-- insert from failing and keeps the existing row (the reader takes the first matching row anyway).
CREATE TABLE profile (
    userid TEXT NOT NULL PRIMARY KEY ON CONFLICT IGNORE,
    max_heart INTEGER NOT NULL DEFAULT 4,
    current_heart INTEGER NOT NULL DEFAULT 4,
    current_heart_time INTEGER NOT NULL DEFAULT 0,
    gold INTEGER NOT NULL DEFAULT 0,
    diamond INTEGER NOT NULL DEFAULT 0,
    level INTEGER NOT NULL DEFAULT 1,
    xp INTEGER NOT NULL DEFAULT 0,
    stars INTEGER NOT NULL DEFAULT 0,
    achievements INTEGER NOT NULL DEFAULT 0,
    top_heart INTEGER NOT NULL DEFAULT 8,
    name TEXT NOT NULL DEFAULT '',
    picurl TEXT NOT NULL DEFAULT '',
    fish INTEGER NOT NULL DEFAULT 0
);

-- Best result a user and level. "insert or ignore" relies on (userid, level) being unique; the
-- plain INSERT of a first result is ignored too if the row is already there, so a level never gets
-- two rows (reading them into a dictionary by level would fail).
CREATE TABLE stars (
    userid TEXT NOT NULL,
    level INTEGER NOT NULL,
    star INTEGER NOT NULL DEFAULT 0,
    xp INTEGER NOT NULL DEFAULT 0,
    UNIQUE (userid, level) ON CONFLICT IGNORE
);

-- Score and claimed grade a user and achievement (id is Achievements.AchievementId).
-- "insert or ignore" relies on (userid, id) being unique.
CREATE TABLE achievement (
    userid TEXT NOT NULL,
    id INTEGER NOT NULL,
    score INTEGER NOT NULL DEFAULT 0,
    grade INTEGER NOT NULL DEFAULT 0,
    UNIQUE (userid, id)
);

-- Power-ups owned a user and kind (id is DaojuTypeNew, 21 and up); getfree is 1 once the free pack
-- of that kind was taken. "insert or ignore" relies on (userid, id) being unique and leaves getfree
-- out, so it defaults to 0.
CREATE TABLE daoju (
    userid TEXT NOT NULL,
    id INTEGER NOT NULL,
    count INTEGER NOT NULL DEFAULT 0,
    getfree INTEGER NOT NULL DEFAULT 0,
    UNIQUE (userid, id)
);

-- The guest (StartGameLoadingUIManager.GuestId = 1): the guest sign-in never creates a profile row,
-- so it must be here. The starting values are the ones the game gives a new signed-in player
-- (3 of 4 hearts, 2000 coins, 20 diamonds), on level 1 with no fish chosen yet; heart slots can be
-- bought up to 8.
INSERT INTO profile (userid, max_heart, current_heart, current_heart_time, gold, diamond, level, xp, stars, achievements, top_heart, name, picurl, fish)
VALUES ('1', 4, 3, 0, 2000, 20, 1, 0, 0, 0, 8, 'Guest', '', 0);
