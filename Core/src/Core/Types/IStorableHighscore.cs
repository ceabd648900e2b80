/*
 * Joins string storage and packet transfer with the name, time, score and local flag a leaderboard
 * entry needs.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace Core.Types
{
    public interface IStorableHighscore: IStorable, IPacket
    {
        bool IsLocal { get; set; }

        string Gamer { get; set; }
        DateTime When { get; set; }
        long Score { get; set; }
    }
}
