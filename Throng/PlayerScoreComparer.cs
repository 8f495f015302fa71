/*
 * Orders players by total score, highest first.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using System.Collections.Generic;

namespace Throng
{
    public class PlayerScoreComparer : IComparer<Player>
    {
        int IComparer<Player>.Compare(Player p1, Player p2)
        {
            var score1 = p1.Stats.GetTotalScore();
            var score2 = p2.Stats.GetTotalScore();
            // Returns 1 when p1 scores lower, so for 50 against 80, p2 sorts first; equal scores
            // give 0.
            if (score1 < score2)
                return 1;
            else if (score1 > score2)
                return -1;
            else return 0;
        }
    }
}
