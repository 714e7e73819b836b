-- Game data that ships with the game (read through DataCenter.MapdataDbAccess).
-- The build turns this text into buildin.bytes with sqlite3.

-- One row a shop item.
--   type         ShopObjectType: 0 diamond pack, 1 heart pack, 2 coin pack, 3 power-up (daoju).
--   name         the name of the item's button in the shop views (types 0-2, unique across them,
--                since ShopObjectInfo.ReadBasicShopObjectInfo keys them by name); for power-ups
--                the text shown in the buy dialog.
--   cost         price in the currency of cash_type: dollars for diamond packs, diamonds or coins
--                for heart and coin packs; for power-ups the price in diamonds.
--   coin_cost    power-ups only: the price in coins (0 elsewhere).
--   unlock_level power-ups only: locked while the player's level is at or below it; once that
--                level is passed, one free pack is offered on the map (0 elsewhere).
--   count        what one purchase gives: diamonds, coins, power-ups; for heart packs the hearts
--                added (0 = refilled to the maximum), the extra heart slot, or days of unlimited
--                hearts (the heart packs act by name, see TipsUIManagerShop.OnPurchaseOkCallback).
--   cash_type    CashType: 0 dollar (store purchase), 1 diamond, 2 coin, 3 diamond or coin.
CREATE TABLE shop_object_info (
    id INTEGER PRIMARY KEY,
    type INTEGER NOT NULL,
    name TEXT NOT NULL UNIQUE,
    cost INTEGER NOT NULL DEFAULT 0,
    coin_cost INTEGER NOT NULL DEFAULT 0,
    unlock_level INTEGER NOT NULL DEFAULT 0,
    count INTEGER NOT NULL DEFAULT 0,
    cash_type INTEGER NOT NULL DEFAULT 0
);

-- Diamond packs (the six store products; the discount badge is measured against diamondpack1).
INSERT INTO shop_object_info VALUES (1, 0, 'diamondpack1', 1, 0, 0, 10, 0);
INSERT INTO shop_object_info VALUES (2, 0, 'diamondpack2', 5, 0, 0, 60, 0);
INSERT INTO shop_object_info VALUES (3, 0, 'diamondpack3', 10, 0, 0, 130, 0);
INSERT INTO shop_object_info VALUES (4, 0, 'diamondpack4', 20, 0, 0, 280, 0);
INSERT INTO shop_object_info VALUES (5, 0, 'diamondpack5', 50, 0, 0, 750, 0);
INSERT INTO shop_object_info VALUES (6, 0, 'diamondpack6', 100, 0, 0, 1600, 0);

-- Heart packs: heart1/heart3 add one heart, heart2/heart4 refill to the maximum (for diamonds or
-- for coins), heart5 adds a heart slot (up to profile.top_heart), heart6-8 give 1, 3 and 7 days of
-- unlimited hearts.
INSERT INTO shop_object_info VALUES (7, 1, 'heart1', 3, 0, 0, 1, 1);
INSERT INTO shop_object_info VALUES (8, 1, 'heart2', 10, 0, 0, 0, 1);
INSERT INTO shop_object_info VALUES (9, 1, 'heart3', 300, 0, 0, 1, 2);
INSERT INTO shop_object_info VALUES (10, 1, 'heart4', 1000, 0, 0, 0, 2);
INSERT INTO shop_object_info VALUES (11, 1, 'heart5', 30, 0, 0, 1, 1);
INSERT INTO shop_object_info VALUES (12, 1, 'heart6', 25, 0, 0, 1, 1);
INSERT INTO shop_object_info VALUES (13, 1, 'heart7', 60, 0, 0, 3, 1);
INSERT INTO shop_object_info VALUES (14, 1, 'heart8', 120, 0, 0, 7, 1);

-- Coin packs, bought with diamonds (the discount badge is measured against coinpack1).
INSERT INTO shop_object_info VALUES (15, 2, 'coinpack1', 10, 0, 0, 1000, 1);
INSERT INTO shop_object_info VALUES (16, 2, 'coinpack2', 45, 0, 0, 5000, 1);
INSERT INTO shop_object_info VALUES (17, 2, 'coinpack3', 80, 0, 0, 10000, 1);
INSERT INTO shop_object_info VALUES (18, 2, 'coinpack4', 150, 0, 0, 20000, 1);
INSERT INTO shop_object_info VALUES (19, 2, 'coinpack5', 300, 0, 0, 50000, 1);

-- Power-ups: id is the DaojuTypeNew value; the ids must run 21, 22, ... with no gap, because the
-- game lists them by id and indexes that list with id - 21.
INSERT INTO shop_object_info VALUES (21, 3, 'Bomb Combo', 12, 2400, 6, 3, 3);
INSERT INTO shop_object_info VALUES (22, 3, 'Double Bomb', 8, 1600, 3, 3, 3);
INSERT INTO shop_object_info VALUES (23, 3, 'Lightning', 6, 1200, 2, 3, 3);
INSERT INTO shop_object_info VALUES (24, 3, 'Atom Bomb', 15, 3000, 8, 3, 3);
INSERT INTO shop_object_info VALUES (25, 3, 'Firework', 10, 2000, 4, 3, 3);
INSERT INTO shop_object_info VALUES (26, 3, 'Hammer', 20, 4000, 7, 1, 3);
INSERT INTO shop_object_info VALUES (27, 3, '+5 Moves', 9, 1800, 1, 3, 3);
INSERT INTO shop_object_info VALUES (28, 3, '+30 Seconds', 9, 1800, 5, 3, 3);

-- Achievement grades: id is Achievements.AchievementId (0-10), grade 0-8; the row (id, grade) is
-- the target on the way from grade to grade + 1: "limit" is the score needed and reward the
-- diamonds paid when it is claimed. The game reads the rows in id, grade order into an array of
-- 11 * 9 cells and finds a cell at id * 9 + grade, so every id needs all nine grades.
CREATE TABLE achievement (
    id INTEGER NOT NULL,
    grade INTEGER NOT NULL,
    "limit" INTEGER NOT NULL,
    reward INTEGER NOT NULL,
    PRIMARY KEY (id, grade)
);

-- 0 ShellCollector: shells collected.
INSERT INTO achievement VALUES (0, 0, 20, 2);
INSERT INTO achievement VALUES (0, 1, 50, 3);
INSERT INTO achievement VALUES (0, 2, 100, 5);
INSERT INTO achievement VALUES (0, 3, 200, 8);
INSERT INTO achievement VALUES (0, 4, 500, 10);
INSERT INTO achievement VALUES (0, 5, 1000, 15);
INSERT INTO achievement VALUES (0, 6, 2000, 20);
INSERT INTO achievement VALUES (0, 7, 5000, 25);
INSERT INTO achievement VALUES (0, 8, 10000, 30);
-- 1 DiamondMinner: diamonds collected on the board.
INSERT INTO achievement VALUES (1, 0, 10, 2);
INSERT INTO achievement VALUES (1, 1, 30, 3);
INSERT INTO achievement VALUES (1, 2, 60, 5);
INSERT INTO achievement VALUES (1, 3, 100, 8);
INSERT INTO achievement VALUES (1, 4, 200, 10);
INSERT INTO achievement VALUES (1, 5, 400, 15);
INSERT INTO achievement VALUES (1, 6, 800, 20);
INSERT INTO achievement VALUES (1, 7, 1500, 25);
INSERT INTO achievement VALUES (1, 8, 3000, 30);
-- 2 BigWinner: levels passed.
INSERT INTO achievement VALUES (2, 0, 1, 2);
INSERT INTO achievement VALUES (2, 1, 5, 3);
INSERT INTO achievement VALUES (2, 2, 10, 5);
INSERT INTO achievement VALUES (2, 3, 20, 8);
INSERT INTO achievement VALUES (2, 4, 40, 10);
INSERT INTO achievement VALUES (2, 5, 60, 15);
INSERT INTO achievement VALUES (2, 6, 100, 20);
INSERT INTO achievement VALUES (2, 7, 150, 25);
INSERT INTO achievement VALUES (2, 8, 200, 30);
-- 3 SuperBomberman: levels won with five or more kinds of bombs exploded.
INSERT INTO achievement VALUES (3, 0, 1, 2);
INSERT INTO achievement VALUES (3, 1, 3, 3);
INSERT INTO achievement VALUES (3, 2, 5, 5);
INSERT INTO achievement VALUES (3, 3, 10, 8);
INSERT INTO achievement VALUES (3, 4, 20, 10);
INSERT INTO achievement VALUES (3, 5, 30, 15);
INSERT INTO achievement VALUES (3, 6, 50, 20);
INSERT INTO achievement VALUES (3, 7, 75, 25);
INSERT INTO achievement VALUES (3, 8, 100, 30);
-- 4 OceanAdventurer: the stage of the last level won, counted from 0 (the first stage).
INSERT INTO achievement VALUES (4, 0, 1, 2);
INSERT INTO achievement VALUES (4, 1, 2, 3);
INSERT INTO achievement VALUES (4, 2, 3, 5);
INSERT INTO achievement VALUES (4, 3, 4, 8);
INSERT INTO achievement VALUES (4, 4, 5, 10);
INSERT INTO achievement VALUES (4, 5, 6, 15);
INSERT INTO achievement VALUES (4, 6, 7, 20);
INSERT INTO achievement VALUES (4, 7, 8, 25);
INSERT INTO achievement VALUES (4, 8, 9, 30);
-- 5 TheArtist: art items unlocked.
INSERT INTO achievement VALUES (5, 0, 1, 2);
INSERT INTO achievement VALUES (5, 1, 2, 3);
INSERT INTO achievement VALUES (5, 2, 3, 5);
INSERT INTO achievement VALUES (5, 3, 5, 8);
INSERT INTO achievement VALUES (5, 4, 8, 10);
INSERT INTO achievement VALUES (5, 5, 10, 15);
INSERT INTO achievement VALUES (5, 6, 15, 20);
INSERT INTO achievement VALUES (5, 7, 20, 25);
INSERT INTO achievement VALUES (5, 8, 30, 30);
-- 6 SocialExpert: friends invited.
INSERT INTO achievement VALUES (6, 0, 1, 2);
INSERT INTO achievement VALUES (6, 1, 3, 3);
INSERT INTO achievement VALUES (6, 2, 5, 5);
INSERT INTO achievement VALUES (6, 3, 10, 8);
INSERT INTO achievement VALUES (6, 4, 20, 10);
INSERT INTO achievement VALUES (6, 5, 30, 15);
INSERT INTO achievement VALUES (6, 6, 50, 20);
INSERT INTO achievement VALUES (6, 7, 75, 25);
INSERT INTO achievement VALUES (6, 8, 100, 30);
-- 7 Philanthropist: hearts sent to friends.
INSERT INTO achievement VALUES (7, 0, 1, 2);
INSERT INTO achievement VALUES (7, 1, 5, 3);
INSERT INTO achievement VALUES (7, 2, 10, 5);
INSERT INTO achievement VALUES (7, 3, 20, 8);
INSERT INTO achievement VALUES (7, 4, 50, 10);
INSERT INTO achievement VALUES (7, 5, 100, 15);
INSERT INTO achievement VALUES (7, 6, 200, 20);
INSERT INTO achievement VALUES (7, 7, 350, 25);
INSERT INTO achievement VALUES (7, 8, 500, 30);
-- 8 TopPlayer: friends on a lower level than the player.
INSERT INTO achievement VALUES (8, 0, 1, 2);
INSERT INTO achievement VALUES (8, 1, 2, 3);
INSERT INTO achievement VALUES (8, 2, 3, 5);
INSERT INTO achievement VALUES (8, 3, 5, 8);
INSERT INTO achievement VALUES (8, 4, 10, 10);
INSERT INTO achievement VALUES (8, 5, 15, 15);
INSERT INTO achievement VALUES (8, 6, 20, 20);
INSERT INTO achievement VALUES (8, 7, 30, 25);
INSERT INTO achievement VALUES (8, 8, 50, 30);
-- 9 SignInEveryDay: days signed in in a row.
INSERT INTO achievement VALUES (9, 0, 2, 2);
INSERT INTO achievement VALUES (9, 1, 3, 3);
INSERT INTO achievement VALUES (9, 2, 5, 5);
INSERT INTO achievement VALUES (9, 3, 7, 8);
INSERT INTO achievement VALUES (9, 4, 10, 10);
INSERT INTO achievement VALUES (9, 5, 14, 15);
INSERT INTO achievement VALUES (9, 6, 21, 20);
INSERT INTO achievement VALUES (9, 7, 30, 25);
INSERT INTO achievement VALUES (9, 8, 60, 30);
-- 10 GoldenMinner: coins won in levels.
INSERT INTO achievement VALUES (10, 0, 1000, 2);
INSERT INTO achievement VALUES (10, 1, 5000, 3);
INSERT INTO achievement VALUES (10, 2, 10000, 5);
INSERT INTO achievement VALUES (10, 3, 25000, 8);
INSERT INTO achievement VALUES (10, 4, 50000, 10);
INSERT INTO achievement VALUES (10, 5, 100000, 15);
INSERT INTO achievement VALUES (10, 6, 250000, 20);
INSERT INTO achievement VALUES (10, 7, 500000, 25);
INSERT INTO achievement VALUES (10, 8, 1000000, 30);
