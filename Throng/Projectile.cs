/*
 * Base class for pooled physics projectiles. A manager creates and initializes each one. Fire
 * resets its life and hit count, places its circle body, adds body and geometry to the 2D
 * simulation and applies the launch impulse. Update follows the body and counts life down. Running
 * out of life, a stopping contact or enough entity hits deactivates the projectile, which removes
 * it from the simulation, winds down the trail emitters, optionally bursts the explode emitters
 * and hands it back to its manager.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using Arands.Core;
using Arands.Util;
using System.Collections.Generic;

namespace Throng
{
    public class Projectile : ThrongLevelComponent, IDrawable3D, IProjectile
    {
        /// <summary>
        /// These dirty flags let MatrixRotation and MatrixWorld rebuild only after a change.
        /// </summary>
        protected bool transformDirty = true;
        protected bool rotationDirty = true;
        protected Vector3 scale = Vector3.One;
        protected Matrix matrixWorld = Matrix.Identity;

        public ProjectileSettings Settings;
        public int ImageIndex { get; set; }
        /// <summary>
        /// Seconds left in flight; Fire sets it to MaxLife, and Update deactivates the projectile
        /// at or below zero.
        /// </summary>
        protected float life;
        public float Life { get { return life; } set { life = value; } }
        /// <summary>
        /// Entity hits in the current flight, compared with EnemyCollisions to decide when a
        /// piercing shot stops.
        /// </summary>
        protected int enemyCollisionCount;
        public IProjectileManager Manager { get; set; }
        /// <summary>
        /// Engine time of the last bounce sound, used to space these sounds at least 0.2 seconds
        /// apart.
        /// </summary>
        private double lastBounceTime = 0.0;
        /// <summary>
        /// When set, OnDeactivate launches the explode emitters; Fire copies it from
        /// Settings.Explode.
        /// </summary>
        protected bool doExplosion = false;

        protected internal Body body;
        protected internal Geom geom;
        protected float zDepth;

        protected Vector3 rotation;
        protected Matrix matrixRotation;
        protected Vector3 position;
        protected bool visible = true;
        protected BoundingBox boundingBox;

        protected DrawType drawType;
        protected AlphaBlendType alphaBlendType;
        /// <summary>
        /// Created once in Initialize and reused by every flight.
        /// </summary>
        public List<ComponentParticleEmitter> TrailEmitters = new List<ComponentParticleEmitter>();
        public List<ComponentParticleEmitter> ExplodeEmitters = new List<ComponentParticleEmitter>();

        public Projectile()
            : base()
        {
        }

        public Projectile(ProjectileSettings settings)
            : base()
        {
            ApplySettings(settings);
        }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            Settings = settings as ProjectileSettings;
            if (Settings == null)
            {
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed "
                    + typeof(ProjectileSettings).Name + ", got " + settings.GetType().Name);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Settings.Quad != null)
                Settings.Quad.Initialize();
            screen.RegisterTexture(DrawType, Settings.Quad.Texture);

            foreach (ParticleEmitterSettings em in Settings.TrailEmitterFiles)
            {
                ComponentParticleEmitter emitter = (ComponentParticleEmitter)em.CreateComponent(ParentScreen);
                emitter.Initialize();
                TrailEmitters.Add(emitter);
            }

            foreach (ParticleEmitterSettings em in Settings.ExplodeEmitterFiles)
            {
                ComponentParticleEmitter emitter = (ComponentParticleEmitter)em.CreateComponent(ParentScreen);
                emitter.Initialize();
                ExplodeEmitters.Add(emitter);
            }

            // One circle body and geometry per projectile, made once and then added to or removed
            // from the simulation on each Fire and deactivation.
            body = BodyFactory.Instance.CreateCircleBody(Settings.Radius, Settings.Mass);
            body.IgnoreGravity = Settings.IgnoreGravity;
            // A very large inertia keeps contacts from spinning the body.
            body.MomentOfInertia = 99999;
            geom = GeomFactory.Instance.CreateCircleGeom(body, Settings.Radius, Settings.NumVerts);
            
            geom.CollisionCategories = CollisionCategory.Cat3;
            // In death-match mode projectiles hit categories 1 and 2, otherwise 1 and 4; category 1 is
            // also the one bounces react to below.
            geom.CollidesWith = GameSettings.Instance.Mode == ThrongGameMode.DeathMatch
                ? CollisionCategory.Cat1 | CollisionCategory.Cat2
                : CollisionCategory.Cat1 | CollisionCategory.Cat4;
            // Needs Manager and its Holder set before Initialize; Fire later replaces this group
            // with the manager's own.
            geom.CollisionGroup = Manager.Holder.CollisionGroup;
            geom.RestitutionCoefficient = Settings.Bounciness;
            geom.FrictionCoefficient = Settings.Friction;
            // Contacts are routed to ProjectileCollision, whose return value decides whether each
            // contact is kept.
            geom.OnCollision = ProjectileCollision;
        }

        public void Fire(ref Vector2 initialPos, ref Vector2 initialImpulse)
        {
            this.geom.CollisionGroup = Manager.CollisionGroup;
            life = Settings.MaxLife;
            enemyCollisionCount = 0;

            // The stats count every shot, whether it hits or not.
            Manager.Holder.Stats.AllWeapons.BulletsFired++;
            Manager.Holder.Stats.Weapons[Manager.WeaponId].BulletsFired++;

            base.Activate(Manager.Screen);

            foreach (ComponentParticleEmitter emitter in TrailEmitters)
            {
                emitter.Position = new Vector3(initialPos, 0f);
                // A trail from the previous flight may still be fading: it is re-enabled and its
                // pending deactivation is cancelled with the -1 timer, instead of being activated
                // again.
                if (emitter.IsActivated)
                {
                    emitter.EnableEmitter(true);
                    emitter.TimeUntilDeactivate = -1f;
                }
                else
                {
                    emitter.Activate(this.Screen);
                }
            }

            // Clears the velocities left from the previous flight before the new position and
            // impulse are applied.
            body.ResetDynamics();
            body.Position = initialPos;
            this.Position = new Vector3(initialPos, 0f);
            // Faces the launch direction; both dirty flags force a new matrix.
            rotation.Z = VectorUtils.GetRotationAngle(initialImpulse);
            rotationDirty = true;
            transformDirty = true;

            screen.PhysicsSim2D.Add(body);
            screen.PhysicsSim2D.Add(geom);
            body.ApplyImpulse(initialImpulse);
            this.doExplosion = Settings.Explode;
        }

        protected override void OnDeactivate()
        {
            // Leaves the simulation so a pooled projectile gets no contacts while it waits.
            Manager.Screen.PhysicsSim2D.Remove(body);
            Manager.Screen.PhysicsSim2D.Remove(geom);
            foreach (ComponentParticleEmitter emitter in TrailEmitters)
            {
                emitter.EnableEmitter(false);
                // Stops new particles but waits one particle lifetime plus 0.1 seconds, so the
                // particles already emitted can fade out.
                emitter.Deactivate(emitter.system.Settings.Duration + 0.1f);
            }

            // Explode emitters burst for half a second at the last body position and stay alive
            // for their particle lifetime plus 0.6 seconds.
            if (this.doExplosion)
            {
                foreach (ComponentParticleEmitter emitter in this.ExplodeEmitters)
                {
                    emitter.Position = new Vector3(body.Position, zDepth);
                    emitter.Activate(Manager.Screen);
                    emitter.EmitBurstTime = 0.5f;
                    emitter.Deactivate(emitter.system.Settings.Duration + 0.6f);
                }
            }

            // Back in the manager's pool, the projectile can be fetched for the next Fire.
            if (Manager != null)
                Manager.ProjectileAvailable(this);

            base.OnDeactivate();
        }

        public bool ProjectileCollision(Geom geom1, Geom geom2, ContactList contacts)
        {
            // Returning false rejects the contact, so an inactive projectile, or a category the
            // other geometry does not accept, gets no collision response.
            if (!IsActivated)
                return false;

            if ((geom1.CollisionCategories & geom2.CollidesWith) == 0)
                return false;

            // Direct damage applies only to non-exploding projectiles; exploding ones fall through
            // to the bounce or stop branches.
            if (geom2.Tag is ThrongEntity && IsActivated && !Settings.Explode)
            {
                ThrongEntity entity = geom2.Tag as ThrongEntity;
                // Dead entities and pickups are passed through without effect, and the contact is
                // still kept.
                if (entity.IsAlive && !(entity is Pickup))
                {
                    Manager.Holder.Stats.AllWeapons.Hits++;
                    Manager.Holder.Stats.Weapons[Manager.WeaponId].Hits++;

                    float dmgDealt = Settings.Damage;
                    // Elapsed flight time in seconds, floored at 0. Example: MaxLife 3 and life
                    // 1.5 give 1.5, which takes the first branch; within the first second the
                    // factor goes from DamageDistanceFactor down to its inverse.
                    float distNorm = Math.Max(0, Settings.MaxLife - life);
                    if (distNorm > 1)
                    {
                        dmgDealt /= Settings.DamageDistanceFactor;
                    }
                    else
                    {
                        dmgDealt *= MathHelper.Lerp(Settings.DamageDistanceFactor,
                            1.0f / Settings.DamageDistanceFactor, distNorm);
                    }

                    // Caps the credited damage at the hit points left: 8 damage on an entity with
                    // 5 hit points credits 5.
                    dmgDealt = Math.Min(entity.HitPoints, dmgDealt);

                    Vector2 killedPosition = entity.PhysicsObject.Elements[0].Body.Position;
                    // True means the hit killed: ships and players count as major kills and other
                    // enemies as minor ones, while a surviving target only credits damage.
                    if (entity.DoDamage(Settings.Damage, Manager.Holder))
                    {
                        if (entity is EnemyShip || entity is Player)
                        {
                            Manager.Holder.RegisterKillMajor(Manager.WeaponId, killedPosition, dmgDealt);
                        }
                        else if (entity is Enemy)
                        {
                            Manager.Holder.RegisterKillMinor(Manager.WeaponId, killedPosition, dmgDealt);
                        }
                    }
                    else
                    {
                        Manager.Holder.RegisterDamageDone(Manager.WeaponId, dmgDealt);
                    }

                    // Picks the impact effect by target type; on a BallsPlayer the hit sprite
                    // always shows, but particles appear only when it is not invulnerable.
                    if (entity is Enemy)
                    {
                        screen.SpawnParticles(ParticleType.EnemyWalkerDamage, new Vector3(body.Position, zDepth), body.LinearVelocity * 0.2f, 0.1f);
                    }
                    else if (entity is EnemyShip)
                    {
                        screen.SpawnParticles(ParticleType.AttackCopterDamage,new Vector3(body.Position, zDepth), body.LinearVelocity * 0.2f, 0.1f);
                    }
                    else if (entity is BallsPlayer)
                    {
                        BallsPlayer ballsPlayer = entity as BallsPlayer;
                        ballsPlayer.hitSprite.Position = new Vector3(body.Position,zDepth);
                        ballsPlayer.hitSprite.Activate(Screen);
                        if (!ballsPlayer.IsInvulnerable)
                            screen.SpawnParticles(ParticleType.EnemyWalkerDamage, new Vector3(body.Position, zDepth), body.LinearVelocity * 0.2f, 0.1f);
                    }
                    enemyCollisionCount++;
                    // Makes a piercing shot: with EnemyCollisions 3 it passes through two targets
                    // and stops on the third.
                    if (enemyCollisionCount >= Settings.EnemyCollisions)
                        base.Deactivate();
                }
            }
            else if (Settings.CanBounce)
            {
                // Only category 1 contacts make bounce sounds; other contacts still bounce
                // silently, because true is returned.
                if ((geom2.CollisionCategories & CollisionCategory.Cat1) != 0)
                {
                    if (Engine.Instance.TimeTotal - lastBounceTime > 0.2)
                    {
                        if (!String.IsNullOrEmpty(Settings.BounceSound))
                        {
                            // Absolute cosine between the travel direction and the contact normal;
                            // at 0.2 or below the hit is too glancing to sound, and the 0.2 second
                            // gap is not restarted.
                            float dot = Math.Abs(Vector2.Dot(Vector2.Normalize(body.LinearVelocity), contacts[0].Normal));
                            if (dot > 0.2f)
                            {
                                lastBounceTime = Engine.Instance.TimeTotal;
                                Engine.Instance.Audio.Play(Settings.BounceSound);
                            }
                        }
                    }
                }
            }
            else
            {
                // A projectile that cannot bounce stops on any other kept contact, which for
                // exploding ones includes entities.
                base.Deactivate();
            }

            return true;
        }

        public override void Update()
        {
            base.Update();

            // Copies the body into the draw position every frame; the world matrix is marked stale
            // because the body moves.
            position = new Vector3(body.Position, zDepth);

            transformDirty = true;

            foreach (ComponentParticleEmitter emitter in TrailEmitters)
            {
                emitter.Position = this.position;
            }

            life -= Engine.Instance.TimeDelta;
            if (life <= 0f)
            {
                base.Deactivate();
            }
        }

        public Vector3 Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
                rotationDirty = true;
                transformDirty = true;
            }
        }

        public Matrix MatrixRotation
        {
            get
            {
                // Rebuilt from Euler angles only after Rotation changes: yaw comes from Y, pitch
                // from X and roll from Z.
                if (rotationDirty)
                {
                    matrixRotation = Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z);
                    rotationDirty = false;
                }
                return matrixRotation;
            }
            set
            {
                // rotationDirty is left as it is, so if it is still set, the next read rebuilds
                // from rotation and discards this value.
                matrixRotation = value;
                transformDirty = true;
            }
        }

        public Vector3 Scale
        {
            get { return scale; }
            set { scale = value; transformDirty = true; }
        }

        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                transformDirty = true;
            }
        }

        public Matrix MatrixWorld
        {
            get
            {
                if (transformDirty)
                {
                    // XNA multiplies row vectors, so vertices are scaled, then rotated, then moved
                    // to the position.
                    matrixWorld = Matrix.CreateScale(scale) * MatrixRotation * Matrix.CreateTranslation(position);
                    transformDirty = false;
                }
                return matrixWorld;
            }
        }

        public BoundingBox BoundingBox { get { return boundingBox; } }

        public bool Visible { get { return visible; } }

        public DrawType DrawType { get { return drawType; } }

        public AlphaBlendType AlphaBlendType { get { return alphaBlendType; } }

        public int DrawOrder { get { return -1; } }

        public virtual void Draw()
        {
            // Draws the settings quad with the current world matrix; Bomb overrides this to draw
            // its model instead.
            screen.GetBatch(drawType).AddGeometry(Settings.Quad.Verts, Settings.Quad.Texture, MatrixWorld);
        }
    }
}
