/*
 * Whole-game tests. Each one feeds CodexGame a script of input steps through Console.In, captures
 * everything it prints through Console.Out, and checks the order in which lines appear. Run swaps
 * the console and the working folder for one game and puts them back afterwards. Player serves the
 * fixed steps first, then asks an optional play callback for more, giving it the game's private
 * gameContext and currentPlayer fields read by reflection. Steps prefixes the menu opening, Keys
 * works out arrow presses that solve a level, and Solver turns those into a callback that plays
 * puzzle after puzzle. The System Link test skips the game loop and updates HighscoreComponent
 * instances directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Codex.Tests
{
    /// <summary>
    /// The game's features, each run as Program runs it: CodexGame with the steps as its standard input,
    /// in a working folder of its own, read from what it prints.
    /// </summary>
    public class GameRunTests : IDisposable
    {
        /// <summary>
        /// Press Start on the splash, then wait three idle steps so the main menu is up before a
        /// test's own steps begin.
        /// </summary>
        private static readonly string[] Menu = { "Start", "", "", "" };
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own working folder,
        /// deleted in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "codex-" + Guid.NewGuid());
        /// <summary>
        /// Saved here because the music test points HOME at the test folder, and Dispose restores
        /// it.
        /// </summary>
        private readonly string home = Environment.GetEnvironmentVariable("HOME");

        public GameRunTests()
        {
            Directory.CreateDirectory(folder);
            // MediaPlayer keeps static state across tests, so each test starts with music stopped.
            MediaPlayer.Stop();
        }

        public void Dispose()
        {
            // Trial mode is static and some tests switch it off, so it is put back for the next
            // test.
            Guide.SimulateTrialMode = true;
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The player: the steps given, then those that play asks for (none ends the input).
        /// </summary>
        private class Player : TextReader
        {
            /// <summary>
            /// The fixed steps, used before play is asked for anything.
            /// </summary>
            public Queue<string> Steps = new Queue<string>();
            public Func<GameContext, PlayerContext, IEnumerable<string>> Play;
            /// <summary>
            /// Must be set before the game's first ReadLine, because the reflection reads fields
            /// from this instance.
            /// </summary>
            public CodexGame Game;

            /// <summary>
            /// Called once per step. An empty queue asks play for more with the game's current
            /// context and player. If nothing comes back, null is returned, which ends the input,
            /// and the stub's NextFrame then reports false.
            /// </summary>
            public override string ReadLine()
            {
                if (Steps.Count == 0 && Play != null)
                {
                    GameContext context = (GameContext)Field("gameContext");
                    foreach (string step in Play(context, (PlayerContext)Field("currentPlayer")))
                    {
                        Steps.Enqueue(step);
                    }
                }
                return Steps.Count > 0 ? Steps.Dequeue() : null;
            }

            private object Field(string name)
            {
                return typeof(CodexGame).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            }
        }

        /// <summary>
        /// The console and the working directory are process-wide. Everything is restored in
        /// finally, and AssemblyInfo turns off parallel test runs. The working folder is changed so
        /// that files the game writes, such as codex.txt, land in the test folder.
        /// </summary>
        private string Run(IEnumerable<string> steps, Func<GameContext, PlayerContext, IEnumerable<string>> play = null)
        {
            Player player = new Player { Play = play };
            foreach (string step in steps)
            {
                player.Steps.Enqueue(step);
            }
            StringWriter output = new StringWriter();
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            string working = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            Console.SetIn(player);
            Console.SetOut(output);
            try
            {
                // Run returns when the input ends or the game exits by itself. Disposal happens
                // before the output is read.
                using (CodexGame game = new CodexGame())
                {
                    player.Game = game;
                    game.Run();
                }
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                Directory.SetCurrentDirectory(working);
            }
            return output.ToString();
        }

        private static IEnumerable<string> Steps(params string[] steps)
        {
            // Every scripted run starts with the menu opening.
            return Menu.Concat(steps);
        }

        /// <summary>
        /// The first line that holds all the parts, and every line after it.
        /// </summary>
        private static string After(string output, params string[] parts)
        {
            // Chained calls check order. After(After(output, "\"Moves 1 / 16\""), "\"Moves 0 /
            // 16\"") passes only if a Moves 0 line comes after a Moves 1 line, and a missing line
            // fails the assertion with the parts named.
            string[] lines = output.Split('\n');
            int index = Array.FindIndex(lines, line => parts.All(line.Contains));
            Assert.True(index >= 0, "no line with " + string.Join(", ", parts));
            return string.Join("\n", lines.Skip(index));
        }

        // The held tile's place is (column, row) outside the board: -1 or 6 on one of them.
        private static int[] BorderStep(int[] at, int dx, int dy)
        {
            // The held tile circles a 6 by 6 board, with -1 or 6 in the column or the row.
            int column = at[0] + dx;
            int row = at[1] + dy;
            bool inColumns = column >= 0 && column < 6;
            bool inRows = row >= 0 && row < 6;
            // Steps past the ring, or onto a board cell, are rejected.
            if (column < -1 || column > 6 || row < -1 || row > 6 || (inColumns && inRows))
            {
                return null;
            }
            // Corners are skipped. From (5,-1), a step right gives (6,-1), which is outside both
            // ranges and snaps to (6,0). A vertical step clamps the column instead.
            if (!inColumns && !inRows)
            {
                return dx != 0 ? new[] { column, Math.Clamp(row, 0, 5) } : new[] { Math.Clamp(column, 0, 5), row };
            }
            return new[] { column, row };
        }

        /// <summary>
        /// The arrow keys that push a shortest solution of the level, from the held tile's start.
        /// </summary>
        private static List<string> Keys(Codex.Types.LevelInfo level)
        {
            // Indexes 0 to 3 are Left, Right, Up and Down. The names and the moves share these
            // indexes.
            string[] names = { "Left", "Right", "Up", "Down" };
            int[][] moves = { new[] { -1, 0 }, new[] { 1, 0 }, new[] { 0, -1 }, new[] { 0, 1 } };
            List<string> keys = new List<string>();
            // The held tile starts left of row 0.
            int[] held = { -1, 0 };
            foreach (int[] line in PlayTests.Solve(level))
            {
                // Cells are numbered row by row, six to a row. A difference of 1 means a push
                // Right, -1 Left and 6 Down, and any other difference is taken as Up.
                int along = line[1] - line[0];
                int push = along == 1 ? 1 : along == -1 ? 0 : along == 6 ? 3 : 2;
                // The tile must wait one cell before line[0], against the push. For line [6,7,…],
                // pushed Right, the target is (-1,1). line[0] must be the edge cell next to the
                // border. Otherwise the target is a board cell that the search cannot reach, and
                // Dequeue throws once the queue empties.
                int[] target = { line[0] % 6 - moves[push][0], line[0] / 6 - moves[push][1] };
                // Breadth-first search over ring positions keyed "column,row". Each key stores the
                // arrow names that reach it, so the first path found to the target is a shortest
                // one.
                Dictionary<string, List<string>> way = new Dictionary<string, List<string>> { { string.Join(",", held), new List<string>() } };
                Queue<int[]> open = new Queue<int[]>(new[] { held });
                while (!way.ContainsKey(string.Join(",", target)))
                {
                    int[] at = open.Dequeue();
                    for (int m = 0; m < 4; m++)
                    {
                        int[] to = BorderStep(at, moves[m][0], moves[m][1]);
                        if (to != null && !way.ContainsKey(string.Join(",", to)))
                        {
                            way[string.Join(",", to)] = way[string.Join(",", at)].Append(names[m]).ToList();
                            open.Enqueue(to);
                        }
                    }
                }
                keys.AddRange(way[string.Join(",", target)]);
                keys.Add(names[push]);
                // The next search starts on the opposite border, seven cells along the push. For
                // example, (-1,1) pushed Right gives (6,1).
                held = new[] { target[0] + moves[push][0] * 7, target[1] + moves[push][1] * 7 };
            }
            return keys;
        }

        /// <summary>
        /// Plays each puzzle as it begins and goes on from the stage screen; once done says so, gives the tail and ends.
        /// </summary>
        private static Func<GameContext, PlayerContext, IEnumerable<string>> Solver(Func<GameContext, PlayerContext, bool> done, params string[] tail)
        {
            // The last puzzle number whose keys were queued, so each puzzle is played once even
            // though the callback is asked every time the queue runs dry.
            int solved = 0;
            return (context, player) =>
            {
                if (done(context, player))
                {
                    // The tail is handed out once and then replaced by an empty array. The next
                    // call returns nothing, which ends the input.
                    string[] rest = tail;
                    tail = new string[0];
                    return rest;
                }
                if (context.State == GameState.StageComplete)
                {
                    return new[] { "Space", "" };
                }
                // A new puzzle is ready when its level matches the current puzzle number and it
                // has not been solved yet. Two idle steps let it settle before the solving keys.
                if (context.State == GameState.Play && player.CurrentLevel != null && player.CurrentLevel.Level == player.CurrentPuzzle && solved != player.CurrentPuzzle)
                {
                    solved = player.CurrentPuzzle;
                    return new[] { "", "" }.Concat(Keys(player.CurrentLevel));
                }
                // Otherwise wait one step, for example through a fade, and ask again.
                return new[] { "" };
            };
        }

        [Fact]
        public void StartSignsInAndOpensTheMainMenu()
        {
            // -1 means the callback has not run yet. The first call hooks the splash's OnStart and
            // returns the menu steps, and any later call ends the input.
            int starts = -1;
            string output = Run(new string[0], (context, player) =>
            {
                if (starts >= 0)
                {
                    return new string[0];
                }
                starts = 0;
                context.InputManager[GameState.SplashStart].OnStart += (sender, e) => starts++;
                return Menu;
            });

            // The Start press must have raised OnStart exactly once.
            Assert.Equal(1, starts);
            Assert.Contains("Guide: " + Environment.UserName + " signed in", output);
            After(output, "Images\\SPLASH_SCREEN", "\"Press Start\"");
            // Once the main menu is drawn, the splash image must not come back.
            Assert.DoesNotContain("SPLASH_SCREEN", After(output, "Images\\MM_Play_HiLite", "Images\\MM_Exit_Static"));
        }

        [Fact]
        public void EveryMainMenuItemOpensItsScreenAndComesBack()
        {
            // Two playlists with one empty track each, found through HOME, so the music screen has
            // something to switch between.
            Directory.CreateDirectory(Path.Combine(folder, "Music", "Calm"));
            Directory.CreateDirectory(Path.Combine(folder, "Music", "Loud"));
            File.WriteAllText(Path.Combine(folder, "Music", "Calm", "a1.mp3"), "");
            File.WriteAllText(Path.Combine(folder, "Music", "Loud", "b1.mp3"), "");
            Environment.SetEnvironmentVariable("HOME", folder);

            // Each Down and Space opens the next main menu item, and Escape comes back. Space on
            // the leaderboards switches to My Scores. On the music screen, Right picks the
            // player's music, and Down, Down, Right moves to the next playlist. The last item
            // opens the sales pitch.
            string output = Run(Steps("Down", "Space", "", "", "Escape", "", "",
                "Down", "Space", "", "", "Space", "", "Escape", "", "",
                "Down", "Space", "", "", "Escape", "", "",
                "Down", "Space", "", "", "Right", "", "Down", "Down", "Right", "", "Escape", "", "",
                "Down", "Space", "", "", "Escape", "", "",
                "Down", "Space", "", ""));

            foreach (string[] screen in new[] {
                new[] { "Images\\INSTRUCTIONS" }, new[] { "Images\\MM_Instructions_HiLite" },
                new[] { "Images\\LEADERBOARDS_BG", "\"All Scores\"", "\"no scores yet\"" }, new[] { "\"My Scores\"" }, new[] { "Images\\MM_Leaderboards_HiLite" },
                new[] { "Images\\SOUND OPTIONS_TITLE", "\"Playing In Game Music\"" }, new[] { "Images\\MM_Options_HiLite" },
                new[] { "Images\\MusicOptions_OVERLAY", "\"Music: In-game music\"" },
                new[] { "\"Music: My music\"", "\"Playlist: Calm\"", "\"Now playing: a1\"" }, new[] { "\"Playlist: Loud\"", "\"Now playing: b1\"" },
                new[] { "Images\\MM_Music_HiLite" }, new[] { "Images\\CREDITS" }, new[] { "Images\\MM_Credits_HiLite" },
                new[] { "Images\\CODEX_PITCH_SCREEN", "\"Unlock\"", "\"Exit\"" } })
            {
                // Each group must appear after the previous one, in this order.
                output = After(output, screen);
            }
            Assert.DoesNotContain("You are special", output);
        }

        [Fact]
        public void YInTheMainMenuLeavesItThere()
        {
            string output = Run(Steps("Y", "", "Space", "", ""));

            Assert.DoesNotContain("Pause_Menu_OVERLAY", output);
            After(output, "\"Select a Puzzle\"");
        }

        /// <summary>
        /// Throws from Update while a fade is under way.
        /// </summary>
        private class ThrowingObject : BaseGameObject
        {
            /// <summary>
            /// Update throws only while a fade is under way, so the crash comes from the Space
            /// press that starts a fade.
            /// </summary>
            public ThrowingObject(GameContext context)
                : base(Vector2.Zero, context) { }

            public override void Update(GameTime gameTime)
            {
                if (gameContext.Transition.IsTransitioning)
                {
                    throw new InvalidOperationException("thrown during a fade");
                }
            }
        }

        [Fact]
        public void AnExceptionDuringAFadeShowsTheCrashScreenAndExitsFifteenSecondsLater()
        {
            int steps = 0;
            string output = Run(Menu, (context, player) =>
            {
                if (steps++ == 0)
                {
                    // Added on the first callback, once the main menu's object manager exists.
                    context.ObjectManagers[GameState.MainMenu].Add(new ThrowingObject(context));
                    return new[] { "Space" };
                }
                // Each callback counts as one step. Idle steps are given until 40 callbacks,
                // enough that the game has to end itself first.
                return steps < 40 ? new[] { "" } : new string[0];
            });

            output = After(output, "\"You are special. If you get this screen again\"", "\"Codex will exit in 14 seconds.\"");
            Assert.DoesNotContain("MAINMENU_BG", output);
            After(output, "\"Codex will exit in 0 seconds.\"");
            // 15 seconds are 30 steps: the game ends itself, long before its 40 steps of input
            Assert.InRange(steps, 30, 35);
        }

        [Fact]
        public void SolvingPuzzleOneScoresAGoldMedalAndBeginsPuzzleTwo()
        {
            // Play opens, then Space picks puzzle 1. Solver plays until level 2 is loaded, and its
            // empty tail then ends the input.
            string output = Run(Steps("Space", "", "", "Space"), Solver((context, player) => player.CurrentLevel != null && player.CurrentLevel.Level == 2));

            // Puzzle 1 is expected to be solved in 6 moves out of 16.
            output = After(output, "\"Puzzle 1\"", "\"Moves 6 / 16\"");
            output = After(output, "Images\\Bronze x2 Images\\Gold x2 Images\\No_Medal x8");
            // Puzzle 2 starts at 0 moves, and no bare "0" string is drawn from then on.
            Assert.DoesNotContain("\"0\"", After(output, "\"Puzzle 2\"", "\"Moves 0 / 16\""));
        }

        [Fact]
        public void EscapeRestartsThePuzzle()
        {
            // One Right push counts a move, and Escape must bring the count back to 0 afterwards.
            string output = Run(Steps("Space", "", "", "Space", "", "", "", "Right", "Escape", "", ""));

            After(After(output, "\"Moves 1 / 16\""), "\"Moves 0 / 16\"");
        }

        [Fact]
        public void StartPausesAndResumeGoesBackToThePuzzle()
        {
            // Enter opens the pause menu with Resume highlighted. Space resumes, and the following
            // Right push must count as move 1 with no pause overlay after it.
            string output = Run(Steps("Space", "", "", "Space", "", "", "", "Enter", "", "", "Space", "", "", "Right", ""));

            output = After(output, "Images\\Pause_Menu_OVERLAY", "Images\\PM_Resume_HiLite");
            Assert.DoesNotContain("Pause_Menu_OVERLAY", After(output, "\"Moves 1 / 16\""));
        }

        [Fact]
        public void TheGuideOpeningPausesThePuzzle()
        {
            // The Guide step makes the pause overlay appear on the same frame line as the move
            // already made.
            string output = Run(Steps("Space", "", "", "Space", "", "", "", "Right", "Guide", ""));

            After(output, "\"Moves 1 / 16\"", "Images\\Pause_Menu_OVERLAY");
        }

        [Fact]
        public void SigningOutGoesBackToTheSplashAndSignsInAgain()
        {
            // SignOut signs everyone out while the main menu is showing. The game must fall back
            // to the splash, sign in again, and return to the main menu after Start.
            string output = Run(Steps("SignOut", "", "", "Start", "", ""));

            output = After(output, "Images\\MM_Play_HiLite");
            output = After(output, "Guide: " + Environment.UserName + " signed in");
            output = After(output, "Images\\SPLASH_SCREEN", "\"Press Start\"");
            After(output, "Images\\MM_Play_HiLite");
        }

        [Fact]
        public void PassingBestMovesOffersGoldRetryAndRunningOutOffersRetry()
        {
            // Sixteen alternating pushes, Right then Left. The first 7 bring Gold Retry at move 7.
            // Down and Space choose the other option and play on, so the overlay does not return.
            // The remaining 9 pushes make 16 of 16, where Retry appears, and Space restarts at 0.
            string[] pushes = Enumerable.Repeat(new[] { "Right", "Left" }, 8).SelectMany(pair => pair).ToArray();
            string output = Run(Steps("Space", "", "", "Space", "", "", "").Concat(pushes.Take(7))
                .Concat(new[] { "", "Down", "Space", "", "" }).Concat(pushes.Skip(7)).Concat(new[] { "", "Space", "", "", "" }));

            output = After(output, "\"Moves 7 / 16\"", "Images\\GoldRetry_Menu_OVERLAY", "Images\\GR_RetryGold_HiLite");
            output = After(output, "\"Moves 8 / 16\"");
            Assert.DoesNotContain("GoldRetry_Menu_OVERLAY", output);
            output = After(output, "\"Moves 16 / 16\"", "Images\\Retry_Menu_OVERLAY", "Images\\RM_Retry_HiLite");
            After(output, "\"Moves 0 / 16\"");
        }

        [Fact]
        public void TheTrialEndsWithTheSalesPitchAfterFivePuzzles()
        {
            // Solver plays until the game sits in Quit with no fade. The tail presses Space on the
            // pitch, which opens the marketplace, then Escape.
            string output = Run(Steps("Space", "", "", "Right", "", "Space"),
                Solver((context, player) => context.State == GameState.Quit && !context.Transition.IsTransitioning, "Space", "", "Escape", "", ""));

            output = After(output, "\"Stage 1\"");
            Assert.DoesNotContain("\"Stage 2\"", output);
            output = After(output, "\"Puzzle 5\"", "Images\\Tile_Plain");
            output = After(output, "Images\\CODEX_PITCH_SCREEN", "\"Unlock\"");
            output = After(output, "Guide: marketplace shown");
            // The output ends with a newline, so two pieces mean the marketplace line is the last
            // one printed.
            Assert.Equal(2, output.Split('\n').Length);
        }

        [Fact]
        public void TheStageScreenComesBetweenStages()
        {
            // The full game, not the trial, so that the stage screen after puzzle 5 is reached.
            Guide.SimulateTrialMode = false;
            string output = Run(Steps("Space", "", "", "Down", "Space"), Solver((context, player) => player.CurrentLevel != null && player.CurrentLevel.Level == 6 && context.State == GameState.Play && !context.Transition.IsTransitioning));

            output = After(output, "\"Puzzle 5\"", "Images\\Tile_Plain");
            output = After(output, "Images\\STAGE_COMPLETE_BG", "\"Stage 2\"", "\"Stage 1 Score: ", "\"Total Score: ");
            After(output, "\"Puzzle 6\"", "Images\\Tile_Plain");
        }

        [Fact]
        public void FinishingPuzzleThirtyShowsTheCreditsAndKeepsTheScoreAndTheLog()
        {
            Guide.SimulateTrialMode = false;
            string output = Run(Steps("Space", "", "", "Right", "Right", "Right", "Right", "Right", "Down", "Space"),
                Solver((context, player) => context.State == GameState.Credits && !context.Transition.IsTransitioning, ""));

            output = After(output, "\"Puzzle 30\"", "Images\\Tile_Plain");
            // Takes the text inside the first pair of quotes on the credits line and strips its
            // label, leaving the score number.
            string score = After(output, "Images\\CREDITS", "\"Your Score: ").Split('"')[1].Substring("Your Score: ".Length);
            // The log file is written to the working folder that Run switched to.
            Assert.Contains("Highscores changed.", File.ReadAllText(Path.Combine(folder, "codex.txt")));

            // A second run in the same folder must show the saved score on the leaderboard with
            // the gamer's name.
            output = Run(Steps("Down", "Down", "Space", "", ""));
            After(output, "Images\\LEADERBOARDS_BG", Environment.UserName + " ", " " + score + "  Stage: 6, Level: ");
        }

        [Fact]
        public void TwoConsolesTradeTheirScoresOverSystemLink()
        {
            // HighscoreComponent is used outside Run here, so the working folder is switched by
            // hand and restored in finally.
            string working = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(folder);
            Guide.ShowSignIn(1, true);
            HighscoreComponent[] consoles = { Scoring("Console A", 700), Scoring("Console B", 400) };
            // Each update is 0.1 s. The 600-iteration cap gives 60 seconds, and 100 iterations are
            // the ten-second delay before the second console starts.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1), TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
            Highscore[] scores = new Highscore[10];
            try
            {
                // Stops early once every console reports at least two scores.
                for (int i = 0; i < 600 && consoles.Any(console => console.GetHighScores(scores) < 2); i++)
                {
                    // the second console is switched on ten seconds after the first
                    foreach (HighscoreComponent console in consoles.Take(i < 100 ? 1 : 2))
                    {
                        console.Update(frame);
                    }
                }
                foreach (HighscoreComponent console in consoles)
                {
                    Assert.Equal(2, console.GetHighScores(scores));
                    // Both consoles must list the same two scores, the 700 of Console A ahead of
                    // the 400 of Console B.
                    Assert.Equal(new[] { "Console A", "Console B" }, scores.Take(2).Select(score => score.Gamer));
                }
            }
            finally
            {
                Array.ForEach(consoles, console => console.Dispose());
                Directory.SetCurrentDirectory(working);
            }
        }

        private static HighscoreComponent Scoring(string title, long score)
        {
            Game game = new Game();
            // Each console gets its own Game and context, with null as the second argument. Its
            // title is also used as the gamer and the message of its one score.
            HighscoreComponent console = new HighscoreComponent(game, null, title, new GameContext(game));
            console.SetNewScore(PlayerIndex.One, new Highscore { Gamer = title, Score = score, When = DateTime.Now, Message = title, IsLocal = true });
            return console;
        }
    }
}
