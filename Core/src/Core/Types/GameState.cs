/*
 * Lists the screens and phases the game can be in; values 0 to 15 are explicit, and UnStable
 * implicitly takes 16.
 */
namespace Core.Types
{
    public enum GameState
    {
        SplashStart = 0,
        MusicOptions = 1,
        MainMenu = 2,
        Instructions = 3,
        Leaderboards = 4,
        Options = 5,
        StageSelect = 6,
        NewGame = 7,
        Play = 8,
        Retry = 9,
        GoldRetry = 10,
        StageComplete = 11,
        Pause = 12,
        Quit = 13,
        NoOp = 14,
        Credits = 15,
        UnStable
    }
}
