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
        UnStable,

        // The same states under the names that the game's files use.
        Splash = SplashStart,
        LogIn = SplashStart,
        OptionMenu = Options,
        LevelPaused = NewGame,
        PlayLevel = Play,
        Playing = Play,
        Gameplay = Play,
        PuzzleLevelFailed = Retry,
        NewLevelPause = Retry,
        GoldLevelFailed = GoldRetry,
        LevelComplete = StageComplete,
        StageIntro = StageComplete,
        Paused = Pause,
        NewGamePause = Pause,
        SalesPitch = Quit,
        TrialPause = Quit,
        GlobalState = NoOp,
        NewGameCompletePause = Credits,
        DoGameExit = UnStable
    }
}
