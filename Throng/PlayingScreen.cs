/*
 * Runs a level as a timed state machine. Each Update steps physics, frames the camera around the
 * players and any nearby decoys or visible points, then advances CurrentState once
 * TotalTimeInLevel passes EndTime. InitiateLevel and ResetLevel prepare a level, and StartRound
 * respawns players and clears leftovers. BeginWave and AddEnemiesForWave feed each round's enemies
 * and entity pools from LevelSettings. In co-op modes a round ends when the wave's spawn quota is
 * met and no enemies remain. In DeathMatch it ends by survivor count, kill limit or time limit,
 * and HandleLevelComplete either rolls into the credits after the last campaign level or shows the
 * level-complete screen.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Arands.Core;
using Arands.GameState;

namespace Throng
{
	public class PlayingScreen : LevelScreen
	{
		/// <summary>
		/// Squared reach of 30 units beyond which a decoy or visible point no longer pulls the
		/// camera. It is compared with Vector2.DistanceSquared, so no square root is taken.
		/// </summary>
		private const float maxCameraZoomDistSqr = 900;
			
		public PlayingScreenState CurrentState;
		/// <summary>
		/// Level time at which the current timed state (Starting, ending, waiting) moves on; Update
		/// compares it with TotalTimeInLevel.
		/// </summary>
		public double EndTime;
		/// <summary>
		/// Rounds finished through the EndingRoundComplete state; passed to RoundCompleteScreen as
		/// RoundsComplete.
		/// </summary>
		public int RoundCounter;
		/// <summary>
		/// Latest wave definition found in LevelSettings.EnemyWaves. Its EnemiesIncrementPerWave
		/// grows the spawn quota in later rounds.
		/// </summary>
		EnemyWave lastWaveDefinition;

		/// <summary>
		/// Centre of the players, used as the camera target for one player and as the origin of the
		/// range checks on decoys and visible points.
		/// </summary>
		public Vector2 AveragePlayerPos;

		/// <summary>
		/// Zoom-out state and the level time it last flipped, so the camera changes zoom at most
		/// once every two seconds.
		/// </summary>
		double lastZoomOutChangeTime = 0;
		bool isZoomedOut;
		
		public PlayingScreen()
		{
			// Screens underneath are neither drawn nor updated while a level plays.
			PassDraw = false;
			PassUpdate = false;
		}

		public override void Initialize()
		{
			base.Initialize();
			// Turns the camera half a turn about Y and makes it look at a position; Update sets
			// Camera.TargetPos every frame.
			Engine.Instance.Camera.Rotation = new Vector3(0, (float)Math.PI, 0);
			Engine.Instance.Camera.Mode = CameraMode.LookAtPos;
			Engine.Instance.Camera.FollowSpeed = GameSettings.Instance.Camera.FollowSpeed;
		}
		
		/// <summary>
		/// Puts every player back at their spawn with full hit points and deactivates projectiles,
		/// pickups and level particles left from the previous round.
		/// </summary>
		public void StartRound()
		{
			Hud.leadingPlayers.Clear();

			foreach (BallsPlayer pl in Players)
			{
				pl.Respawn(LevelSettings.PlayerSpawns[pl.PlayerNumber].Position, pl.settings.GetHitPointsMax());
			}

			BallsPlayer bp;

			// Always takes the first entry, so the loop ends only once Respawn takes that player
			// out of DeadPlayers.
			while (DeadPlayers.Count > 0)
			{
				bp = DeadPlayers[0] as BallsPlayer;
				bp.Respawn(LevelSettings.PlayerSpawns[bp.PlayerNumber].Position, bp.settings.GetHitPointsMax());
			}
			
			foreach (var c in Components)
			{
				if (c is Projectile || c is Pickup || c is LevelParticles)
				{
					c.Deactivate();
				}
			}
			
			// As in ResetLevel, a level may have no crate spawner.
			Get<CrateSpawner>()?.Reset();

		}

		/// <summary>
		/// Enters the Starting state, which ends half a second from now. It also starts the level
		/// song unless it is already playing, restores a saved campaign level in progress, and
		/// marks the level played.
		/// </summary>
		public void InitiateLevel()
		{
			CurrentState = PlayingScreenState.Starting;
			EndTime = TotalTimeInLevel + 0.5;
			
			if (!Engine.Instance.Audio.IsSongPlaying(LevelSettings.SongId))
			{
				Engine.Instance.Audio.PlaySong(LevelSettings.SongId, 1);
			}
			
			var levels = GameSettings.Instance.Status.LevelLists[GameSettings.Instance.Mode];
			// Status needs saving if a saved in-progress level is being consumed or this level is
			// being played for the first time.
			var changedStatus = GameSettings.Instance.Status.InProgressLevel != null || !levels[GameSettings.Instance.CurrentLevelId].Played;

			if (GameSettings.Instance.Mode == ThrongGameMode.Campaign && GameSettings.Instance.Status.InProgressLevel != null)
			{
				// A failed restore still counts as a change, so the cleared in-progress entry gets
				// saved below.
				try
				{
					GameSettings.Instance.Status.InProgressLevel.ApplyToLevel();
				}
				catch
				{
					changedStatus = true;
				}
				
				if(MenuSystemState.Current != null)
				{
					MenuSystemState.Current.Apply();
					MenuSystemState.Current = null;
				}
			}
			else
			{
				// Levels not resumed from a campaign save allow ads again.
				AdController.CanShowAds = true;
			}
				
			// Cleared in every mode, so a saved level is resumed only once.
			GameSettings.Instance.Status.InProgressLevel = null;
			levels[GameSettings.Instance.CurrentLevelId].Played = true;
			
			if (changedStatus)
				MainMenuScreen.SaveStatus();

			Engine.Instance.GarbageCollectCounter = 3;
		}

		/// <summary>
		/// Zeroes level time, visible points and spawn-point bookkeeping, and resets the crate
		/// spawner when the level has one.
		/// </summary>
		public void ResetLevel()
		{
			VisiblePoints.Clear();
			TotalTimeInLevel = 0;
			EndTime = 0.1;

			foreach (var spawn in LevelSettings.PlayerSpawns)
			{
				spawn.LastRespawnTime = 0;
				spawn.ClosestPlayerDist = 0;
			}

			var crateSpawner = Get<CrateSpawner>();
			if (crateSpawner != null)
			{
				crateSpawner.Reset();
			}
		}
		
		/// <summary>
		/// Starts the wave for CurrentRound in co-op modes. Enemies still alive count as already
		/// spawned, then the round's definition is applied and the round message shown.
		/// </summary>
		public void BeginWave()
		{
			// DO NOT add any enemies in DM
			if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
				return;
			
			EnemiesSpawnedInWave = 0;
			EnemiesKilledInRound = 0;
			
			// Leftover enemies from the last round count toward the new wave's spawned total.
			if (Enemies.Count > 0)
			{
				EnemiesSpawnedInWave = Enemies.Count;
			}
			
			if (LevelSettings.EnemyWaves.Count == 0)
				return;
			
			// Trial builds show the full-version screen on reaching the target round.
			if (Engine.Instance.IsTrialMode && CurrentRound == LevelSettings.TargetRound)
			{
				Engine.Instance.GameScreens.GetScreen<FullVersionScreen>().Activate();
			}

			foreach (var p in Players)
			{
				p.Stats.MaxCoopRound = CurrentRound;
			}

			// The round before the target switches to the final-round song when the level has one
			// (id 0 or above).
			if (CurrentRound == LevelSettings.TargetRound -1)
			{
				if (LevelSettings.LastRoundSongId >= 0)
					Engine.Instance.Audio.PlaySong(LevelSettings.LastRoundSongId, 2);
			}

			AddEnemiesForWave();

			
			Hud.DoRoundMessage(CurrentRound);
		}
		
		
		/// <summary>
		/// Restores entity pools that the previous wave disabled, then applies this round's
		/// definition. It sets or grows the spawn quota, shuffles the round's enemies into
		/// EnemyPool, returns its entities to their class pools, disables the listed entity types
		/// and queues its commands.
		/// </summary>
		public void AddEnemiesForWave()
		{
			// Pools with no entries are dropped rather than restored.
			foreach (var kvp in DisabledForThisWave)
			{
				if (kvp.Value.Count > 0)
					EntityPool.Add(kvp.Key, kvp.Value);
			}
			
			DisabledForThisWave.Clear();
			
			EnemyWave newWaveDefinition;

			if (LevelSettings.EnemyWaves.TryGetValue(CurrentRound, out newWaveDefinition))
			{
				// A nonzero EnemiesTotal sets the quota outright; zero grows the previous quota by
				// the last wave's increment instead.
				if (newWaveDefinition.EnemiesTotal != 0)
				{
					EnemiesSpawnedInWaveMax = newWaveDefinition.EnemiesTotal;
					EnemiesSpawnedInWave = Enemies.Count; // If 'EnemiesTotal' is manually specified, it includes any enemies already in the level
				}
				else if (lastWaveDefinition != null)
				{
					int incr = lastWaveDefinition.EnemiesIncrementPerWave;
					// Adds half the increment per extra player with integer division. For example,
					// an increment of 4 with 3 players gives 4 + 4*2/2 = 8, and an increment of 3
					// with 2 players gives 3 + 3/2 = 4.
					incr += incr * (GameSettings.Instance.Players.Count - 1) / 2;
					EnemiesSpawnedInWaveMax += incr;
				}
				
				lastWaveDefinition = newWaveDefinition;
				
				List<Enemy> enemiesToAdd;
				
				if (WaveEnemiesToAdd.TryGetValue(CurrentRound, out enemiesToAdd))
				{
					// Picks a random remaining enemy each time, so EnemyPool receives the round's
					// enemies in shuffled order and the list ends empty.
					while (enemiesToAdd.Count > 0)
					{
						int i = Rand.Next(enemiesToAdd.Count);
						EnemyPool.Insert(enemiesToAdd[i]);
						enemiesToAdd.RemoveAt(i);
					}
				}
				
				List<ThrongEntity> entitiesToAdd;

				if (WaveEntitiesToAdd.TryGetValue(CurrentRound, out entitiesToAdd))
				{
					foreach (var e in entitiesToAdd)
					{
						CacheQueue<ThrongEntity> pool;
						// Entities with no pool under their class name are skipped.
						if (EntityPool.TryGetValue(e.Settings.ClassName, out pool))
						{
							pool.Insert(e);
						}
					}
				}
				
				CacheQueue<ThrongEntity> entityPool;

				// Each listed type's pool moves into DisabledForThisWave, so nothing of that type
				// spawns until the next call restores it. Live enemy ships are also unspawned over
				// half a second.
				foreach (var entityTypeName in newWaveDefinition.EntityTypesToDisable)
				{
					if (EntityPool.TryGetValue(entityTypeName, out entityPool))
					{
						if (entityTypeName == "Throng.EnemyShip")
						{
							foreach (var enemy in EnemyShips)
							{
								enemy.Unspawn(0.5f);
							}
						}

						DisabledForThisWave.Add(entityTypeName, entityPool);
						EntityPool.Remove(entityTypeName);
					}
				}

				foreach (var command in newWaveDefinition.Commands)
				{
					Commands.Add(command);
				}
			}
			else if (lastWaveDefinition != null)
			{
				// A round with no definition of its own grows the quota by the last increment, not
				// scaled by player count.
				EnemiesSpawnedInWaveMax += lastWaveDefinition.EnemiesIncrementPerWave;
			}
		}
		
		public void MajorEnemyKilled()
		{
		}
		
		/// <summary>
		/// Pausing is offered only while playing, in the tutorial, or between rounds.
		/// </summary>
		public bool CanPauseInCurrentState
		{
			get
			{
				return (CurrentState == PlayingScreenState.Playing ||
					    CurrentState == PlayingScreenState.Tute ||
						CurrentState == PlayingScreenState.WaitingForNextRound);
			}
		}
		
		/// <summary>
		/// Does nothing while paused, and in the Loading state only entities and physics advance.
		/// Otherwise it handles pause input, aims the camera, adds the frame time to
		/// TotalTimeInLevel and runs at most one state transition.
		/// </summary>
		public override void Update()
		{
			if (IsLevelPaused || PhysicsSim2D == null)
				return;
			
			// Pending additions and removals are applied before entities update and before the
			// physics step.
			PhysicsSim2D.ProcessAddedAndRemoved();
			
			base.Update();
			
			PhysicsSim2D.Update(Engine.Instance.TimeDelta);
			
			var cam = Engine.Instance.Camera;


			if (CurrentState != PlayingScreenState.Loading)
			{
				if (CanPauseInCurrentState)
				{
					if (Input.ButtonJustDownMapped(Buttons.Start) || Input.ButtonJustDownMapped(Buttons.Back))
					{
						if (Engine.Instance.GameScreens.GetScreen<PauseScreen>() != null)
						{
							Engine.Instance.GameScreens.GetScreen<PauseScreen>().Activate();
						}
					}
				}
				
				// These count decoys and visible points within range of the players, which decides
				// whether the camera zooms out.
				int decoysInRange = 0;
				int visiblePointsInRange = 0;
				
				// Margin in world units kept around each framed point.
				float cameraBorder = 4;
				
				// Infinite starting bounds let the first Min or Max comparison replace them.
				var posMin = Vector2.One * float.PositiveInfinity;
				var posMax = Vector2.One * float.NegativeInfinity;
				
				// All four flags start true; a decoy or visible point that widens a side clears
				// that side's flag.
				playerAtLeft = true;
				playerAtRight = true;
				playerAtTop = true;
				playerAtBottom = true;
				
				float closest;
				Vector2 pos, curr;
				
				// With one player the target leads the position by half the velocity: at (10, 0)
				// moving (4, 0) it is (12, 0). The bounds use the plain position.
				if (Players.Count == 1)
				{
					pos = Players[0].Position2d;
					AveragePlayerPos = new Vector2(
						pos.X + Players[0].Velocity.X * 0.5f,
						pos.Y + Players[0].Velocity.Y * 0.5f);
					
					posMin.X = pos.X - cameraBorder;
					posMin.Y = pos.Y - cameraBorder;
					posMax.X = pos.X + cameraBorder;
					posMax.Y = pos.Y + cameraBorder;
				}
				else if (Players.Count > 0)
				{
					// With several players the target is their mean position and the bounds
					// enclose every player plus the margin.
					AveragePlayerPos = Vector2.Zero;
					
					foreach (var player in Players)
					{
						curr = player.Position.AsVec2();
						
						AveragePlayerPos += curr;
						
						posMin.X = Math.Min(posMin.X, curr.X - cameraBorder);
						posMin.Y = Math.Min(posMin.Y, curr.Y - cameraBorder);
						posMax.X = Math.Max(posMax.X, curr.X + cameraBorder);
						posMax.Y = Math.Max(posMax.Y, curr.Y + cameraBorder);
					}
					
					AveragePlayerPos /= Players.Count;
				}
				
				if (Decoys.Count > 0 || VisiblePoints.Count > 0)
				{
					foreach (var decoy in Decoys)
					{
						curr = decoy.DecoyPosition;
						
						// Decoys farther than 30 units from the players' centre are ignored.
						if (Vector2.DistanceSquared(AveragePlayerPos, curr) > maxCameraZoomDistSqr)
							continue;

						decoysInRange++;
						
						// Each side widens only up to the screen limit. A decoy at x = -50 with
						// ScreenMin.X = -40 moves posMin.X to -40 at most.
						closest = Math.Max(ScreenMin.X, curr.X - cameraBorder);
						
						if (closest < posMin.X)
						{
							posMin.X = closest;
							playerAtLeft = false;
						}
						
						closest = Math.Max(ScreenMin.Y, curr.Y - cameraBorder);
						
						if (closest < posMin.Y)
						{
							posMin.Y = closest;
							playerAtBottom = false;
						}
						
						closest = Math.Min(ScreenMax.X, curr.X + cameraBorder);
						
						if (closest > posMax.X)
						{
							posMax.X = closest;
							playerAtRight = false;
						}
						
						closest = Math.Min(ScreenMax.Y, curr.Y + cameraBorder);
						
						if (closest > posMax.Y)
						{
							posMax.Y = closest;
							playerAtTop = false;
						}
					}

					Vector2 chainPos;

					for (int i = 0; i < VisiblePoints.Count; i++)
					{
						chainPos = VisiblePoints[i].Position;
						
						// In DeathMatch every visible point is framed whatever its distance.
						if (GameSettings.Instance.Mode != ThrongGameMode.DeathMatch &&
						    Vector2.DistanceSquared(AveragePlayerPos, chainPos) > maxCameraZoomDistSqr)
							continue;

						visiblePointsInRange++;
						
						closest = Math.Max(ScreenMin.X, chainPos.X - cameraBorder);
						
						if (closest < posMin.X)
						{
							posMin.X = closest;
							playerAtLeft = false;
						}
						
						closest = Math.Max(ScreenMin.Y, chainPos.Y - cameraBorder);
						
						if (closest < posMin.Y)
						{
							posMin.Y = closest;
							playerAtBottom = false;
						}
						
						closest = Math.Min(ScreenMax.X, chainPos.X + cameraBorder);
						
						if (closest > posMax.X)
						{
							posMax.X = closest;
							playerAtRight = false;
						}
						
						closest = Math.Min(ScreenMax.Y, chainPos.Y + cameraBorder);
						
						if (closest > posMax.Y)
						{
							posMax.Y = closest;
							playerAtTop = false;
						}
					}
				}
				
				// A lone player with nothing nearby is followed at the closest depth.
				if (Players.Count == 1 && decoysInRange == 0 && visiblePointsInRange == 0)
				{
					Engine.Instance.Camera.TargetPos = new Vector3(AveragePlayerPos, LevelSettings.ScreenDepthMin);
				}
				else if (Players.Count > 0)
				{
					// multiple players
					var widthHeight = posMax - posMin;
					var midPoint = posMin + widthHeight * 0.5f;
					
					// The camera distance at which half the width fills half the field of view. A
					// width of 20 with a field of view of π/2 gives 10 / tan(π/4) = 10; the
					// vertical figure divides by the aspect ratio.
					float distForHorizFOV = widthHeight.X * 0.5f / (float)Math.Tan(cam.FieldOfView * 0.5f);
					float distForVertFOV = widthHeight.Y * 0.5f / cam.AspectRatio / (float)Math.Tan(cam.FieldOfView * 0.5f / cam.AspectRatio);
					// The larger of the two distances, clamped to the level's depth range.
					float dist = Math.Min(Math.Max(Math.Max(distForHorizFOV, distForVertFOV), LevelSettings.ScreenDepthMin), LevelSettings.ScreenDepthMax);
					
					bool shouldBeZoomedOut = (decoysInRange > 0 || visiblePointsInRange > 0) && dist > LevelSettings.ScreenDepthMin;
					
					// The zoom flag flips at most once every two seconds. While a flip is held
					// back, dist is used as computed, and on flipping back in the camera goes
					// straight to ScreenDepthMin.
					if (shouldBeZoomedOut != isZoomedOut && TotalTimeInLevel - lastZoomOutChangeTime > 2.0)
					{
						isZoomedOut = shouldBeZoomedOut;
						lastZoomOutChangeTime = TotalTimeInLevel;

						if (!shouldBeZoomedOut)
							dist = LevelSettings.ScreenDepthMin;
					}

					Engine.Instance.Camera.TargetPos = new Vector3(midPoint, dist);
				}
				
				// Time advances after the camera update and before the state checks, so EndTime
				// comparisons include this frame.
				TotalTimeInLevel += Engine.Instance.TimeDelta;
				
				if (CurrentState == PlayingScreenState.EndingGameOver)
				{
					// The game-over screen opens once EndTime passes and is not reopened while it
					// stays active.
					if (TotalTimeInLevel > EndTime && !Engine.Instance.GameScreens.GetScreen<GameOverScreen>().IsActivated)
					{
						Engine.Instance.GameScreens.GetScreen<GameOverScreen>().Activate();
						return;
					}
				}
				else if (CurrentState == PlayingScreenState.EndingRoundComplete)
				{
					// After the round-end delay, counts the round, shows the round-complete screen
					// and returns to Starting with another half-second delay.
					if (TotalTimeInLevel > EndTime)
					{
						RoundCounter++;

						var roundComplete = Engine.Instance.GameScreens.GetScreen<RoundCompleteScreen>();
						roundComplete.RoundsComplete = RoundCounter;
						roundComplete.Activate();
						
						CurrentState = PlayingScreenState.Starting;
						EndTime = TotalTimeInLevel + 0.5f;
						return;
					}
				}
				else if (CurrentState == PlayingScreenState.WaitingForNextRound)
				{
					// The next round either completes the level, when it reaches TargetRound, or
					// begins its wave.
					if (TotalTimeInLevel > EndTime)
					{
						CurrentRound++;
						
						if (CurrentRound == LevelSettings.TargetRound)
						{
							HandleLevelComplete();
						}
						else
						{
							BeginWave();
						}
						
						CurrentState = PlayingScreenState.Playing;
						
						return;
					}
				}
				else if (CurrentState == PlayingScreenState.Starting)
				{
					if (TotalTimeInLevel > this.EndTime)
					{
						// The tutorial is shown once, and its screen is activated only if it is
						// not already up.
						if (ShowTutorial)
						{
							CurrentState = PlayingScreenState.Tute;
							if (Engine.Instance.GameScreens.GetActiveScreen<TuteScreen>() == null)
							{
								Engine.Instance.GameScreens.GetScreen<TuteScreen>().Activate();
							}
							ShowTutorial = false;
						}
						else
						{
							CurrentState = PlayingScreenState.Playing;
						}
						return;
					}
				}
				else if (CurrentState == PlayingScreenState.Tute)
				{
					// The Tute state holds until no TuteScreen is among the active screens.
					bool tutActive = false;
					
					foreach (GameScreen screen in Engine.Instance.GameScreens.ActiveStates)
					{
						if (screen is TuteScreen)
						{
							tutActive = true;
						}
					}
					
					if (!tutActive)
					{
						CurrentState = PlayingScreenState.Playing;
						return;
					}
				}
				else if (CurrentState == PlayingScreenState.Playing)
				{
					// One winner should be announced if one of them hits the round limit.
					if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
					{
						// In Rounds scenarios the round ends when at most one player remains; with
						// none left the message names no winner.
						if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds && Players.Count <= 1)
						{

							EndTime = TotalTimeInLevel + 2.5f;
							CurrentState = PlayingScreenState.EndingRoundComplete;

							if (Players.Count == 0)
							{
								Hud.DoDMRoundEndMessage(null);
							}
							else
							{
								Hud.DoDMRoundEndMessage(Players[0]);
								(Players[0] as BallsPlayer).WinRound();
							}
						}
						else if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.KillLimit)
						{
							Player killLimitWinner = null;

							// The first player in list order at or past the kill limit wins.
							foreach (var p in Players)
							{
								if (p.Stats.KillScore >= GameSettings.Instance.Status.DeathMatchKillLimit)
								{
									killLimitWinner = p;
									break;
								}
							}

							if (killLimitWinner != null)
							{
								EndTime = TotalTimeInLevel + 2.5f;
								CurrentState = PlayingScreenState.EndingRoundComplete;
								(killLimitWinner as BallsPlayer).WinRound();
								Hud.DoDMRoundEndMessage(killLimitWinner);
							}
						}
						else if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.TimeLimit)
						{
							// The limit is in minutes. All players tied on the top kill score win
							// the round: with scores 5, 7 and 7 both sevens win, and the message
							// names no one.
							if (TotalTimeInLevel >= GameSettings.Instance.Status.DeathMatchTimeLimit * 60)
							{
								List<Player> leadingPlayers = new List<Player>();
								// Starting below any score makes the first player the initial
								// leader.
								long leadingKillScore = long.MinValue;

								foreach (var p in Players)
								{
									if (p.Stats.KillScore >= leadingKillScore)
									{
										if (p.Stats.KillScore > leadingKillScore)
										{
											leadingPlayers.Clear();
										}

										leadingKillScore = p.Stats.KillScore;
										leadingPlayers.Add(p);
									}
								}

								EndTime = TotalTimeInLevel + 2.5f;
								CurrentState = PlayingScreenState.EndingRoundComplete;

								if (leadingPlayers.Count == 1)
								{
									Hud.DoDMRoundEndMessage(leadingPlayers[0]);
								}
								else
								{
									Hud.DoDMRoundEndMessage(null);
								}

								foreach (var p in leadingPlayers)
								{
									(p as BallsPlayer).WinRound();
								}
							}
						}
					}
					else
					{
						// In co-op the game ends three seconds after every player is dead.
						bool anyAlive = false;

						foreach (Player pl in Players)
						{
							if (pl.IsAlive)
							{
								anyAlive = true;
								break;
							}
						}

						if (!anyAlive)
						{
							OnAllPlayersDied(GameSettings.Instance.CurrentLevelId, CurrentRound);
							EndTime = TotalTimeInLevel + 3;
							LevelCompletedTime = TotalTimeInLevel;
							CurrentState = PlayingScreenState.EndingGameOver;
							return;
						}
						else
						{
							// A negative round means the level has not started waves; the first
							// wave begins after one second of level time.
							if (CurrentRound < 0)
							{
								if (TotalTimeInLevel > 1)
								{
									CurrentRound = 1;
									BeginWave();
								}
							}
							else if (CurrentRound > 0)
							{
								// The next round starts once the full quota has spawned and every
								// enemy is gone. The quota check stops a round with no quota from
								// advancing at once.
								if (EnemiesSpawnedInWaveMax > 0 &&
								    EnemiesSpawnedInWave >= EnemiesSpawnedInWaveMax &&
								    Enemies.Count == 0)
								{
									CurrentRound++;
									BeginWave();
								}
							}
						}
					}
				}
			}
		}
		
		private void OnAllPlayersDied(int currentLevel, int currentRound)
		{

		}

		private void OnLevelComplete(int currentLevel)
		{

		}
		
		private void OnGameComplete()
		{

		}

		/// <summary>
		/// Records the reached round for living and dead players. If the current level is the last
		/// index of the campaign list, it fades into the ending; otherwise it shows the
		/// level-complete screen.
		/// </summary>
		public void HandleLevelComplete()
		{
			OnLevelComplete(GameSettings.Instance.CurrentLevelId);

			foreach (var p in Players)
			{
				p.Stats.MaxCoopRound = CurrentRound + 1;
			}

			foreach (var p in DeadPlayers)
			{
				p.Stats.MaxCoopRound = CurrentRound + 1;
			}

			var levels = GameSettings.Instance.Status.LevelLists[ThrongGameMode.Campaign];
			
			if (GameSettings.Instance.CurrentLevelId == levels.Count - 1)
			{
				OnGameComplete();

				var fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();

				// Resets the shared fade screen's target and end action so only the middle action
				// set below is configured.
				fadeScreen.ScreenToFadeTo = null;
				fadeScreen.ActionToRunAtEnd = null;

				// At mid-fade this logs completion, records the high score and saves settings and
				// status. It then removes the level and activates, in order, the level select, a
				// new credits screen and the first ending story screen.
				Action act = () =>
				{
					OnlineScores.LogStat(OnlineScores.CustomStat.GameCompleted);
					
					SetHighscore(false, false);
					
					MainMenuScreen.ApplyPlayerSettings(false);
					MainMenuScreen.SaveStatus();
					
					RemoveLevel();
					Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();
					
					var credScreen = new CreditsScreen();
					Engine.Instance.GameScreens.Add("Credits", credScreen);
					credScreen.Activate(1.0f);
					
					Engine.Instance.GameScreens.GetScreen<StoryScreen>("StoryEnd1").Activate(1.0f);
				};

				fadeScreen.ActionToRunAtMiddle = act;

				fadeScreen.Activate();
			}
			else
			{
				var lvlScreen =  Engine.Instance.GameScreens.GetScreen<LevelCompleteScreen>();
				lvlScreen.Activate();
			}
		}
	}
}
