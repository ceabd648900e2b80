using System.Collections.Generic;

namespace Core.Types
{
    /// <summary>
    /// The new() constraint lets code create empty T instances, such as before calling Decode.
    /// </summary>
    public class LeaderboardContext<T> where T:IStorable,new()
    {
        public static int MaxAggregateCount = 500;

        // For tracking the remote highscores we're maintaining at this point
        public Dictionary<string, List<T>> UserHighscores;
        public List<T> AggregateHighscores;

        public LeaderboardContext()
        {
            UserHighscores = new Dictionary<string, List<T>>();
            AggregateHighscores = new List<T>();
        }
    }
}
