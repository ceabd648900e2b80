/*
 * Static helpers over the per-gamer score dictionary and the merged leaderboard list.
 * AggregateScores rebuilds the merged list. Each gamer's list is sorted, cleared of adjacent exact
 * duplicates and trimmed. All lists are then concatenated, sorted, trimmed and deduplicated again.
 * The other helpers copy scores into a caller's array, clear or purge scores, and find or create
 * one player's list by gamertag. Ordering comes from T's own comparison through List.Sort.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Core.Engine
{
    public class LeaderboardUtil<T> where T : IStorableHighscore, new()
    {
        /// <summary>
        /// Must be run on a separate thread with proper lock!
        /// Creates an ordered list of minimal duplicated, existing only single copies
        /// </summary>
        public static void AggregateScores(LeaderboardContext<T> leaderBoardContext)
        {
            Trace.WriteLine(string.Format("{0}: Calculating Aggregate Scores", NetworkSessionContext<T>.HostType));
            // The merged list is rebuilt from scratch on each call. Per-gamer lists are changed in
            // place, so their sorting, duplicate removal and trimming persist in UserHighscores
            // and are saved later.
            leaderBoardContext.AggregateHighscores.Clear();

            foreach (KeyValuePair<string, List<T>> pair in leaderBoardContext.UserHighscores)
            {
                if (pair.Value.Count > 0)
                {
                    pair.Value.Sort();

                    T previousScore = pair.Value[0];

                    // Two scores are duplicates when gamer, time and score all match and they sit
                    // next to each other after sorting. n is cached and decremented on each
                    // removal. Example: for [A, A', B] with A equal to A', one copy is removed at
                    // i=1, leaving two entries; i drops to 0 and n to 2, then i++ compares B at
                    // index 1 and the loop ends at 2.
                    for (int i = 1, n = pair.Value.Count; i != n; i++)
                    {
                        T score = pair.Value[i];
                        //remove duplicates
                        if (score.Gamer == previousScore.Gamer && score.When == previousScore.When && score.Score == previousScore.Score)
                        {
                            //could just be a non distinctable delta between calls
                            if (!score.IsLocal)
                            {
                                //prefers remote to local because this will come up first if same thing occurs on a Join or create call
                                pair.Value.RemoveAt(i);
                            }
                            else
                            {
                                // When the later copy is local the earlier one is removed,
                                // otherwise the later one is; either way exactly one copy remains.
                                pair.Value.RemoveAt(i - 1);
                            }
                            i--;
                            n--;
                            //have removed one, so iterator has to adjust
                        }
                        else
                        {
                            previousScore = score;
                        }
                    }
                    // Each gamer keeps at most MaxAggregateCount scores, cutting the entries that
                    // sort last.
                    if (pair.Value.Count > LeaderboardContext<Highscore>.MaxAggregateCount)
                    {
                        pair.Value.RemoveRange(LeaderboardContext<Highscore>.MaxAggregateCount, pair.Value.Count - LeaderboardContext<Highscore>.MaxAggregateCount);
                    }
                }
                foreach (T score in pair.Value)
                {
                    leaderBoardContext.AggregateHighscores.Add(score);
                }
            }

            if (leaderBoardContext.AggregateHighscores.Count > 0)
            {
                // Sorting after concatenation orders scores across all gamers before the overall
                // cut to MaxAggregateCount.
                leaderBoardContext.AggregateHighscores.Sort();

                if (leaderBoardContext.AggregateHighscores.Count > LeaderboardContext<T>.MaxAggregateCount)
                {
                    leaderBoardContext.AggregateHighscores.RemoveRange(LeaderboardContext<T>.MaxAggregateCount, leaderBoardContext.AggregateHighscores.Count - LeaderboardContext<T>.MaxAggregateCount);
                }

                //clean up possible duplicates between the collections on a per-player basis (these values are readonly even while this function while be writing to the collection
                T previousScore = leaderBoardContext.AggregateHighscores[0];

                // A second pass catches equal scores that ended up adjacent after merging, using
                // the same local-versus-remote rule and index adjustment as the per-gamer pass.
                for (int i = 1, n = leaderBoardContext.AggregateHighscores.Count; i != n; i++)
                {
                    T score = leaderBoardContext.AggregateHighscores[i];
                    //remove duplicates 

                    if (previousScore.Score == score.Score && previousScore.Gamer == score.Gamer && previousScore.When == score.When)
                    {
                        if (score.IsLocal)
                        {
                            leaderBoardContext.AggregateHighscores.RemoveAt(i - 1);
                        }
                        else
                        {
                            leaderBoardContext.AggregateHighscores.RemoveAt(i);
                        }
                        //have removed one, so iterator has to adjust
                        i--;
                        n--;
                    }
                    else
                    {
                        previousScore = score;
                    }
                }
            }
        }

        /// <summary>
        /// Empties both collections and sets ClearOne with DataReadyForSave, so the next disk pass
        /// skips reading the files and overwrites them with the empty data.
        /// </summary>
        public static void ClearHighscores(StorageContext storageContext, LeaderboardContext<T> leaderBoardContext)
        {
            storageContext.ClearOne = true;
            leaderBoardContext.AggregateHighscores.Clear();
            leaderBoardContext.UserHighscores.Clear();
            storageContext.DataReadyForSave = true;
        }

        /// <summary>
        /// Writes as many high scores as it can
        /// </summary>
        /// <param name="aggregate"></param>
        /// <param name="scores"></param>
        /// <returns>number of elements written</returns>
        public static int GetObjects(List<T> aggregate, T[] scores)
        {
            // Example: a 5-slot array with 3 aggregate scores gives num 3; slots 0 to 2 get the
            // scores, slots 3 and 4 get default(T), and 3 is returned. Every slot is written, so
            // entries left from an earlier call are cleared.
            int num = Math.Min(scores.Length, aggregate.Count);
            for (int i = 0; i != scores.Length; i++)
            {
                scores[i] = i < num ? aggregate[i] : default(T);
            }
            return num;
        }

        /// <summary>
        /// Removes in place every score dated before time and reports whether anything was removed.
        /// After a removal the index steps back so the element that shifted into that slot is
        /// checked: for [old, new], old is removed at i=0, i becomes -1 and n 1, then i++ checks
        /// new at index 0.
        /// </summary>
        public static bool PurgeHighscoresOlderThan(DateTime time, Dictionary<string, List<T>> userScores)
        {
            bool hasPurged = false;
            foreach (KeyValuePair<string, List<T>> pair in userScores)
            {
                for (int i = 0, n = pair.Value.Count; i != n; i++)
                {
                    T score = pair.Value[i];
                    if (score.When < time)
                    {
                        pair.Value.RemoveAt(i);
                        i--;
                        n--;
                        hasPurged = true;
                    }
                }
            }
            return hasPurged;
        }

        /// <summary>
        /// A player index with no signed-in gamer maps to "Anonymous", so all such players share
        /// one entry. A missing entry is added, and the stored list itself is returned, so callers'
        /// additions go straight into the dictionary.
        /// </summary>
        public static List<T> GetPlayerHighScores(Dictionary<string, List<T>> allScores, PlayerIndex player)
        {
            string gamerName = GameUtil.GetNameFromPlayerIndex(player);
            List<T> myScores;
            if (!allScores.TryGetValue(gamerName, out myScores))
            {
                myScores = new List<T>();
                allScores.Add(gamerName, myScores);
            }

            return myScores;
        }
    }
}
