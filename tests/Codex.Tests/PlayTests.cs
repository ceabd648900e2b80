/*
 * Checks the tile-push puzzle. Every shipped level file is loaded and validated, and its BestMoves
 * is compared with the length of a shortest solution found by a search. TileManager and
 * LevelRotator are then driven through pushes, locked lines, animations and board transforms. The
 * search helpers model the 6 by 6 board as a ulong with one bit per Marked cell plus one bit for
 * the held tile: Push applies one move, Pushes lists a level's legal lines, and Solve searches
 * from both layouts. StartLevel calls the level handlers in start, create, started order before a
 * test presses any direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Codex.Types;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Xunit;

namespace Codex.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Cells take bits 0 to 35 (index row * 6 + column), so 36 is the first bit free for the
        /// held tile.
        /// </summary>
        private const int HeldBit = 36;

        private static LevelInfo Level(int[] start, int[] finish, int[] locked)
        {
            // The move figures only need to be distinct, so the mirror test can see that
            // LevelRotator carries each one over.
            LevelInfo level = new LevelInfo { Name = "Test", Stage = 3, Level = 11, MaximumMoves = 20, AverageMoves = 12, BestMoves = 9 };
            level.StartLayout.AddRange(start);
            level.FinishLayout.AddRange(finish);
            level.LockedTiles.AddRange(locked);
            return level;
        }

        private static TileManager StartLevel(LevelInfo level)
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            GameContext context = new GameContext(game);
            context.InputManager[GameState.Play] = new InputManager(context, new PlayerContext());
            // A 6 by 6 grid matches the 36 cell indices the tests read through GetTileState.
            TileManager manager = new TileManager(context, new Vector2(640, 360), 6, 6);
            manager.LoadContent();
            LevelEventArgs args = new LevelEventArgs(level);
            // The handlers are called directly, with a null sender and one shared args, in the
            // order a level goes through them.
            manager.DoLevelStart(null, args);
            manager.CreateLevel(null, args);
            manager.DoLevelStarted(null, args);
            return manager;
        }

        private static int[] Marked(TileManager manager)
        {
            // Yields the indices of Marked cells in ascending order, so tests compare them with
            // sorted arrays.
            return Enumerable.Range(0, 36).Where(i => manager.GetTileState(i) == Tile.TileState.Marked).ToArray();
        }

        // The rules of a push on a board of bits: bit i is a Marked tile at cell i, bit 36 a Marked held tile.
        // A push along line (its cells from the held tile's side on): the held tile goes in at line[0],
        // each tile moves one on, and the tile at line[5] comes out as the held tile.
        private static ulong Push(ulong board, int[] line)
        {
            // Clears the held bit and every line cell, then refills them from the old board:
            // walking line[0] to line[5] and then the held bit, each target takes the bit one step
            // behind it. For board bits {36, 2} and row 0, the result is {0, 3}: the held tile
            // enters at 0, cell 2 moves to 3, and the empty cell 5 leaves a Plain held tile. Cells
            // outside the line keep their bits.
            ulong result = board & ~(1UL << HeldBit);
            foreach (int cell in line)
            {
                result &= ~(1UL << cell);
            }
            int from = HeldBit;
            foreach (int cell in line.Concat(new[] { HeldBit }))
            {
                // Shift binds tighter than &, so this reads bit "from" of the unchanged original
                // board, never the partly built result.
                if ((board >> from & 1) != 0)
                {
                    result |= 1UL << cell;
                }
                from = cell;
            }
            return result;
        }

        // Every row and column in both directions, but none that holds a Locked tile.
        private static List<int[]> Pushes(LevelInfo level)
        {
            List<int[]> pushes = new List<int[]>();
            for (int a = 0; a < 6; a++)
            {
                // Row a covers cells a * 6 to a * 6 + 5, and column a covers a, a + 6, up to a +
                // 30; with no Locked tiles this gives 24 pushes.
                int[] row = Enumerable.Range(0, 6).Select(c => a * 6 + c).ToArray();
                int[] column = Enumerable.Range(0, 6).Select(r => r * 6 + a).ToArray();
                foreach (int[] line in new[] { row, column })
                {
                    // A line with any Locked cell is dropped in both directions.
                    if (!line.Any(level.LockedTiles.Contains))
                    {
                        pushes.Add(line);
                        // The reversed line is the push from the far end, and it also undoes the
                        // forward push, which Solve relies on.
                        pushes.Add(line.Reverse().ToArray());
                    }
                }
            }
            return pushes;
        }

        private static ulong Bits(IEnumerable<int> cells)
        {
            // Repeated cells collapse into one bit, and the held bit stays clear, which stands for
            // a Plain held tile.
            return cells.Aggregate(0UL, (bits, cell) => bits | 1UL << cell);
        }

        // A shortest list of pushes from StartLayout (the held tile Plain) until no FinishLayout cell is Plain.
        // As Marked tiles are never made or lost and the layouts have the same count, that one board is
        // the goal, with the held tile Plain; a push is undone by the opposite push of its line, so a
        // breadth-first search from both ends, a whole layer at a time, meets on a shortest way.
        internal static List<int[]> Solve(LevelInfo level)
        {
            List<int[]> pushes = Pushes(level);
            // For each side, seen maps a board to the board it came from, the push used and its
            // distance from that side's root. Roots have a null Line, which ends the walks back.
            Dictionary<ulong, (ulong From, int[] Line, int Depth)>[] seen = { new(), new() };
            List<ulong>[] frontier = { new List<ulong> { Bits(level.StartLayout) }, new List<ulong> { Bits(level.FinishLayout) } };
            seen[0][frontier[0][0]] = (0, null, 0);
            seen[1][frontier[1][0]] = (0, null, 0);
            // If start and finish are the same board, the loop never runs and the way is empty.
            List<ulong> meetings = seen[0].Keys.Where(seen[1].ContainsKey).ToList();
            while (meetings.Count == 0)
            {
                // The smaller frontier is expanded, and always one whole layer at a time, so every
                // meeting found comes from the same round.
                int side = frontier[0].Count <= frontier[1].Count ? 0 : 1;
                List<ulong> next = new List<ulong>();
                foreach (ulong board in frontier[side])
                {
                    foreach (int[] line in pushes)
                    {
                        ulong pushed = Push(board, line);
                        // TryAdd keeps only the first record of a board on this side; that record
                        // is the shortest, and later arrivals are skipped.
                        if (seen[side].TryAdd(pushed, (board, line, seen[side][board].Depth + 1)))
                        {
                            next.Add(pushed);
                            if (seen[1 - side].ContainsKey(pushed))
                            {
                                meetings.Add(pushed);
                            }
                        }
                    }
                }
                frontier[side] = next;
            }
            // Of the meetings found in that last layer, the one with the fewest pushes in total is
            // taken.
            ulong meeting = meetings.OrderBy(m => seen[0][m].Depth + seen[1][m].Depth).First();
            List<int[]> way = new List<int[]>();
            for (ulong board = meeting; seen[0][board].Line != null; board = seen[0][board].From)
            {
                // Walking back from the meeting toward the start yields pushes in reverse order,
                // so each is inserted at the front.
                way.Insert(0, seen[0][board].Line);
            }
            for (ulong board = meeting; seen[1][board].Line != null; board = seen[1][board].From)
            {
                // The finish side was searched with forward pushes, so each recorded Line leads
                // away from the finish; its reversed line steps the board back toward the finish.
                way.Add(seen[1][board].Line.Reverse().ToArray());
            }
            return way;
        }

        [Fact]
        public void EveryLevelFileKeepsTheRulesAndBestMovesIsItsFewestPushes()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            // Indexed directly by stages 1 to 6. Each level adds a fifth of its BestMoves, so each
            // slot ends as its stage's average.
            double[] stageBest = new double[7];
            for (int number = 1; number <= 30; number++)
            {
                // Five puzzles per stage: puzzle 6 gives 5 / 5 + 1 = stage 2 and the asset
                // S2_Puzzle06, while puzzle 30 gives stage 6.
                int stage = (number - 1) / 5 + 1;
                LevelInfo level = game.Content.Load<LevelInfo>(string.Format("S{0}_Puzzle{1:00}", stage, number));

                Assert.Equal(number, level.Level);
                Assert.Equal(stage, level.Stage);
                Assert.False(string.IsNullOrEmpty(level.Name));
                Assert.Equal(6, level.Grid.Column);
                Assert.Equal(6, level.Grid.Row);
                List<int> all = level.StartLayout.Concat(level.FinishLayout).Concat(level.LockedTiles).ToList();
                Assert.True(all.All(i => i >= 0 && i < 36), "level " + number);
                Assert.Equal(level.StartLayout.Count, level.FinishLayout.Count);
                // No cell may appear twice across the start, finish and locked lists, so no start
                // cell is also a finish cell.
                Assert.Equal(all.Count, all.Distinct().Count());
                // Locked tiles must appear from stage 3 on and never before.
                Assert.Equal(stage >= 3, level.LockedTiles.Count > 0);
                Assert.True(level.BestMoves >= 2, "level " + number);
                Assert.True(level.AverageMoves > level.BestMoves, "level " + number);
                Assert.True(level.MaximumMoves > level.AverageMoves, "level " + number);
                // Solve must find exactly BestMoves pushes, which makes BestMoves the fewest
                // possible.
                Assert.Equal(level.BestMoves, Solve(level).Count);
                stageBest[stage] += level.BestMoves / 5.0;
            }
            for (int stage = 2; stage <= 6; stage++)
            {
                // The average best moves must grow strictly from each stage to the next.
                Assert.True(stageBest[stage] > stageBest[stage - 1], "stage " + stage);
            }

            // Puzzle 1 is the same level however it is mirrored or turned, so a fixed list of steps solves it.
            LevelInfo first = game.Content.Load<LevelInfo>("S1_Puzzle01");
            foreach (LevelInfo turned in new[] { LevelRotator.Rotate(first), LevelRotator.Mirror(LevelRotator.MirrorAxis.Horizontal, first) })
            {
                Assert.Equal(first.StartLayout.OrderBy(i => i), turned.StartLayout.OrderBy(i => i));
                Assert.Equal(first.FinishLayout.OrderBy(i => i), turned.FinishLayout.OrderBy(i => i));
            }
        }

        [Fact]
        public void APushShiftsItsLineAndHandsOutTheFarTile()
        {
            TileManager manager = StartLevel(Level(new[] { 0, 5 }, new[] { 1, 2 }, new int[0]));

            // Per the assertions, the first MoveRight pushes row 0: the Plain held tile enters at
            // 0, the tile at 0 moves to 1, and the Marked tile at 5 comes out as the held tile,
            // shown with its halo.
            manager.MoveRight(null, null);
            Assert.Equal(new[] { 1 }, Marked(manager));
            Assert.Equal(Tile.TileState.Marked, manager.ActiveTile.State);
            Assert.True(manager.ActiveTile.ActiveHalo);
            Assert.Equal(1, manager.GetMoveCount());

            manager.MoveRight(null, null);
            // A second MoveRight pushes nothing, so the count stays at 1.
            Assert.Equal(1, manager.GetMoveCount());

            manager.MoveLeft(null, null);
            // MoveLeft pushes row 0 from the other end, the undo described at Push, which restores
            // {0, 5} with a Plain held tile; it still counts as a move.
            Assert.Equal(new[] { 0, 5 }, Marked(manager));
            Assert.Equal(Tile.TileState.Plain, manager.ActiveTile.State);
            Assert.Equal(2, manager.GetMoveCount());

            manager.MoveDown(null, null);
            manager.MoveRight(null, null);
            Assert.Equal(new[] { 0, 5 }, Marked(manager));
            // Of these two presses only one counts, and no Marked tile changes cell.
            Assert.Equal(3, manager.GetMoveCount());

            manager.LevelFinishBegin(null, new LevelEventArgs(null));
            manager.MoveLeft(null, null);
            // Once LevelFinishBegin has run, presses no longer count.
            Assert.Equal(3, manager.GetMoveCount());
        }

        [Fact]
        public void ALockedRowOrColumnDoesNotMoveAndCountsNothing()
        {
            TileManager manager = StartLevel(Level(new[] { 0 }, new[] { 1 }, new[] { 2 }));

            manager.MoveRight(null, null);
            manager.MoveUp(null, null);
            manager.MoveRight(null, null);
            manager.MoveRight(null, null);
            manager.MoveDown(null, null);
            // None of these five presses moves a tile or counts, and cell 2 stays Locked; row 0
            // contains cell 2, so it is never pushed.
            Assert.Equal(new[] { 0 }, Marked(manager));
            Assert.Equal(Tile.TileState.Locked, manager.GetTileState(2));
            Assert.Equal(0, manager.GetMoveCount());

            manager.MoveRight(null, null);
            manager.MoveDown(null, null);
            // The next two presses count exactly one push between them.
            Assert.Equal(1, manager.GetMoveCount());
        }

        [Fact]
        public void TheHeldTileTurnsTheCorners()
        {
            TileManager manager = StartLevel(Level(new[] { 0, 35 }, new[] { 1, 2 }, new int[0]));

            manager.MoveUp(null, null);
            manager.MoveDown(null, null);
            // The MoveDown pushes column 0, so the Marked tile at 0 moves to 6.
            Assert.Equal(new[] { 6, 35 }, Marked(manager));

            manager.MoveLeft(null, null);
            manager.MoveLeft(null, null);
            manager.MoveDown(null, null);
            for (int i = 0; i < 5; i++)
            {
                manager.MoveRight(null, null);
            }
            manager.MoveUp(null, null);
            // The tile at 35 moves up to 29 by a push of column 5. The count of 2 shows that every
            // other press in this test counted nothing.
            Assert.Equal(new[] { 6, 29 }, Marked(manager));
            Assert.Equal(2, manager.GetMoveCount());
        }

        [Fact]
        public void TheTilesFlyInAndOutBeforeTheLevelGoesOn()
        {
            TileManager manager = StartLevel(Level(new[] { 0 }, new[] { 1 }, new int[0]));
            LevelEventArgs args = new LevelEventArgs(null);
            // Each frame reports 0.1 s elapsed, so ten updates make one second.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1), TimeSpan.Zero, TimeSpan.FromSeconds(0.1));

            manager.DoLevelStarting(null, args);
            // Finished stays false while the tiles are still flying in.
            Assert.False(args.Finished);
            for (int i = 0; i < 10; i++)
            {
                manager.Update(frame);
            }
            manager.DoLevelStarting(null, args);
            // After one second of updates, the start animation reports finished.
            Assert.True(args.Finished);

            manager.LevelFinishBegin(null, args);
            manager.LevelFinishing(null, args);
            // The same args had come back true, so false here shows that the finishing handler
            // wrote Finished again.
            Assert.False(args.Finished);
            for (int i = 0; i < 10; i++)
            {
                manager.Update(frame);
            }
            manager.LevelFinishing(null, args);
            Assert.True(args.Finished);
        }

        [Fact]
        public void MirrorAndRotateMapTheIndicesAndLeaveTheOriginal()
        {
            LevelInfo level = Level(new[] { 1 }, new[] { 6 }, new[] { 35 });

            LevelInfo horizontal = LevelRotator.Mirror(LevelRotator.MirrorAxis.Horizontal, level);
            LevelInfo vertical = LevelRotator.Mirror(LevelRotator.MirrorAxis.Vertical, level);
            LevelInfo turned = LevelRotator.Rotate(level);

            // With i = row * 6 + column, the horizontal mirror maps (r, c) to (5 - r, c), so 1 at
            // (0, 1) becomes 31 at (5, 1). The vertical mirror maps to (r, 5 - c), so 6 at (1, 0)
            // becomes 11. Rotation maps to (c, 5 - r), so 1 becomes 11 at (1, 5), and 35 becomes
            // 30.
            Assert.Equal(new[] { 31, 24, 5 }, new[] { horizontal.StartLayout[0], horizontal.FinishLayout[0], horizontal.LockedTiles[0] });
            Assert.Equal(new[] { 4, 11, 30 }, new[] { vertical.StartLayout[0], vertical.FinishLayout[0], vertical.LockedTiles[0] });
            Assert.Equal(new[] { 11, 4, 30 }, new[] { turned.StartLayout[0], turned.FinishLayout[0], turned.LockedTiles[0] });
            // The name, stage, level, move figures and grid size all carry over unchanged.
            Assert.Equal(new object[] { "Test", 3, 11, 20, 12, 9, 6, 6 }, new object[] { turned.Name, turned.Stage, turned.Level,
                turned.MaximumMoves, turned.AverageMoves, turned.BestMoves, turned.Grid.Column, turned.Grid.Row });
            // The source level keeps its own single entries, so each transform builds new lists
            // rather than editing it.
            Assert.Equal(new[] { 1, 6, 35 }, new[] { level.StartLayout.Single(), level.FinishLayout.Single(), level.LockedTiles.Single() });
        }
    }
}
