/*
 * A sensor region that deals damage over time to players standing inside it and kills any enemy
 * whose position lies inside its shape.
 */
using Microsoft.Xna.Framework;

using Arands.Core;

namespace Throng
{
    [ActorAttribute("Death Zone", "Dynamics", typeof(Throng.DeathZone))]
    public class DeathZone : Sensor
    {
        public float HitPointsPerSecond = 500f;

        public override void Initialize()
        {
            base.Initialize();
            
        }

        public override void Update()
        {
            // This must run first, because the base update rebuilds PlayersInZone and
            // SensorActivated for this frame.
            base.Update();

            if (SensorActivated)
            {
                // With a TimeDelta of 0.02 and 500 per second, each player takes 10 this frame.
                float hitPoints = Engine.Instance.TimeDelta * HitPointsPerSecond;
                foreach (Player player in PlayersInZone)
                {
                    player.DoDamage(hitPoints, null);
                }
            }

            var screen = (LevelScreen)ParentScreen;

            // This loop does not check SensorEnabled or SensorActivated.
            foreach (var enemy in screen.Enemies)
            {
                if (geom.Collide(new Vector2(enemy.Position.X, enemy.Position.Y)))
                {
                    enemy.Kill();
                }
            }
        }
    }

}
