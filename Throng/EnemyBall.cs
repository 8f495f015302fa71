/*
 * Drives a flying enemy: chooses what to chase, steers by applying forces, caps its speed, and
 * turns its sprite toward where it is heading. UpdateStates rescans decoys and players only while
 * this enemy is currentEnemyForAI, preferring the nearest decoy, and otherwise reuses targets kept
 * from its last scan. With nothing to chase it follows path segments from screen.PathFinder or
 * drifts. A terrain contact recorded in EnemyCollisionEvent replaces steering with a push-away
 * force for a while, and the Sniper type keeps its distance and shoots. DoDamage and Kill play hit
 * and death effects and may explode or drop pickups; OnActivate resets per-life state.
 */
using System;
using System.Collections.Generic;
using Arands.Core;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;

namespace Throng
{
    public sealed class EnemyBall : Enemy
    {
        /// <summary>
        /// Set on the geom in OnActivate, replacing the group given in InitPhysics; in Farseer,
        /// geoms sharing a non-zero collision group don't collide, so these enemies pass through
        /// each other.
        /// </summary>
        const int COLLISION_GROUP_ENEMY = 99;

        protected EnemyBallSettings settings;
        public EnemyBallSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Starting at -999 makes every "seconds since" check treat the event as long past when the
        /// level begins.
        /// </summary>
        double lastCollideTerrainTime = -999;
        /// <summary>
        /// Seconds that the push-away force overrides steering after a terrain hit, and the minimum
        /// gap between recomputing that force.
        /// </summary>
        static float awayFromTerrainTime = 1;
        double lastDamageTime = -999;
        /// <summary>
        /// May hold a future time: OnActivate sets it up to 2 × shootInterval ahead, and starting a
        /// shot sets it 0.4 s ahead as the moment the bullet leaves.
        /// </summary>
        double lastShootTime = -999;
        double shootInterval = 3;
        /// <summary>
        /// Counts down in Update; a player contact only triggers the attack animation and sound
        /// when this is at or below zero, then resets it to 1 s.
        /// </summary>
        float attackDelay = 0;

        Anim AttackAnim, DeathAnim, ShootAnim;        
        List<Anim> HitAnims = new List<Anim>();

        internal double activateTime = -999;
        bool isShooting = false;
        Vector2 awayFromTerrainForce;
        /// <summary>
        /// Squared distance to the nearest decoy or player found in the last scan; the Sniper
        /// compares it with 20 × 20 = 400, that is, within 20 units.
        /// </summary>
        float minLenSqr = float.MaxValue, currentMaxSpeed;
        /// <summary>
        /// Steering vector, not normalised; it also decides facing and rotation at the end of
        /// UpdateStates.
        /// </summary>
        Vector2 towardsTarget;
        Vector2 localVel;

        public float MinDistToPlayer;
        Player targetPlayer, closestPlayer;

        IDecoyPlayer targetDecoy;

        EnemyPathSegment currentPathSegment;
        EnemyWaypoint lastWaypoint;
        EnemyWaypoint targetWaypoint;
        /// <summary>
        /// Sideways weave factor, re-rolled with a 50-in-10000 chance per update, so a value often
        /// lasts many frames.
        /// </summary>
        float perpAmount;
        Vector2 wanderDirection;
        double lastSeenTargetTime = 0;
        double lastChoosePathTime = 0;
        /// <summary>
        /// Minimum seconds between path choices, recomputed each update from the enemy count.
        /// </summary>
        float choosePathDelay;

        public EnemyBall()
            : base()
        {
        }

        /// <summary>
        /// lastDamageTime is stamped even when already dead; a recent value makes the Sniper flee
        /// for 5 s. base.DoDamage reports whether this hit killed it, which picks an explosion or
        /// death sound over the hit sound.
        /// </summary>
        public override bool DoDamage(float hitPoints, ThrongEntity damager)
        {
            lastDamageTime = screen.TotalTimeInLevel;
            bool dead = false;

            if (isAlive)
            {
                if (HitAnims.Count > 0)
                {
                    int hitAnimIndex = screen.Rand.Next(HitAnims.Count);

                    character.CurrentAnim = HitAnims[hitAnimIndex];
                    character.CurrentAnim.Play();
                }
                dead = base.DoDamage(hitPoints, damager);

                if (dead)
                {
                    if (Settings.BehaviourType == EnemyBehaviourType.Bomb)
                    {
                        Player p = damager as Player;
                        // Credits the explosion to the damager's current weapon when the damager
                        // is a Player, or -1 otherwise.
                        screen.DoExplosion(damager, p == null ? -1 : p.currentWeaponId, Position.AsVec2(), 8, 400, "bomb_explosion", true, true);
                    }
                    else
                    {
                        // Next(100) yields 0 to 99, so each death sound is picked half the time.
                        if (screen.Rand.Next(100) < 50)
                            Arands.Core.Engine.Instance.Audio.Play(Settings.DeathSound1);
                        else
                            Arands.Core.Engine.Instance.Audio.Play(Settings.DeathSound2);
                    }
                }
                else
                {
                    Arands.Core.Engine.Instance.Audio.Play(Settings.HitSound);
                }
            }
            return dead;
        }

        /// <summary>
        /// The isAlive guard makes repeat calls do nothing. The corpse keeps colliding only with
        /// Cat1, the category EnemyCollisionEvent treats as terrain, and the body is disabled and
        /// spun to a random angle.
        /// </summary>
        public override void Kill()
        {
            if (!isAlive)
                return;

            isAlive = false;
            geomBody.CollidesWith = CollisionCategory.Cat1;
            if (DeathAnim != null)            
                Deactivate(DeathAnim.Duration);            
            else            
                Deactivate();

            bodyBody.Enabled = false;
            bodyBody.Rotation = (float)screen.Rand.NextDouble() * MathHelper.TwoPi;
            if (DeathAnim != null)
            {
                character.CurrentAnim = DeathAnim;
                DeathAnim.Play();
            }
            // 20% chance of debris.
            if (screen.Rand.NextDouble() < 0.2f)
                screen.SpawnDebris(Settings.DeathDebrisClassName, bodyBody.position, 6, MathHelper.TwoPi);

            

            if (Settings.PickupProbability > 0 && Settings.PossiblePickups.Count > 0)
            {
                float roll = (float)screen.Rand.NextDouble();
                // Extra pickup chance for each player beyond the first. Example: base 0.1, extra
                // 0.05, three players gives roll < 0.2.
                float extra = (Settings.ExtraPerPlayerPickupProbability) * (GameSettings.Instance.Players.Count - 1);

                if (roll < Settings.PickupProbability + extra)
                {
                    // Each listed pickup is equally likely.
                    int pickupIndex = screen.Rand.Next(Settings.PossiblePickups.Count);
                    screen.SpawnPickup(Settings.PossiblePickups[pickupIndex], position);
                }
            }
        }

        /// <summary>
        /// Trial mode removes two pickup types from the settings object's own list, in place.
        /// </summary>
        public override void ApplySettings(Arands.Core.ComponentSettings settings)
        {
            base.ApplySettings(settings);
            Settings = settings as EnemyBallSettings;

            if (Engine.Instance.IsTrialMode)
            {
                Settings.PossiblePickups.Remove(PickupType.ThrusterBoost);
                Settings.PossiblePickups.Remove(PickupType.HitPoints);
            }
        }

        protected override void InitCharacter()
        {
            character = Arands.Core.Engine.Instance.Content.LoadFromData<Arands.Core.Character>(Settings.CharacterContent, true);
            character.ContentPath = Settings.CharacterContent;
            character.Initialize();
            RegisterTextures();

            // Every animation whose name starts with "Hit" joins the pool DoDamage picks from at
            // random.
            foreach (var anim in character.Anims.Values)
            {
                if (anim.Name.StartsWith("Hit"))
                    HitAnims.Add(anim);
            }

            // TryGetValue leaves ShootAnim null when the character has no "Shoot" animation;
            // Attack and Death are likewise optional and stay null if absent.
            character.Anims.TryGetValue("Shoot", out ShootAnim);
            AttackAnim = character.Anims.ContainsKey("Attack") ? character.Anims["Attack"] : null;
            DeathAnim = character.Anims.ContainsKey("Death") ? character.Anims["Death"] : null;

            character.SetAnim("Idle");
            character.CurrentAnim.Time = 0;
        }

        protected override void InitPhysics()
        {
            bodyBody = PhysicsObject.Elements[0].Body;
            geomBody = PhysicsObject.Elements[0].Geoms[0];

            // The tags let collision handlers map a geom back to its entity, as
            // EnemyCollisionEvent does with geometry2.Tag.
            bodyBody.Tag = this;
            geomBody.Tag = this;

            thisCollisionGroup = Enemy.enemyCollisionGroup;
            geomBody.CollisionGroup = thisCollisionGroup;
            geomBody.CollisionCategories = CollisionCategory.Cat4;
            geomBody.FrictionCoefficient = 1;
            geomBody.OnCollision = EnemyCollisionEvent;

            float drag = 0.0001f;
            bodyBody.LinearDragCoefficient = drag;
            float angle = (float)screen.Rand.NextDouble() * MathHelper.TwoPi;
            // Seeds a random unit direction so facing has a value before any target is found.
            towardsTarget = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        protected override void OnActivate(Arands.GameState.GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);

            CharacterBone bone = character.Bones[0];
            bone.TransformOverride = null;

            isAlive = true;
            isShooting = false;
            // Randomises the first shot: with shootInterval 3 this lies up to 6 s ahead, and since
            // a shot also needs 3 s past lastShootTime, the first can come 3 to 9 s after
            // activation.
            lastShootTime = screen.TotalTimeInLevel + shootInterval * 2 * screen.Rand.NextDouble();
            activateTime = screen.TotalTimeInLevel;

            // Example: HitPointsMax 10, PerPlayerExtraHP 5 and three players give 10 + 5 × 2 = 20.
            HitPoints = Settings.HitPointsMax + Settings.PerPlayerExtraHP * (GameSettings.Instance.Players.Count - 1);
            bodyBody.position = new Vector2(Position.X, Position.Y);
            bodyBody.IgnoreGravity = true;
            bodyBody.Enabled = true;
            Depth = position.Z;

            // Restores the collision mask that Kill narrowed to terrain only.
            geomBody.CollidesWith = CollisionCategory.Cat1 | CollisionCategory.Cat2 | CollisionCategory.Cat3;
            geomBody.CollisionGroup = COLLISION_GROUP_ENEMY;

            character.SetAnim("Idle");
            character.CurrentAnim.Time = 0;

            wanderDirection.X = (float)screen.Rand.NextDouble() - 0.5f;
            wanderDirection.Y = (float)screen.Rand.NextDouble() - 0.5f;
            wanderDirection.Normalize();


            UpdateZone();
        }
        protected override void UpdateStates()
        {
            if (!IsAlive)            
                return;

            bool isCurrentForAI = currentEnemyForAI == this;

            // Example: 50 enemies give 0.5 + 2 = 2.5 s; the 4 s cap is reached at about 88
            // enemies.
            choosePathDelay = Math.Min(4, 0.5f + screen.Enemies.Count * 0.04f);

            Vector2 pos = bodyBody.position;

            localVel = bodyBody.LinearVelocity;
            bool targeting = false;

            // Get the current enemy allocated to think off
            if (isCurrentForAI)
            {
                // Reset before the scan so a decoy or player from an earlier frame can't win by
                // default.
                minLenSqr = float.MaxValue;
                targetDecoy = null;

                // Shoot the closest decoy for priority
                foreach (IDecoyPlayer decoy in screen.Decoys)
                {
                    var diff = Vector2.Subtract(decoy.DecoyPosition, bodyBody.position);
                    float lenSqr = diff.X * diff.X + diff.Y * diff.Y;

                    if (lenSqr < minLenSqr)
                    {
                        minLenSqr = lenSqr;
                        targetDecoy = decoy;
                    }
                }

                if (targetDecoy == null)
                {
                    minLenSqr = float.MaxValue;
                    targetPlayer = null;

                    // Find the closest player to the current enemy
                    foreach (Player player in screen.Players)
                    {
                        var diff = Vector2.Subtract(player.bodyBody.position, bodyBody.position);
                        float lenSqr = diff.X * diff.X + diff.Y * diff.Y;

                        if (lenSqr < minLenSqr)
                        {
                            // closestPlayer and towardsTarget follow the nearest player whatever
                            // its zone. targetPlayer is set only for a same-zone player that is
                            // nearest so far, so a nearer player in another zone found later
                            // leaves it in place.
                            towardsTarget.X = diff.X;
                            towardsTarget.Y = diff.Y;
                            minLenSqr = lenSqr;
                            closestPlayer = player;

                            if (player.Zone == Zone)
                                targetPlayer = player;
                        }
                    }
                }
            }


            // Enemies that aren't current for AI reach here with targets kept from their last
            // scan.
            if (targetDecoy != null)
            {                
                towardsTarget = Vector2.Subtract(targetDecoy.DecoyPosition, bodyBody.position);
                targeting = true;
            }
            else if (targetPlayer != null)
            {
                lastSeenTargetTime = screen.TotalTimeInLevel;
                towardsTarget = Vector2.Subtract(targetPlayer.bodyBody.position, bodyBody.position);
                targeting = true;

                // Clearing the path state makes pathfinding start afresh once the player is no
                // longer targeted.
                currentPathSegment = null;
                targetWaypoint = null;  // Target is the player not the waypoint
            }

            #region Pathfinding

            if (!targeting)
            {
                // Only the current AI enemy picks a path, at most once per choosePathDelay.
                if (isCurrentForAI && screen.TotalTimeInLevel - lastChoosePathTime > choosePathDelay)
                {
                    lastChoosePathTime = screen.TotalTimeInLevel;
                    EnemyPathSegment pathSegment = null;

                    // if we haven't seen a target in a while or we're around "dead", we just wander randomly
                    if ((closestPlayer == null || localVel.LengthSquared() < 0.01f) ||
                        ((screen.TotalTimeInLevel - lastSeenTargetTime > 5) && screen.TotalTimeInLevel - lastCollideTerrainTime < 1))
                    {
                        // Also taken when speed is below 0.1 (squared 0.01), or when no target has
                        // been seen for 5 s and terrain was hit within the last second.
                        screen.PathFinder.GetNextTarget(this, ref pathSegment, ref lastWaypoint);
                    }
                    // else we chase down our target
                    else
                    {
                        Vector2 targetPos = closestPlayer.bodyBody.position;
                        screen.PathFinder.GetNextTargetTowards(this, ref targetPos, ref pathSegment, ref lastWaypoint);
                    }

                    currentPathSegment = pathSegment;

                    if (currentPathSegment != null)
                    {                        
                        // Projects the offset to B onto the segment direction. Example: A (0,0), B
                        // (10,0), position (3,5): dot = 7 > 1, so the enemy heads to A first
                        // unless A is the last waypoint and has at least two connections.
                        Vector2 directionSeg = currentPathSegment.B.Pos - currentPathSegment.A.Pos;
                        directionSeg.Normalize();

                        towardsTarget = currentPathSegment.B.Pos - pos;
                        float dot = Vector2.Dot(towardsTarget, directionSeg);

                        if (dot > 1 &&
                            (lastWaypoint != currentPathSegment.A ||
                            lastWaypoint.Connections.Count < 2))
                        {
                            targetWaypoint = currentPathSegment.A;
                            towardsTarget = currentPathSegment.A.Pos - pos;
                        }
                        else if (lastWaypoint != currentPathSegment.B)
                            targetWaypoint = currentPathSegment.B;
                        else
                        {
                            // Already standing on B's waypoint: the segment is dropped.
                            currentPathSegment = null;
                            targetWaypoint = null;
                        }
                    }
                }

                // Runs on every update for any enemy holding a segment. Arrival is tested against
                // B's radius even when A is the target waypoint.
                if (targetWaypoint != null && currentPathSegment != null)
                {
                    towardsTarget = Vector2.Subtract(targetWaypoint.Pos, bodyBody.position);
                    targeting = true;

                    // See if we've reached the waypoint                
                    Vector2.DistanceSquared(ref pos, ref currentPathSegment.B.Pos, out float dst_sqr);
                    if (dst_sqr < currentPathSegment.B.RadiusSquared)
                    {
                        if (targetWaypoint == currentPathSegment.B)
                            targetWaypoint = null;

                        lastWaypoint = currentPathSegment.B;

                        // Reaching a waypoint uses looser wander conditions than the first choice:
                        // 10 s unseen and a terrain hit within 5 s.
                        if (closestPlayer == null ||
                           ((screen.TotalTimeInLevel - lastSeenTargetTime > 10) && screen.TotalTimeInLevel - lastCollideTerrainTime < 5))
                        {
                            screen.PathFinder.GetNextTarget(this, ref currentPathSegment, ref lastWaypoint);
                        }
                        else
                        {
                            Vector2 targetPos = closestPlayer.bodyBody.position;
                            screen.PathFinder.GetNextTargetTowards(this, ref targetPos, ref currentPathSegment, ref lastWaypoint);
                        }
                    }

                    // Whenever a segment is held at this point, steering and targetWaypoint end up
                    // on its B end.
                    if (currentPathSegment != null)
                    {
                        towardsTarget = currentPathSegment.B.Pos - pos;
                        targetWaypoint = currentPathSegment.B;
                        targeting = true;
                    }
                }
                else
                {
                    // Drift: keep heading along the current velocity; the 0.01 added to X keeps
                    // the vector from being zero, so a stopped enemy faces right.
                    towardsTarget = bodyBody.LinearVelocity;
                    towardsTarget.X += 0.01f;

                    // A 0.5% chance per update of a push in a new random direction.
                    if (screen.Rand.Next(10000) < 50)
                    {
                        wanderDirection.X = (float)screen.Rand.NextDouble() - 0.5f;
                        wanderDirection.Y = (float)screen.Rand.NextDouble() - 0.5f;
                        wanderDirection.Normalize();
                        bodyBody.ApplyForce(wanderDirection * settings.MoveForce);
                    }
                }
            }
            #endregion

            // Force away from terrain
            if (screen.TotalTimeInLevel - lastCollideTerrainTime < awayFromTerrainTime)
            {
                bodyBody.ApplyForce(ref awayFromTerrainForce);
            }
            else if (targeting)
            {
                Vector2 towards = towardsTarget;                

                if (Settings.BehaviourType == EnemyBehaviourType.Sniper)
                {
                    // Try and stay away
                    // Decide whether to go "towards" to the target
                    float towardsScale = 0.5f;
                    // towardsScale scales the forward part of the force; awayScale only sets the
                    // range of perpAmount when it is re-rolled, ±awayScale/2, for example ±5 at
                    // 10. An earlier perpAmount can carry over between cases.
                    float awayScale = 5;

                    if (targetPlayer == null)
                    {
                        awayScale = 1;
                        towardsScale = 1;
                        isShooting = false;
                    }
                    else if (screen.TotalTimeInLevel - lastDamageTime < 5)
                    {
                        awayScale = 10;
                        towardsScale = 0.1f;
                        towards = -towards;
                        isShooting = false;
                    }
                    else if (isShooting)
                    {
                        // The shot leaves once the 0.4 s wind-up set below has passed; the
                        // direction gets an upward bias of 0.2 before scaling by 15.
                        if (screen.TotalTimeInLevel > lastShootTime)
                        {
                            Vector2 shootDir = Vector2.Normalize(towardsTarget);
                            shootDir.Y += 0.2f;
                            screen.SpawnEnemyBullet(EnemyBulletType.NormalSmall, bodyBody.position, shootDir * 15, this);
                            isShooting = false;
                        }
                    }
                    else if (minLenSqr < 20 * 20)
                    {
                        if (screen.TotalTimeInLevel - lastShootTime > shootInterval && screen.Rand.Next(1000) < 100)
                        {
                            lastShootTime = screen.TotalTimeInLevel + 0.4f;
                            character.CurrentAnim = ShootAnim;
                            ShootAnim.Play();
                            isShooting = true;
                        }
                        awayScale = 4;
                        towardsScale = 0.3f;

                        towards = -towards;
                    }

                    towards.Normalize();                    
                    if (screen.Rand.Next(10000) < 50)
                        perpAmount = awayScale * 0.5f * ((float)screen.Rand.NextDouble() * 2.0f - 1.0f);

                    Vector2 addF = Vector2.Zero;

                    // (towards.Y, -towards.X) is towards turned 90 degrees clockwise; the sum
                    // isn't normalised, so the force magnitude is sqrt(perp² + scale²) ×
                    // MoveForce.
                    addF.X = (perpAmount * towards.Y + towardsScale * towards.X) * settings.MoveForce;
                    addF.Y = (-perpAmount * towards.X + towardsScale * towards.Y) * settings.MoveForce;

                    bodyBody.ApplyForce(addF);
                }
                else
                {
                    // Other types: the direction is normalised after adding the weave, so force is
                    // always MoveForce; perpAmount within ±0.5 tilts it by up to about 26.6
                    // degrees.
                    if (towards != Vector2.Zero)
                    {
                        towards.Normalize();
                        if (screen.Rand.Next(10000) < 50)
                            perpAmount = 0.5f * ((float)screen.Rand.NextDouble() * 2.0f - 1.0f);
                        Vector2 addF = Vector2.Zero;
                        addF.X = perpAmount * towards.Y + towards.X;
                        addF.Y = -perpAmount * towards.X + towards.Y;
                        addF.Normalize();
                        bodyBody.ApplyForce(addF * settings.MoveForce);
                    }
                }
            }
            else
                isShooting = false;

            #region Propulsion and steering

            // Campaign mode adds 0.15 per round after the first, for example +0.6 in round 5, then
            // MaxSpeedAbsolute caps the result.
            float maxSpeed = settings.MaxSpeed;
            if (GameSettings.Instance.Mode == ThrongGameMode.Campaign)
                maxSpeed += 0.15f * (screen.CurrentRound - 1);

            currentMaxSpeed = Math.Min(settings.MaxSpeedAbsolute, maxSpeed);

            // Uses the velocity captured at the top of this update. Example: cap 5 and velocity
            // (6,8), speed 10, give ratio 0.5 and velocity (3,4).
            float speed2 = (localVel.X * localVel.X + localVel.Y * localVel.Y);
            if (speed2 > currentMaxSpeed * currentMaxSpeed)
            {
                float ratio = currentMaxSpeed / (float)Math.Sqrt(speed2);

                bodyBody.LinearVelocity.X = ratio * localVel.X;
                bodyBody.LinearVelocity.Y = ratio * localVel.Y;
            }


            // The sprite flip follows only the sign of towardsTarget.X.
            bool facingRight = towardsTarget.X > 0;
            character.FlipVertically = facingRight;

            if (towardsTarget.X != 0 || towardsTarget.Y != 0)
            {
                float orient;
                // Y is scaled by 0.3 to flatten the tilt. Facing right, the angle is clamped to
                // ±45 degrees; for example, (1,1) gives atan2(0.3,1) ≈ 16.7 degrees.
                if (facingRight)
                    orient = MathHelper.Clamp((float)Math.Atan2(towardsTarget.Y * 0.3f, towardsTarget.X), -MathHelper.PiOver4, MathHelper.PiOver4);
                else
                {
                    // Facing left, the angle's size is clamped to 135 to 180 degrees, then offset
                    // by pi. Example: (-1, 0.5) gives 171.5 degrees, ending at 351.5 degrees,
                    // which is 8.5 degrees short of a full turn.
                    orient = (float)Math.Atan2(towardsTarget.Y * 0.3f, towardsTarget.X);
                    orient = MathHelper.Pi + Math.Sign(orient) * MathHelper.Clamp(Math.Abs(orient), MathHelper.Pi * 0.75f, MathHelper.Pi);
                }

                // Rotation is only written when it differs from the body's by more than 0.01
                // radians.
                if (Math.Abs(orient - bodyBody.Rotation) > 0.01f)
                    Rotation = new Vector3(0, 0, orient);
            }
            
            // Copies the physics position back to the entity, keeping Depth as Z.
            Position = new Vector3(bodyBody.position, Depth);
            #endregion
        }

        public override void Update()
        {
            base.Update();

            if (attackDelay > 0)
                attackDelay -= Engine.Instance.TimeDelta;
            // An enemy whose geom has left the physics simulation is deactivated.
            if (!PhysicsObject.Elements[0].Geoms[0].InSimulation)
                Deactivate();
        }

        /// <summary>
        /// Returning false makes Farseer skip the contact. Terrain (Cat1) contacts recompute the
        /// push-away at most once per awayFromTerrainTime, using the first contact's normal.
        /// </summary>
        private bool EnemyCollisionEvent(Geom geometry1, Geom geometry2, ContactList contactList)
        {
            if ((geometry1.CollidesWith & geometry2.CollisionCategories) == CollisionCategory.None)
                return false;

            Vector2 velAlongNormal = Vector2.Zero;
            if (geometry2.CollisionCategories == CollisionCategory.Cat1 && screen.TotalTimeInLevel - lastCollideTerrainTime > awayFromTerrainTime)
            {
                lastCollideTerrainTime = screen.TotalTimeInLevel;
                Vector2 contactNormal = contactList[0].Normal;

                VectorUtils.ProjectVectorOnUnit2D(ref bodyBody.LinearVelocity, ref contactNormal, out velAlongNormal);

                // Aims for the target direction scaled by MaxSpeed, minus 1.2 times the velocity
                // into the surface. A near-zero result (squared length 0.001 or less) gives no
                // force instead of normalising it.
                Vector2 v = settings.MaxSpeed * towardsTarget - velAlongNormal * 1.2f;
                if (v.LengthSquared() > 0.001f)
                    awayFromTerrainForce = Vector2.Normalize(v) * settings.MoveForce;
                else
                    awayFromTerrainForce = Vector2.Zero;
            }

            // Touching a player only plays the attack animation and sound, with a 1 s cooldown.
            if (geometry2.Tag is Player && attackDelay <= 0)
            {
                attackDelay = 1;
                if (AttackAnim != null)
                {
                    character.CurrentAnim = AttackAnim;
                    character.CurrentAnim.Play();
                }
                if (!string.IsNullOrEmpty(Settings.AttackSound))
                    Engine.Instance.Audio.Play(Settings.AttackSound);
            }

            return true;
        }

        public override void Draw()
        {
            base.Draw();
        }
    }
}
