public enum GameMode
{
    MAIN_MENU,
    // Older names of the main menu; declared after it so the mode prints as MAIN_MENU.
    HOME = MAIN_MENU,
    MENU = MAIN_MENU,
    GAME,
    DEAD,
    SAVEME,
    HIGHSCORES,
    SHOP,
    MISSIONS,
    ACHIEVEMENT,
    SETTINGS
}
