/*
 * Implements a throwable timed bomb built on the pooled projectile. The holder carries it at a
 * secondary attach point until Throw adds its body to physics and registers it as a decoy.
 * LightFuse starts a countdown whose beeps are scheduled on level time. Update follows either the
 * holder or the physics body, plays any beeps that are due, and calls Explode when the countdown
 * passes zero; Explode deals blast damage through the screen and deactivates the bomb. Drawing
 * uses a separately loaded character model posed with per-bone transforms, and OnActivate resets
 * the fuse, flags and idle animation each time the bomb is reused.
 */
using System;
using Microsoft.Xna.Framework;
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public sealed class Bomb : Projectile, IProjectile, IDecoyPlayer
    {
        public BombSettings Settings;
        private Character charBomb;
        ComponentParticleEmitter distortEmitter;

        /// <summary>
        /// Beep moments in seconds, measured from when a full-length fuse would have been lit; they
        /// ascend, which the beep loop in Update relies on.
        /// </summary>
        private double[] beepOffsets = new double[]
	    {0.3333333333333333, 1.0, 1.5, 1.8333333333333333, 2.1666666666666665, 2.4166666666666665, 2.5833333333333335, 2.75, 2.9166666666666665};
        /// <summary>
        /// Absolute level times for each beep, filled by LightFuse; it has the same length as
        /// beepOffsets.
        /// </summary>
        private double[] beepTimes = new double[9];
        public Cue LoopingCue;

        /// <summary>
        /// Index of the next beep to consider; Update advances it past every beep time already
        /// reached.
        /// </summary>
        private int beepIndex;
        /// <summary>
        /// Remaining fuse seconds; it stays negative until LightFuse sets it, and Update only ticks
        /// while it is above zero.
        /// </summary>
        private float countdown;
        public float CountdownTimer
        {
            get { return countdown; }
            set
            {
                countdown = value;
            }
        }
        public bool Exploded;
        /// <summary>
        /// Per-bone absolute transforms for drawing; Draw resizes the array to the model's bone
        /// count.
        /// </summary>
        public Matrix[] AbsoluteTransforms = new Matrix[2];
        public bool Thrown;

        public Bomb()
            : base()
        {
        }

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);

            // The base call has already checked this object as ProjectileSettings and stored it in
            // its own Settings; this field holds the same object typed as BombSettings, and the
            // check below throws if it is not one.
            Settings = settings as BombSettings;
            if (Settings == null)
            {
                throw new ArgumentOutOfRangeException("ApplySettings parameter has incorrect component settings type. Needed "
                    + typeof(BombSettings).Name + ", got " + settings.GetType().Name);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Reads Settings, so ApplySettings must run first; the model's textures are registered
            // for this component's draw type.
            charBomb = Engine.Instance.Content.LoadFromData<Character>(Settings.CharFile, true);
            charBomb.ParentScreen = ParentScreen;
            charBomb.ContentPath = Settings.CharFile;
            charBomb.Initialize();
            charBomb.RegisterTextures(this.DrawType);
            distortEmitter = null;
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            base.OnActivate(parentScreen);
            // A negative countdown keeps Update from ticking the fuse until LightFuse is called;
            // doExplosion is reset here because OnDeactivate clears it.
            countdown = -1.0f;
            doExplosion = true;
            Exploded = false;
            Thrown = false;

            charBomb.SetAnim("Idle");
            charBomb.CurrentAnim.PlayMode = AnimPlayMode.Loop;
            charBomb.CurrentAnim.Time = 0.0f;
        }

        public void LightFuse(float fuseTime)
        {
            // fuseTime can be shorter than the full fuse, for a fuse that is already burning.
            // Example: FuseTime 3 and fuseTime 2 give timeElapsed 1, so beep i lands at now - 1 +
            // beepOffsets[i]; the first beep, at now - 0.667, is already past, the second, at
            // exactly now, is not, and beepIndex is left at 0.
            float timeElapsed = Settings.FuseTime - fuseTime;

            beepIndex = 0;
            double t = Screen.TotalTimeInLevel;
            for (int i = 0; i < beepOffsets.Length; i++)
            {
                beepTimes[i] = t - timeElapsed + beepOffsets[i];
                // beepIndex ends at the last index whose time is already past, or at 0 if none is.
                if (beepTimes[i] < Screen.TotalTimeInLevel)
                    beepIndex = i;
            }
            countdown = fuseTime;
            // Snaps the position to the physics body before the trail emitters are placed there.
            Position = new Vector3(body.Position, Position.Z);
            charBomb.CurrentAnim.Play();

            foreach (ComponentParticleEmitter emitter in TrailEmitters)
            {
                emitter.Position = position;
                emitter.EmitEnabled = true;
                emitter.Activate(Manager.Holder.Screen);
            }
        }

        public void Throw(Vector2 impulse)
        {
            // The body joins the simulation only here; until then the bomb is carried and has no
            // physics presence.
            Screen.PhysicsSim2D.Add(body);
            Screen.PhysicsSim2D.Add(geom);

            Thrown = true;
            // While registered, DecoyPosition exposes the body position; Explode and OnDeactivate
            // remove it again.
            Screen.Decoys.Add(this);
            body.ApplyImpulse(ref impulse);
            // Lowers the very large inertia set in Projectile.Initialize so the angular impulse,
            // uniform in [-0.2, 0.2), actually spins the bomb.
            body.MomentOfInertia = 0.1f;
            body.ApplyAngularImpulse((float)Screen.Rand.NextDouble() * 0.4f - 0.2f);
        }

        public void Explode()
        {
            Exploded = true;
            if (distortEmitter != null)
            {
                distortEmitter.Position = new Vector3(body.Position, 0.0f);
                distortEmitter.Activate(null);
                distortEmitter.EmitBurstTime = 0.5f;
                distortEmitter.Deactivate(1.1f);
                Screen.AddParticleDistorter(distortEmitter);
            }
            Screen.Decoys.Remove(this);
            Screen.VisiblePoints.Add(new LevelScreen.VisiblePoint(body.Position, Screen.TotalTimeInLevel + 2.0));

            float dealtDmg = Settings.Damage;
            if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
            {
                // Death-match mode reduces bomb damage to 65%.
                dealtDmg *= 0.65f;
            }

            // DoExplosion returns how many targets were hit; the hit stats rise by one per
            // explosion, however many targets it caught.
            int numHit = Screen.DoExplosion(Manager.Holder, Manager.WeaponId, body.Position, Settings.BlastRadius, dealtDmg, Settings.ExplodeSound, true,false);

            if(numHit > 0)
            {
                Manager.Holder.Stats.AllWeapons.Hits++;
                Manager.Holder.Stats.Weapons[Manager.WeaponId].Hits++;
            }

            // Explode can run on an already inactive bomb, so deactivation is only requested while
            // it is active.
            if(IsActivated)
                Deactivate();
        }

        protected override void OnDeactivate()
        {
            // Cleared before the base call so Projectile.OnDeactivate never launches its explode
            // emitters for a bomb, whatever its settings.
            doExplosion = false;
            if (LoopingCue != null && LoopingCue.IsPlaying)
            {
                LoopingCue.Stop(AudioStopOptions.Immediate);
                LoopingCue = null;
            }
            Screen.Decoys.Remove(this);
            base.OnDeactivate();
        }

        public override void Update()
        {
            // A thrown bomb follows its physics body; a carried one sits at the holder's secondary
            // attach point, turned a quarter turn.
            if (Thrown)
            {
                this.Position = new Vector3(body.Position, Position.Z);
                this.Rotation = new Vector3(0f, 0f, body.TotalRotation);
            }
            else
            {
                this.Position = new Vector3(Manager.Holder.AttachPosSecondary, Position.Z);
                this.Rotation = new Vector3(0f, 0f, MathHelper.PiOver2);
            }

            charBomb.Update();

            if (countdown > 0f)
            {
                foreach (ComponentParticleEmitter emitter in TrailEmitters)
                {
                    emitter.Position = this.position;
                }

                // Plays every beep whose time has passed, so a long frame can sound several at
                // once; because beepTimes ascend, the loop can stop at the first future one.
                while (beepIndex < beepTimes.Length && Screen.TotalTimeInLevel > beepTimes[beepIndex])
                {
                    Engine.Instance.Audio.Play(Settings.BeepSound);
                    beepIndex++;
                }

                countdown -= Engine.Instance.TimeDelta;
                // Explode runs once, because afterwards the countdown stays negative and this
                // block is skipped.
                if (countdown < 0f)
                {
                    Explode();
                    life = 0.25f;
                }
                else
                {
                    foreach (ComponentParticleEmitter emitter in TrailEmitters)
                    {
                        // The trails sit at a body-local point, offset slightly to one side and
                        // 1.2 radii out, so that point turns with the body.
                        emitter.Position = new Vector3(body.GetWorldPosition(new Vector2(Settings.Radius * -0.2f, Settings.Radius * 1.2f)), position.Z);
                    }
                }
            }            
        }

        public override void Draw()
        {
            // Repeats Update's placement so the model is drawn at the body's or holder's current
            // position.
            if (Thrown)
            {
                this.Position = new Vector3(body.Position, Position.Z);
                this.Rotation = new Vector3(0f, 0f, body.TotalRotation);
            }
            else
            {
                this.Position = new Vector3(Manager.Holder.AttachPosSecondary, Position.Z);
                this.Rotation = new Vector3(0f, 0f, MathHelper.PiOver2);
            }

            charBomb.MatrixWorld = this.MatrixWorld;
            // Reallocated only when the bone count differs, so steady-state drawing allocates
            // nothing.
            if (AbsoluteTransforms.Length != charBomb.Bones.Count)
                AbsoluteTransforms = new Matrix[charBomb.Bones.Count];

            charBomb.CopyAbsoluteTransformsTo(AbsoluteTransforms);

            foreach (TexturedQuad quad in charBomb.Quads)
            {
                // Each quad is drawn with the absolute transform of the bone it is bound to.
                screen.GetBatch(drawType).AddGeometry(quad.Verts, quad.Texture, AbsoluteTransforms[quad.BoneIndex], 0, quad.Verts.Length);
            }
        }

        public Vector2 DecoyPosition
        {
            get { return body.Position; }
        }

    }
}
