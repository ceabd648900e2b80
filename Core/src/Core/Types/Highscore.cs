/*
 * Holds one player's leaderboard entry: a total score, a timestamp, a name, a short message, and
 * fixed arrays of 12 stage scores, 60 best move counts and 60 puzzle scores. Encode turns the
 * entry into a semicolon-separated string and Decode restores it. Write sends it through a packet
 * and Read reads it back, and each pair must keep the same field order. CompareTo orders entries
 * best first. Neither format carries IsLocal.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Net;
using System.Diagnostics;

namespace Core.Types
{
    public class Highscore : IStorableHighscore, IComparable<Highscore>
    {
        /// <summary>
        /// Used as the prefix of the trace message written when a parse or packet call fails.
        /// </summary>
        public static string HostType = "Xbox360";
        /// <summary>
        /// These array lengths fix the layout of both formats, and Decode computes its offsets from
        /// them, so changing a length misreads strings written with the old lengths.
        /// </summary>
        public int[] StageScores = new int[12];
        public int[] BestMoves = new int[60];
        public int[] PuzzleScore = new int[60];

        public DateTime When { get; set; }
        public string Gamer { get; set; }
        public long Score { get; set; }
        public string Message;
        public bool IsLocal { get; set; }

        public string Encode()
        {
            StringBuilder sb = new StringBuilder();

            // Every value, including the last array entry, is followed by ';', so the string ends
            // with a separator; with no ';' in the message, 4 + 12 + 60 + 60 = 136 values are
            // written.
            sb.Append(string.Format("{0};{1};{2};{3};", When.Ticks, Gamer, Score,this.Message));
            for (int i = 0; i < StageScores.Length; i++)
            {
                sb.Append(string.Format("{0};", StageScores[i]));
            }
            for (int i = 0; i < BestMoves.Length; i++)
            {
                sb.Append(string.Format("{0};", BestMoves[i]));
            }
            for (int i = 0; i < PuzzleScore.Length; i++)
            {
                sb.Append(string.Format("{0};", PuzzleScore[i]));
            }

            return sb.ToString();
        }

        public bool Decode (string str)
        {
            try
            {
                if (str == null)
                    return false;

                // Because of the trailing ';', Split yields one empty token after the last number,
                // so 136 written values give 137 tokens.
                string[] toks = str.Split(';');

                // This only guards the first fields; a string that is still too short fails below
                // when Join or int.Parse throws.
                if (toks.Length < 4)
                    return false;

                When = new DateTime(long.Parse(toks[0]));
                Gamer = toks[1];
                Score = long.Parse(toks[2]);
                // The message may hold the separator: it is all between the score and the numbers that end the line
                int start = toks.Length - 1 - StageScores.Length - BestMoves.Length - PuzzleScore.Length;
                // With 137 tokens, start is 137 - 1 - 132 = 4, so the message is toks[3] alone;
                // one ';' inside the message gives 138 tokens, start 5, and toks[3] and toks[4]
                // joined again. Too few tokens make start - 3 negative, so Join throws and the
                // catch returns false.
                Message = string.Join(";", toks, 3, start - 3);

                // Each block begins where the previous one ended, in the order Encode wrote them.
                int end = StageScores.Length + start;
                for (int i = start; i < end; i++)
                {
                    StageScores[i - start] = int.Parse(toks[i]);
                }

                start = end;
                end = BestMoves.Length + start;
                for (int i = start; i < end; i++)
                {
                    BestMoves[i - start] = int.Parse(toks[i]);
                }

                start = end;
                end = PuzzleScore.Length + start;
                for (int i = start; i < end; i++)
                {
                    PuzzleScore[i - start] = int.Parse(toks[i]);
                }
            }
            catch (Exception e)
            {
                // Fields assigned before the failing parse keep their new values; the caller only
                // sees false.
                Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message) );
                return false;
            }
            return true;
        }

        #region Packet implementation

        /// <summary>
        /// Shortens Gamer and Message to 32 characters on this object itself. It then writes the
        /// ticks, name, score and message, followed by the 132 array values in that order, and Read
        /// must consume them the same way. A null Gamer or Message throws on Length, and the catch
        /// returns false.
        /// </summary>
        public bool Write(PacketWriter wr)
        {
            try
            {
                // Don't schlep around a passel of extra characters
                if (Gamer.Length > 32)
                    Gamer = Gamer.Substring(0, 32);

                if (Message.Length > 32)
                    Message = Message.Substring(0, 32);

                wr.Write(When.Ticks);
                wr.Write(Gamer);
                wr.Write(Score);
                wr.Write(Message);

                // Send these guys across the wire, too
                for (int i = 0; i < StageScores.Length; i++)
                    wr.Write(StageScores[i]);

                for (int i = 0; i < BestMoves.Length; i++)
                    wr.Write(BestMoves[i]);

                for (int i = 0; i < PuzzleScore.Length; i++)
                    wr.Write(PuzzleScore[i]);

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message) );
                return false;
            }
        }

        public bool Read(PacketReader rd)
        {
            try
            {
                // Mirrors Write: two Int64 values and two strings, then 12, 60 and 60 Int32
                // values.
                When = new DateTime(rd.ReadInt64());
                Gamer = rd.ReadString();
                Score = rd.ReadInt64();
                Message = rd.ReadString();

                for (int i = 0; i < StageScores.Length; i++)
                    StageScores[i] = rd.ReadInt32();

                for (int i = 0; i < BestMoves.Length; i++)
                    BestMoves[i] = rd.ReadInt32();

                for (int i = 0; i < PuzzleScore.Length; i++)
                    PuzzleScore[i] = rd.ReadInt32();

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message) );
                return false;
            }
        }

        #endregion

        #region IComparable<Highscore> Members

        /// <summary>
        /// Higher scores sort first; on equal scores the later When comes first, and after that
        /// names sort in reverse order. A null other sorts after this entry. Example: this Score
        /// 100 against other Score 200 returns 1, which places this entry after the other.
        /// </summary>
        public int CompareTo (Highscore other)
        {
            if (other == null) return -1;
            if (other.Score > Score) return 1;
            if (other.Score < Score) return -1;
            if (other.When > When) return 1;
            if (other.When < When) return -1;
            return other.Gamer.CompareTo(Gamer);
        }

        #endregion
    }
}
