/*
 * Declares default tuning values for enemy ships and for the boss derived from them; both inherit
 * the EnemySettings fields and set their own ClassName. Optional fields may be left out of XML
 * content and keep the initial values given here, while unmarked fields such as InitialPeriod,
 * MinimumPeriod and the lunge and decision values must be given.
 */
namespace Throng
{
	using Microsoft.Xna.Framework.Content;

	public class EnemyShipSettings: EnemySettings
	{
		public EnemyShipSettings()
		{
			this.ClassName = "Throng.EnemyShip";
		}

		[ContentSerializer(Optional=true)]
		public bool WarpOut;

		[ContentSerializer(Optional=true)]
		public string ThrustSound = "enemy_ship_loop";

		[ContentSerializer(Optional=true)]
		public string SpawnSound = "enemy_ship_teleport";

		[ContentSerializer(Optional=true)]
		public EnemyInstanceSettings EnemyTypes = new EnemyInstanceSettings();

		[ContentSerializer(Optional=true)]
		public bool SpawnAliens = true;

		[ContentSerializer(Optional=true)]
		public float AlienSpawnYOffset = -1.2f;

		public float InitialPeriod = 3f;

		[ContentSerializer(Optional=true)]
		public float PerPlayerReducePeriod = 0.5f;

		[ContentSerializer(Optional=true)]
		public float SpawnDelay = 1f;

		public float MinimumPeriod = 0.5f;

		public float ReducePeriodPerRound = 0.01f;

		public float DecisionDelay = 5f;

		public float DecisionChance = 0.5f;

		public float Aggressiveness = 0.2f;

		public float LungeForce = 4000f;

		[ContentSerializer(Optional=true)]
		public float RetreatForce = 1500f;

		public float LungeDuration = 0.3f;

		public float RetreatDuration = 0.3f;

		public float RadiusForDamage = 2f;

		[ContentSerializer(Optional=true)]
		public string ParticlesThrust = "Particles/ShipThrust";

		[ContentSerializer(Optional=true)]
		public string ParticlesSpawn = "Particles/ShipSpawnEnemy";

		[ContentSerializer(Optional=true)]
		public string ParticlesSpawnShip = "Particles/ShipTeleportSpawn";
	}

	public class EnemyBossSettings: EnemyShipSettings
	{
		public EnemyBossSettings()
		{
			// Runs after the EnemyShipSettings constructor, so Throng.EnemyBoss replaces
			// Throng.EnemyShip.
			this.ClassName = "Throng.EnemyBoss";
		}

		public string EyeCharFile;

		public string FireballEnemySettings;

		public float ShootIntervalMin = 3f;

		public float ShootIntervalMax = 8f;

		public int AttacksInPattern = 20;

		public float ShieldMaxHP = 1000f;

		public float ShieldDownTime = 5f;
	}
}
