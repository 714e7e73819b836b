/// <summary>
/// Independent, stateless enums plus one constant class shared across the game, covering boxes,
/// chips, moves, tiles, items, boosters, explosions, notices, shop items and sound cues; several
/// use explicit gaps or a -100 sentinel, so a value's position in its list differs from its number.
/// </summary>
public enum BoxType
{
    BOX_ABSENCE = 0,
    BOX_EMPTY = 1,
    BOX_WITH_BOMB = 2,
    BOX_WITH_CHIP = 3,
    BOX_WITH_DYNAMITE = 4,
    BOX_WITH_FIRECRACKER = 5,
    BOX_WITH_LIGHTNING = 6,
    BOX_WITH_NUKE = 7,
    BOX_WITH_PERL = 8,
}

public enum CashType
{
    Dollar = 0,
    Diamond = 1,
    Coin = 2,
    DiamondAndCoin = 3,
}

public enum ChipCategory
{
    ChipBasic = 0,
    ChipTrash = 1,
    ChipBomb = 2,
    ChipGround = 3,
    ChipRestricted = 4,
    ChipExpand = 5,
    ChipRotate = 6,
    ChipEmpty = 7,
}

public enum ChipFallenFlag
{
    None = 0,
    NotExist = 1,
    Stable = 2,
    Vertical = 3,
    DiagonalLeft = 4,
    DiagonalRight = 5,
    PortalExit = 6,
    GapExit = 7,
}

/// <summary>
/// Ordinary chips take 0 to 6 and special chips 32 to 41, leaving a gap, so a check such as value
/// &lt; 32 separates the two groups.
/// </summary>
public enum ChipType
{
    /// <summary>
    /// Random and None share -100, so they are equal values; casting -100 back cannot tell which
    /// name was meant, and ToString may return either.
    /// </summary>
    Random = -100,
    Haigui = 0,
    HaiLuo = 1,
    YaoYu = 2,
    PangXie = 3,
    Hetun = 4,
    ZhenZhu = 5,
    PingZi = 6,
    FireCracker = 32,
    Bomb = 33,
    Dynamite = 34,
    Nuke = 35,
    Lighting = 36,
    Ground = 37,
    Haixing = 38,
    Whirlpool = 39,
    Haizao = 40,
    Shuimu = 41,
    ChipEmpty = 99,
    /// <summary>
    /// ChipMax is 100, one above ChipEmpty, and is greater than every other value of this enum.
    /// </summary>
    ChipMax = 100,
    None = -100,
}

public enum CollectItemType
{
    Stone = 0,
    Diamond = 1,
    Haixing = 2,
    Shuimu = 3,
    /// <summary>
    /// Max is 4, the count of the members before it, so it can size an array indexed by item type.
    /// </summary>
    Max = 4,
}

/// <summary>
/// No member is zero, so default(CoralType) is an unnamed value rather than None, which is -100.
/// </summary>
public enum CoralType
{
    None = -100,
    Removeable = 1,
    Stable = 2,
}

public enum DaojuTypeNew
{
    BombCombination1 = 21,
    BombCombination2 = 22,
    Lightning = 23,
    AtomBomb = 24,
    FireWork = 25,
    Hammer = 26,
    Add5Moves = 27,
    Add30s = 28,
}

/// <summary>
/// Values are listed explicitly and skip widely, so ordinal position differs from value; Max, at
/// 200, is above every other member.
/// </summary>
public enum ExploidType
{
    None = -100,
    FireCracker = 1,
    Bomb = 5,
    Dynamite = 13,
    Nuke = 20,
    Lightning = 185,
    Max = 200,
}

internal enum FadeEffect
{
    FadeIn = 0,
    FadeOut = 1,
}

public enum FishNoticeType
{
    None = 0,
    ChooseFish = 1,
    FirstLevelPortal = 2,
    PlayGameButton = 3,
    Artwork = 4,
    FacebookLogin = 5,
    BasicMatch = 6,
    ShellCollect = 7,
    BombGenerate = 8,
    ChargeLightning = 9,
    UseLightning = 10,
    GroundBroken = 11,
    Firework = 12,
    LockBroken = 13,
    IceBroken = 14,
    BoxBroken = 15,
    GraniteBroken = 16,
    TrashBroken = 17,
    Coral1 = 18,
    Haixing = 19,
    Shuimu = 20,
    Coral2 = 21,
}

public enum GroundType
{
    GROUND_ABSENCE = 0,
    GROUND_EMPTY = 1,
    GROUND_WITH_BOMB = 2,
    GROUND_WITH_DOUBLE_GOLD = 3,
    GROUND_WITH_DOUBLE_STONES = 4,
    GROUND_WITH_DOUBLE_STONES_AND_DOUBLE_GOLD = 5,
    GROUND_WITH_DOUBLE_STONES_AND_GOLD = 6,
    GROUND_WITH_DYNAMITE = 7,
    GROUND_WITH_FIRECRACKER = 8,
    GROUND_WITH_GOLD = 9,
    GROUND_WITH_GRANITE = 10,
    GROUND_WITH_LIGHTNING = 11,
    GROUND_WITH_NUKE = 12,
    GROUND_WITH_STONES = 13,
    GROUND_WITH_STONES_AND_DOUBLE_GOLD = 14,
    GROUND_WITH_STONES_AND_GOLD = 15,
    GROUND_WITH_STONES_AND_TYRES = 16,
    GROUND_WITH_TYRES = 17,
}

/// <summary>
/// Real directions use 0 to 7 while None is -100, keeping the no-direction value outside that
/// range.
/// </summary>
public enum MoveDirection
{
    Up = 0,
    Left = 1,
    Right = 2,
    Down = 3,
    DownLeft = 4,
    DownRight = 5,
    PassPortal = 6,
    PassGap = 7,
    None = -100,
}

/// <summary>
/// This is a static class holding a constant, not an enum, so Paints.None is a plain int.
/// </summary>
public static class Paints
{
    public const int None = 0;
}

public enum ShopObjectType
{
    DiamondPack = 0,
    HeartPack = 1,
    CoinPack = 2,
    DaojuPack = 3,
}

public enum ShuffleAdjustMode
{
    Connect = 0,
    Seperate = 1,
}

public enum ToneType
{
    ButtonClick = 0,
    PopUpSlide = 1,
    box_get = 2,
    box_click = 3,
    box_destroy = 4,
    chip_fall = 5,
    chip_switch = 6,
    chip_match1 = 7,
    chip_match2 = 8,
    chip_match3 = 9,
    chip_match4 = 10,
    chip_match5 = 11,
    chip_match6 = 12,
    chip_match7 = 13,
    chip_match8 = 14,
    chip_match9 = 15,
    chip_match10 = 16,
    chip_match11 = 17,
    chip_match12 = 18,
    bomb_generate = 19,
    bomb1 = 20,
    bomb2 = 21,
    bomb3 = 22,
    bomb4 = 23,
    bomb5_start = 24,
    bomb5_end = 25,
    bomb5_super = 26,
    firework_shot = 27,
    firework_explode = 28,
    ground_click = 29,
    ground_destroy = 30,
    granite_click = 31,
    granite_destroy = 32,
    ice_click = 33,
    ice_destroy = 34,
    lock_click = 35,
    lock_destroy = 36,
    oil_click = 37,
    oil_destroy = 38,
    oil_flow = 39,
    trash_click = 40,
    haixing_click = 41,
    haixing_done = 42,
    haixing_broken = 43,
    fan_click = 44,
    ui_reward_show = 45,
    ui_reward_add = 46,
    ui_star1 = 47,
    ui_star2 = 48,
    ui_star3 = 49,
    tank_coin_fly = 50,
    artwork_unlock = 51,
    diamond_click = 52,
    shell_collect = 53,
    shell_click = 54,
    target_fly = 55,
    target_collect = 56,
    shuffle = 57,
    daoju_hammer = 58,
    level_complete = 59,
    stage_item_click = 60,
    stage_item_stop = 61,
    stage_touch = 62,
    /// <summary>
    /// Max is 63, one past stage_touch at 62; since values 0 to 62 are contiguous, it equals the
    /// number of sound cues.
    /// </summary>
    Max = 63,
}

public enum WhirlPoolDirection
{
    Clockwise = 0,
    Anticlockwise = 1,
    None = -100,
}
