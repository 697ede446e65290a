/// <summary>
/// Current state of the game. 
/// </summary>
internal enum GameState
{
    /// <summary>
    /// Only IN_GAME has a fixed value; inserting a member renumbers every later state, breaking any
    /// stored integer values.
    /// </summary>
    IN_GAME = 0,
    TITLE_SCREEN,
    HERO_SELECT,
    LEVEL_SELECT,
    BALL_SELECT,
    PAUSE_GAME,
    GAME_OVER,
    WATCH_POPUP,
    NO_BACK,
    SHOP,
    CREDITS,
    USE_POWER,
    SHOP_POPUP,
    WELCOME_BACK,
    GIFT,
    POWERS_INFO,
    TUTORIAL,
    NONE
}

/// <summary>
/// Type of item that is in the grid display.
/// </summary>
public enum GridItemType
{
    MONSTER,
    COINS,
    STAR,
    CANNON,
    RED_STAR,
    BEAMER_BOMB,
    BLASTER,
    EARTHSTORM
}
