/*
 * A ship that shoots at players on a timer and closes the round when it is the last one standing.
 * Update alternates between aimed single shots at the nearest player and rings of 5 to 9 shots.
 * Once a deactivation countdown is running, Update instead spawns explosion sprites three times a
 * second. Kill checks other live active ships and any unspawned ships of this type pending for the
 * current round. It then moves the screen to waiting for the next round and may announce an
 * unlocked level. In trial mode the ship leaves early, and each deactivation starts the next wave.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class EnemyShipNasty : EnemyShip
	{
		/// <summary>
		/// Set in Kill. Together they pace the explosion sprites during the deactivation countdown.
		/// </summary>
		protected double deathTime;
        protected int deathCounter;
		
		private double nextShootTime;
		private bool willShootBig;
		
		private double activateTime;
		
		public override void Kill()
		{
			base.Kill();
			
			deathTime = Screen.TotalTimeInLevel;
            deathCounter = -1;
			
			PlayingScreen playScreen = Screen as PlayingScreen;
			
			bool lastEnemy = true;
			
			// Any other ship still alive and activated keeps the round going.
			foreach (EnemyShip e in playScreen.EnemyShips)
			{
				if (e.IsAlive && e.IsActivated)
				{
					lastEnemy = false;
					break;
				}
			}
			
			List<ThrongEntity> nextWaveShips;
			
			// Only pending ships of this type that have not spawned yet hold the round open. Other
			// pending entity types do not.
			if (lastEnemy && Screen.WaveEntitiesToAdd.TryGetValue(Screen.CurrentRound, out nextWaveShips))
			{
				foreach (ThrongEntity e in nextWaveShips)
				{
					EnemyShipNasty nastyShip = e as EnemyShipNasty;
					
					if (nastyShip != null && !nastyShip.HasSpawned)
					{
						lastEnemy = false;
						break;
					}
				}
			}
			
			if (lastEnemy)
			{
				playScreen.CurrentState = PlayingScreenState.WaitingForNextRound;
				// The round ends 4 seconds after the last kill.
				playScreen.EndTime = playScreen.TotalTimeInLevel + 4d;
				
				// When UnlockNextLevel returns true, the message uses the campaign entry at
				// CurrentLevelId + 1.
				if (GameSettings.Instance.Status.UnlockNextLevel(GameSettings.Instance.CurrentLevelId))
				{
					LevelStatus nextLevelStatus = GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign][GameSettings.Instance.CurrentLevelId + 1];
					
					Screen.Hud.DoUnlockMessage(nextLevelStatus);
				}
			}
		}
		
		public override void Initialize()
		{
			// Set before base.Initialize runs.
			deathDebrisDelay = 2f;
			base.Initialize();
		}
		
		protected override void OnActivate(GameScreen parentScreen)
		{
			if (isActivateDelayed)
			{
				base.OnActivate(parentScreen);
				return;
			}
			
			base.OnActivate(parentScreen);
			
			// The first volley comes 10 seconds after activation and is always an aimed single
			// shot.
			nextShootTime = Screen.TotalTimeInLevel + 10;
			
			willShootBig = false;
			
			Screen.VisiblePoints.Add(new LevelScreen.VisiblePoint(this.PhysicsObject.Elements[0].Body));
			
			activateTime = Screen.TotalTimeInLevel;
			
		}
		
		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			
			// Walks backwards so RemoveAt does not shift unvisited entries.
			for (int i = Screen.VisiblePoints.Count - 1; i >= 0; i--)
			{
				if (Screen.VisiblePoints[i].TrackBody == PhysicsObject.Elements[0].Body)
				{
					Screen.VisiblePoints.RemoveAt(i);
					
				}
			}
			
			//trial mode
			if (Engine.Instance.IsTrialMode)
			{
				//inc waves
				PlayingScreen playScreen = Screen as PlayingScreen;
				
				
				// In trial mode every deactivation of this ship advances the round and starts its
				// wave.
				playScreen.CurrentRound++;
				
				
				
				playScreen.BeginWave();
			}
		}
		
		public override void Update()
		{
		
			base.Update();
			
			if (Engine.Instance.IsTrialMode)
			{
				// In trial mode a ship already counting down skips the rest of Update, including
				// the explosion sprites below.
				if (countingDownToDeactivate)
					return;
				
				//trial mode, leave after 20 secs
				if (Screen.TotalTimeInLevel - activateTime > 20 || HitPoints < HitPointsMax * 0.7f)
				{
					Unspawn(2);
					return;
				}
				
				
			}
			
			if (countingDownToDeactivate)
			{
				// newId is the elapsed time × 3 rounded down. Because deathCounter starts at -1,
				// the first sprite comes at once; after that at most one sprite per frame catches
				// up to newId.
				int newId = (int)((Screen.TotalTimeInLevel - deathTime) * 3.0);

                if (newId > deathCounter)
                {
                    deathCounter++;
                    Screen.SpawnExplodeSprite(Position + new Vector3((float)(Screen.Rand.NextDouble() - 0.5) * 5,
                        (float)(Screen.Rand.NextDouble() - 0.5) * 5, 0.1f), false);
					
					Engine.Instance.Audio.Play("bomb_explosion");
                }
			}
			else if (Screen.TotalTimeInLevel > nextShootTime  && Screen.Players.Count > 0)
			{
				if (!willShootBig)
				{
					Player nearestPlayer =  null;
					float nearestDistSqr = float.MaxValue;
					
					Vector2 shipPos = this.PhysicsObject.Elements[0].Body.Position;
					
					foreach (Player p in Screen.Players)
					{
						float distSqr = Vector2.DistanceSquared(p.bodyBody.Position, shipPos);
						
						if (distSqr < nearestDistSqr)
						{
							nearestPlayer = p;
							nearestDistSqr = distSqr;
						}
					}
					
					// Direction to the nearest player with a small upward bias of 0.15 on Y, not
					// renormalised.
					Vector2 impulse = Vector2.Normalize(nearestPlayer.bodyBody.Position - shipPos);
					impulse.Y += 0.15f;
					
					// Speed is distance + 5, clamped to [15, 25]. Distance 4 gives 15, 14 gives 19
					// and 30 gives 25.
					float impulseMag = Math.Min(25, Math.Max(15, (float)Math.Sqrt(nearestDistSqr) + 5));
					
					Screen.SpawnEnemyBullet(EnemyBulletType.Nasty, this.PhysicsObject.Elements[0].Body.Position,
						impulse * impulseMag, null); 
				}
				else
				{
					// Shots are spread evenly round a full circle at speed 20. Six shots go out 60
					// degrees apart starting at angle 0.
					int numShots = 5 + Screen.Rand.Next(5);
					
					for (int i = 0; i < numShots; i++)
					{
						float percent = ((float)i) / ((float)numShots);
						
						Vector2 impulse = new Vector2((float)Math.Cos(percent * Math.PI * 2), (float)Math.Sin(percent * Math.PI * 2)) * 20;
						
						Screen.SpawnEnemyBullet(EnemyBulletType.Nasty, this.PhysicsObject.Elements[0].Body.Position,
							impulse, null); 
					}
				}
				
				
				
				// The next volley comes 2 to 5 seconds later, with a 40% chance of being a ring.
				nextShootTime = Screen.TotalTimeInLevel + (Screen.Rand.NextDouble() * 3) + 2;
				willShootBig = Screen.Rand.Next(100) < 40;
			}
		}
	}
}
