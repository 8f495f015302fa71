/*
 * A Sensor subclass marked with an Actor attribute, adding no behaviour of its own.
 */
using Arands.Core;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace Throng
{
    [Actor("Ladder Zone","Dynamics", typeof(LadderZone))]
	public class LadderZone : Sensor
	{
		public LadderZone()
		{
			
		}
	}
}
