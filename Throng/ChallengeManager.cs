/*
 * Loads the challenge list from content once and attaches, by list index, a test to seven of the
 * challenges. Each test decides whether the challenge is met from three inputs: the player's
 * stored totals, the stats of the level just played, and a threshold. Every challenge also gets an
 * id equal to its list position and an array of three medal textures.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    public class ChallengeManager
    {        
        static bool inited = false;

        public static List<Challenge> AllChallenges;
            
        public static List<ChallengeInstance> ActiveChallenges;

        public delegate void ChallengeComplete(int controllerId, Challenge clng, int level);

        public static ChallengeComplete OnChallengeComplete;

        public static void Initialise()
        {
            // Repeat calls return at once, so the list and its images load only on the first call.
            if (inited)
                return;
            inited = true;

            AllChallenges = Arands.Core.Engine.Instance.Content.Load<List<Challenge>>("Challenges/ChallengeList");

            // The first two tests add the stored co-op kills to the new ones. For example, 90
            // stored plus 15 new minor kills passes a threshold of 100.
            AllChallenges[0].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    return statsAll.CoopStats.AllWeapons.KillsMinor + statsNew.AllWeapons.KillsMinor > testValue;
                };
            AllChallenges[1].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    return statsAll.CoopStats.AllWeapons.KillsMajor + statsNew.AllWeapons.KillsMajor > testValue;
                };
            AllChallenges[2].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    if (statsNew.AllWeapons.TotalTime == 0.0f)
                    {
                        return false;
                    }
                    // Sixty times kills divided by TotalTime: 30 kills with a TotalTime of 120
                    // gives 15. A zero time is rejected above, before this division.
                    float rate = ((60.0f * (statsNew.AllWeapons.KillsMinor + statsNew.AllWeapons.KillsMajor)) / (float)statsNew.AllWeapons.TotalTime);
                    return rate > testValue;
                };
            AllChallenges[3].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    // Bullets fired per hit: 50 fired with 10 hits gives 5.
                    return (float)statsNew.AllWeapons.BulletsFired/ (float)statsNew.AllWeapons.Hits> testValue;
                };
            AllChallenges[5].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    // Ignores the threshold and passes only when the new stats record no damage
                    // taken.
                    return statsNew.DamageTaken == 0;
                };
            AllChallenges[6].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    return statsAll.CoopStats.SelfDamage + statsNew.SelfDamage >= testValue ;
                };
            AllChallenges[7].GetStatus = (statsAll, statsNew, testValue) =>
                {
                    return statsNew.MaxCoopRound >= testValue;
                };


            int i = 0;
            foreach (Challenge clng in AllChallenges)
            {
                // Ids follow list order, so index 0 gets id 0.
                clng.Id = i;
                i++;
                // Index 0 holds the bronze medal, 1 silver and 2 gold.
                clng.Images = new Texture2D[3];

                // If a load throws, the exception is swallowed. That slot and any later ones stay
                // null, and the challenge stays in the list.
                try
                {
                    clng.Images[0] = Arands.Core.Engine.Instance.Content.LoadTextureStream(String.Format("Challenges/medal_{0}_Bronze", clng.ImageName));
                    clng.Images[1] = Arands.Core.Engine.Instance.Content.LoadTextureStream(String.Format("Challenges/medal_{0}_Silver", clng.ImageName));
                    clng.Images[2] = Arands.Core.Engine.Instance.Content.LoadTextureStream(String.Format("Challenges/medal_{0}_Gold", clng.ImageName));
                }
                catch
                {
                }
            }

        }
        
        public static void CheckChallenges(int controllerId, PlayerProfile statsAll, PlayerLevelStatistics statsNew, ChallengeCheckType checkType)
        {
            foreach (var active in statsAll.ActiveChallenges)
            {
                if (!active.IsComplete)
                {
                    var clng = active.Category;
                    int currentLevel = active.Level;
                }
            }
        }
    }
}
