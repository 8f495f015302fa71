/*
 * Ends the level once every living player has stayed inside the goal sensor for more than two
 * seconds without a break. Dead players are ignored, and the timer starts again from zero whenever
 * a living player is outside or the sensor is not triggered.
 */
using System.Linq;
using Microsoft.Xna.Framework;

using Arands.Core;
using Arands.Diagnostics;

using Throng;

namespace Throng
{
    [ActorAttribute("Goal Zone", "Dynamics", typeof(GoalZone))]
    public class GoalZone : Sensor
    {
        private float timeInZone = 0;

        public override void Update()
        {
            base.Update();
            if (sensorActivated)
            {
                LevelScreen screen = (LevelScreen)ParentScreen;
                bool allInZone = true;
                foreach (Player p in screen.Players)
                {
                    if (p.IsAlive && !PlayersInZone.Contains(p))
                    {
                        allInZone = false;
                        break;

                    }
                }
                if (allInZone)
                {
                    // Frame time accumulates only while all living players are inside. Example: at
                    // 60 frames per second, about 121 consecutive frames pass the 2 s threshold.
                    timeInZone += Engine.Instance.TimeDelta;
                    if (timeInZone > 2)
                    {
                        screen.RemoveLevel();
                        return;
                    }
                }
                else
                {
                    timeInZone = 0;
                    return;
                }
            }
            else
            {
                timeInZone = 0;
            }
        }
    }
}
