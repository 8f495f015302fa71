/*
 * Serializes the game's settings types into compiled content for the content pipeline. Each writer
 * class handles one type and delegates to Layout methods. These methods follow the type hierarchy:
 * Weapon calls ProjectileManager, which calls Base, so derived types write their base fields
 * first. Strings that may be null go through StringNullable, and collections go through Items with
 * an Int32 count first. Nested content objects go through WriteObject, so each nested object is
 * written by the writer for its runtime type. The order and encoding of every field must match the
 * reader, or every later field is read at the wrong offset.
 */
using System;
using System.Collections.Generic;
using Arands.Core;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Throng;

namespace ThrongPipeline
{
    /// <summary>
    /// Base of the game's content writers. Each writer writes exactly what its reader reads, in
    /// the same order. The reader is the type's name plus "Reader" in the type's namespace, named
    /// in assembly ThrongContent, which the engine resolves to the game's assembly.
    /// </summary>
    public abstract class ThrongWriter<T> : ContentTypeWriter<T>
    {
        /// <summary>
        /// The result is a reader name that is resolved at load time. Renaming T or moving it to
        /// another namespace therefore breaks the loading of content that was already built.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return typeof(T).FullName + "Reader, ThrongContent";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            // The same full name is used for the runtime type, so the game's assembly must hold
            // the type under the same full name as at build time.
            return typeof(T).FullName + ", ThrongContent";
        }
    }

    /// <summary>The layouts that several readers share (their Read methods and base.Read calls).</summary>
    static class Layout
    {
        /// <summary>ContentReaderExtensions.ReadStringNullable: a Boolean (present), then the string.</summary>
        public static void StringNullable(ContentWriter output, string value)
        {
            // A null string writes only false, which is a single byte. The string "abc" writes
            // true and then the string itself.
            output.Write(value != null);
            if (value != null)
                output.Write(value);
        }

        /// <summary>ReadList and ReadArray: an Int32 count, then the items; a null collection is empty.</summary>
        public static void Items<TItem>(ContentWriter output, ICollection<TItem> items, Action<TItem> writeItem)
        {
            // A null collection and an empty one produce the same bytes, a count of 0 and nothing
            // after it, so the reader gets an empty collection rather than null. A list of three
            // items writes 3 and then the three items, each through writeItem.
            output.Write(items == null ? 0 : items.Count);
            if (items != null)
                foreach (TItem item in items)
                    writeItem(item);
        }

        /// <summary>A list whose items the reader reads with ReadObject.</summary>
        public static void Objects<TItem>(ContentWriter output, ICollection<TItem> items)
        {
            // WriteObject tags each item with its type, so an item may be null or of a derived
            // type.
            Items(output, items, item => output.WriteObject(item));
        }

        /// <summary>ComponentSettings.Read (ReadBase).</summary>
        public static void Base(ContentWriter output, ComponentSettings value)
        {
            // Name and ClassName may both be null, so each carries a presence flag.
            // ActivateByDefault is a plain Boolean.
            StringNullable(output, value.Name);
            StringNullable(output, value.ClassName);
            output.Write(value.ActivateByDefault);
        }

        public static void Projectile(ContentWriter output, ProjectileSettings value)
        {
            Base(output, value);
            StringNullable(output, value.CharacterFile);
            output.WriteObject(value.Quad);
            Objects(output, value.TrailEmitterFiles);
            Objects(output, value.ExplodeEmitterFiles);
            output.Write(value.Damage);
            output.Write(value.DamageDistanceFactor);
            output.Write(value.Radius);
            output.Write(value.NumVerts);
            output.Write(value.Mass);
            output.Write(value.MaxLife);
            output.Write(value.Explode);
            output.Write(value.CanBounce);
            output.Write(value.Bounciness);
            StringNullable(output, value.BounceSound);
            output.Write(value.Friction);
            output.Write(value.IgnoreGravity);
            output.Write(value.EnemyCollisions);
        }

        public static void Bomb(ContentWriter output, BombSettings value)
        {
            // The complete projectile layout comes first, and the bomb's own fields follow it.
            // MissileProjectileSettingsWriter then adds one more field after these.
            Projectile(output, value);
            // CharFile goes through plain Write with no presence flag, unlike CharacterFile in the
            // projectile part above.
            output.Write(value.CharFile);
            output.Write(value.BlastRadius);
            output.Write(value.BlastImpulse);
            output.Write(value.FuseTime);
            StringNullable(output, value.LoopingSound);
            StringNullable(output, value.ExplodeSound);
            StringNullable(output, value.BeepSound);
        }

        public static void ProjectileManager(ContentWriter output, ProjectileManagerSettings value)
        {
            Base(output, value);
            output.Write(value.TotalActiveCount);
            output.Write(value.FireInterval);
            output.Write(value.FireCount);
            output.Write(value.FireImpulse);
            // The nested settings are written through WriteObject, so a BombSettings stored here
            // is written with the full bomb layout and its type tag.
            output.WriteObject(value.ProjectileSettings);
        }

        public static void Weapon(ContentWriter output, WeaponSettings value)
        {
            // This is the ProjectileManager layout, which itself starts with Base, followed by the
            // weapon fields. Gun and bomb weapon writers both use it without adding anything.
            ProjectileManager(output, value);
            output.Write(value.AmmoInitial);
            output.Write(value.AmmoMax);
            StringNullable(output, value.IconFile);
            output.Write(value.IconUVRect);
            output.Write(value.IconScale);
            StringNullable(output, value.AnimName);
            // Enums are written as their UInt32 value, so reordering the members of an enum
            // changes the meaning of content that was already built.
            output.Write((uint)value.PickupType);
            output.Write(value.BarrelOffset);
            StringNullable(output, value.FiredSound);
            output.Write(value.ControllerFireThreshold);
        }

        /// <summary>EnemySettings.Read: MaxSpeedAbsolute is in it twice.</summary>
        public static void Enemy(ContentWriter output, EnemySettings value)
        {
            Base(output, value);
            output.Write(value.CharacterContent);
            output.Write(value.HitPointsMax);
            output.Write(value.PerPlayerExtraHP);
            output.Write(value.PlayerTouchDamage);
            output.Write(value.MaxSpeed);
            output.Write(value.MaxSpeedAbsolute);
            output.Write(value.MoveForce);
            output.Write((uint)value.BehaviourType);
            output.Write(value.SenseRange);
            // Each possible pickup is an enum value, written as a UInt32 after the Int32 count.
            Items(output, value.PossiblePickups, p => output.Write((uint)p));
            output.Write(value.PickupProbability);
            output.Write(value.MaxSpeedAbsolute);
            output.Write(value.ExtraPerPlayerPickupProbability);
            output.Write(value.DeathDebrisMaxInstances);
            StringNullable(output, value.DeathDebrisClassName);
            Objects(output, value.DeathDebris);
            StringNullable(output, value.AttackSound);
            StringNullable(output, value.HitSound);
            StringNullable(output, value.DeathSound1);
            StringNullable(output, value.DeathSound2);
            output.Write(value.Position);
        }

        public static void Sensor(ContentWriter output, SensorSettings value)
        {
            Base(output, value);
            // Each vertex goes through a direct typed Write with no type tag, so the reader must
            // read it with the matching typed read, not with ReadObject.
            Items(output, value.Vertices, v => output.Write(v));
            Objects(output, value.EnterCommands);
            output.Write(value.ActivateOnceOnly);
        }
    }

    [ContentTypeWriter]
    public class ComponentSettingsWriter : ThrongWriter<ComponentSettings>
    {
        /// <summary>
        /// This is the bare component layout: only the three Base fields. Every settings writer
        /// here except the waypoint, instance, wave, spawn-position, level and player writers also
        /// starts with these fields.
        /// </summary>
        protected override void Write(ContentWriter output, ComponentSettings value)
        {
            Layout.Base(output, value);
        }
    }

    [ContentTypeWriter]
    public class CrateSettingsWriter : ThrongWriter<CrateSettings>
    {
        protected override void Write(ContentWriter output, CrateSettings value)
        {
            Layout.Base(output, value);
            // Uses the same pickup encoding as enemies: an Int32 count, then one UInt32 for each
            // pickup type.
            Layout.Items(output, value.PossiblePickups, p => output.Write((uint)p));
            Layout.Objects(output, value.CrateDebris);
        }
    }

    [ContentTypeWriter]
    public class CrateSpawnerSettingsWriter : ThrongWriter<CrateSpawnerSettings>
    {
        protected override void Write(ContentWriter output, CrateSpawnerSettings value)
        {
            Layout.Base(output, value);
            Layout.Items(output, value.SpawnPositions, p => output.Write(p));
            output.Write(value.SpawnInterval);
            output.Write(value.CrateSettingsFile);
            output.Write(value.CrateCount);
            output.Write(value.PerCrateSpawnOffset);
        }
    }

    [ContentTypeWriter]
    public class ProjectileSettingsWriter : ThrongWriter<ProjectileSettings>
    {
        protected override void Write(ContentWriter output, ProjectileSettings value)
        {
            Layout.Projectile(output, value);
        }
    }

    [ContentTypeWriter]
    public class ShotgunProjectileSettingsWriter : ThrongWriter<ShotgunProjectileSettings>
    {
        protected override void Write(ContentWriter output, ShotgunProjectileSettings value)
        {
            // Writes nothing beyond the plain projectile layout.
            Layout.Projectile(output, value);
        }
    }

    [ContentTypeWriter]
    public class BombSettingsWriter : ThrongWriter<BombSettings>
    {
        protected override void Write(ContentWriter output, BombSettings value)
        {
            Layout.Bomb(output, value);
        }
    }

    [ContentTypeWriter]
    public class MissileProjectileSettingsWriter : ThrongWriter<MissileProjectileSettings>
    {
        protected override void Write(ContentWriter output, MissileProjectileSettings value)
        {
            Layout.Bomb(output, value);
            // ThrustForce is the only field added to the bomb layout, and it comes last.
            output.Write(value.ThrustForce);
        }
    }

    [ContentTypeWriter]
    public class GunWeaponSettingsWriter : ThrongWriter<GunWeaponSettings>
    {
        protected override void Write(ContentWriter output, GunWeaponSettings value)
        {
            Layout.Weapon(output, value);
        }
    }

    [ContentTypeWriter]
    public class BombWeaponSettingsWriter : ThrongWriter<BombWeaponSettings>
    {
        protected override void Write(ContentWriter output, BombWeaponSettings value)
        {
            Layout.Weapon(output, value);
        }
    }

    [ContentTypeWriter]
    public class EnemySettingsWriter : ThrongWriter<EnemySettings>
    {
        protected override void Write(ContentWriter output, EnemySettings value)
        {
            Layout.Enemy(output, value);
        }
    }

    [ContentTypeWriter]
    public class EnemyBallSettingsWriter : ThrongWriter<EnemyBallSettings>
    {
        protected override void Write(ContentWriter output, EnemyBallSettings value)
        {
            // Writes the same bytes as a plain enemy, with no extra fields.
            Layout.Enemy(output, value);
        }
    }

    [ContentTypeWriter]
    public class EnemyBulletSettingsWriter : ThrongWriter<EnemyBulletSettings>
    {
        protected override void Write(ContentWriter output, EnemyBulletSettings value)
        {
            Layout.Base(output, value);
            output.Write((uint)value.BulletType);
            output.Write(value.CharName);
            output.Write(value.Damage);
            output.Write(value.MaxActive);
            output.Write(value.MaxLife);
            output.Write(value.CanBounce);
            Layout.StringNullable(output, value.TrailParticles);
        }
    }

    [ContentTypeWriter]
    public class EnemyWaypointWriter : ThrongWriter<EnemyWaypoint>
    {
        /// <summary>
        /// Waypoints have no Base prefix; the stream holds only the position and the radius.
        /// </summary>
        protected override void Write(ContentWriter output, EnemyWaypoint value)
        {
            output.Write(value.Pos);
            output.Write(value.Radius);
        }
    }

    [ContentTypeWriter]
    public class EnemyPathSettingsWriter : ThrongWriter<EnemyPathSettings>
    {
        protected override void Write(ContentWriter output, EnemyPathSettings value)
        {
            Layout.Base(output, value);
            output.Write(value.MaxConnectionLength);
            // Each waypoint goes through WriteObject, so it is written by EnemyWaypointWriter and
            // carries a type tag.
            Layout.Objects(output, value.Waypoints);
        }
    }

    [ContentTypeWriter]
    public class EnemySpawnZoneSettingsWriter : ThrongWriter<EnemySpawnZoneSettings>
    {
        protected override void Write(ContentWriter output, EnemySpawnZoneSettings value)
        {
            Layout.Base(output, value);
            output.Write(value.SpawnPeriod);
            output.Write(value.SpawnPeriodRoundReduction);
            output.Write(value.SpawnPeriodMinimum);
            output.Write(value.SpawnChance);
            output.Write(value.RecycleAliveEnemies);
            Layout.StringNullable(output, value.EntitySpawnType);
            output.Write(value.EnemyLimit);
            output.Write(value.EnabledByDefault);
            output.Write(value.DisableWithPlayer);
            output.Write(value.Min);
            output.Write(value.Max);
        }
    }

    [ContentTypeWriter]
    public class EnemyInstanceSettingsWriter : ThrongWriter<EnemyInstanceSettings>
    {
        protected override void Write(ContentWriter output, EnemyInstanceSettings value)
        {
            // There is no Base prefix here, and Name is the fourth field. Because it is written
            // through StringNullable, it may be null.
            output.Write(value.EnemySettingsPath);
            output.Write(value.TotalCount);
            output.Write((uint)value.Type);
            Layout.StringNullable(output, value.Name);
            output.Write(value.InitialPosition);
        }
    }

    [ContentTypeWriter]
    public class EnemyWaveWriter : ThrongWriter<EnemyWave>
    {
        protected override void Write(ContentWriter output, EnemyWave value)
        {
            output.Write(value.EnemiesTotal);
            output.Write(value.EnemiesIncrementPerWave);
            Layout.Objects(output, value.EnemiesToAdd);
            // Each entry goes through plain Write, with no type tag and no presence flag.
            Layout.Items(output, value.EntityTypesToDisable, s => output.Write(s));
            Layout.Objects(output, value.Commands);
        }
    }

    [ContentTypeWriter]
    public class PlayerSpawnPosWriter : ThrongWriter<PlayerSpawnPos>
    {
        protected override void Write(ContentWriter output, PlayerSpawnPos value)
        {
            output.Write(value.Position);
            output.Write(value.Direction);
        }
    }

    [ContentTypeWriter]
    public class LevelSettingsWriter : ThrongWriter<LevelSettings>
    {
        protected override void Write(ContentWriter output, LevelSettings value)
        {
            // Level settings have no Base prefix either; the order of these writes is the entire
            // contract with the reader.
            output.Write(value.Name);
            output.Write(value.SongId);
            output.Write(value.Gravity);
            output.Write(value.CullingEnabled);
            output.Write(value.CullBorder);
            output.Write(value.PlayerScreenRestrict);
            output.Write(value.ScreenDepthMin);
            output.Write(value.ScreenDepthMax);
            Layout.Objects(output, value.PlayerSpawns);
            Layout.Objects(output, value.Enemies);
            Layout.Objects(output, value.EnemyBullets);
            Layout.Objects(output, value.ObjectSettings);
            Layout.Objects(output, value.Pickups);
            output.Write(value.PickupListFile);
            Layout.Objects(output, value.Particles);
            // Each entry is written as its key followed by its wave, with the wave going through
            // WriteObject and so through EnemyWaveWriter. For example, two waves write 2, key1,
            // wave1, key2, wave2, in the order in which the collection enumerates them.
            Layout.Items(output, value.EnemyWaves, wave =>
            {
                output.Write(wave.Key);
                output.WriteObject(wave.Value);
            });
            output.Write(value.TargetRound);
            output.Write(value.LastRoundSongId);
            // Both of these go through WriteObject, so each may be null or of a derived type.
            output.WriteObject(value.PathSettings);
            output.WriteObject(value.Visibility);
        }
    }

    [ContentTypeWriter]
    public class ParticlesInLevelSettingsWriter : ThrongWriter<ParticlesInLevelSettings>
    {
        protected override void Write(ContentWriter output, ParticlesInLevelSettings value)
        {
            // ParticleEmitterSettings.Read, then this type's fields.
            Layout.Base(output, value);
            output.Write(value.ParticleFile);
            output.Write(value.Scale);
            output.Write(value.UseScaleAsRegion);
            output.Write((uint)value.ParticleType);
            output.Write(value.MaxAtOnce);
        }
    }

    [ContentTypeWriter]
    public class PickupSettingsWriter : ThrongWriter<PickupSettings>
    {
        protected override void Write(ContentWriter output, PickupSettings value)
        {
            Layout.Base(output, value);
            output.Write((uint)value.PickupType);
            Layout.StringNullable(output, value.CharFile);
            output.Write(value.Position);
            Layout.StringNullable(output, value.ItemFile);
            output.Write(value.Amount);
            output.Write(value.MaxAtOnce);
            output.Write(value.LastingTime);
            Layout.StringNullable(output, value.PickupSound);
            Layout.StringNullable(output, value.ParticleFile);
        }
    }

    [ContentTypeWriter]
    public class PlatformSettingsWriter : ThrongWriter<PlatformSettings>
    {
        protected override void Write(ContentWriter output, PlatformSettings value)
        {
            Layout.Base(output, value);
            output.WriteObject(value.ModelSettings);
            Layout.StringNullable(output, value.CollisionsFile);
            // Vertices is a list of polygons, so there are two levels of counts: the number of
            // polygons, then for each polygon its own vertex count and vertices. For example, a
            // triangle and a quad write 2, then 3 and three vertices, then 4 and four vertices.
            Layout.Items(output, value.Vertices, polygon => Layout.Items(output, polygon, v => output.Write(v)));
        }
    }

    [ContentTypeWriter]
    public class BallsPlayerSettingsWriter : ThrongWriter<BallsPlayerSettings>
    {
        protected override void Write(ContentWriter output, BallsPlayerSettings value)
        {
            // Player settings also have no Base prefix; the stream starts with HitPointsMax.
            output.Write(value.HitPointsMax);
            output.Write(value.MoveForce);
            output.Write(value.MaxSpeed);
            output.Write(value.AimSlowdownFactor);
            Layout.Items(output, value.Weapons, s => output.Write(s));
            Layout.Items(output, value.SpecialWeapons, s => output.Write(s));
        }
    }

    [ContentTypeWriter]
    public class SensorSettingsWriter : ThrongWriter<SensorSettings>
    {
        protected override void Write(ContentWriter output, SensorSettings value)
        {
            Layout.Sensor(output, value);
        }
    }

    [ContentTypeWriter]
    public class VisibilityZoneSettingsWriter : ThrongWriter<VisibilityZoneSettings>
    {
        protected override void Write(ContentWriter output, VisibilityZoneSettings value)
        {
            Layout.Base(output, value);
            // Each zone writes Min and then Max, with no flag of its own. For example, one zone
            // writes 1, then its Min and its Max.
            Layout.Items(output, value.Zones, zone =>
            {
                output.Write(zone.Min);
                output.Write(zone.Max);
            });
        }
    }
}
