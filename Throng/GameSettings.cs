/*
 * Holds the global game state. GameSettings is a process-wide singleton: the first instance
 * constructed becomes Instance. It carries the mode, the selected players, and the camera, option
 * and graphics settings. GameStatus holds profile and level progress and has its own binary
 * format. In that format Read must consume fields in exactly the order Write emits them, including
 * blocks of random padding integers that are written and then discarded. Profile lookups create
 * missing profiles on demand. Level unlock and purchase checks all index the Campaign entry of
 * LevelLists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using System;
using Arands.Core;
using System.IO;

namespace Throng
{
    /// <summary>
    /// Describes how one named animation is played: both modes default to Reverse, playback
    /// restarts on enter, and speed defaults to 1.
    /// </summary>
    public class AnimPlaySettings
    {
        public string AnimName;

        public AnimPlayMode AnimPlayMode = AnimPlayMode.Reverse;
        public AnimLoopMode AnimLoopMode = AnimLoopMode.Reverse;

        public bool ResetOnEnter = true;

        public float Speed = 1f;
    }

    /// <summary>
    /// Player-facing options. Sound and music levels start at 10, and vibration and hiding the
    /// health and ammo hud are on by default.
    /// </summary>
    public class GameOptions
    {
        public int Version = 1;

        /// <summary>
        /// Does controller vibrate.
        /// </summary>
        public bool VibrationEnabled = true;

        /// <summary>
        /// Hide the health and ammo hud in classic mode
        /// </summary>
        public bool HideHealthAndAmmo = true;

        public int SfxLevel = 10;
        public int MusicLevel = 10;
        public bool Auto_Change_Weapon;
        public bool AutoFire;

        public TouchStickStyle ControlStyleLeft;
        public TouchStickStyle ControlStyleRight;
    }

    /// <summary>
    /// Contains the global game state including the state of the player profiles.
    /// </summary>
    [XmlRoot("GameSettings")]
    public class GameSettings
    {
        /// <summary>
        /// Set only by the first GameSettings constructed. ContentSerializerIgnore keeps this
        /// static out of content serialization.
        /// </summary>
        [ContentSerializerIgnore]
        public static GameSettings Instance;

        public GameStatus Status;

        // the optimal id number of the level we're going to load
        // will automate progression for framework ( aka LevelX/LevelSettingsX )
        public int CurrentLevelId;
        public int CurrentLevelIdDM;

        public bool IsNetworkMatch;

        public bool IsRecordingMode;

        /// <summary>
        /// If true, hudupdate won't ever be called.
        /// </summary>
        public bool HideHud;

        public bool NoBloom;

        public ThrongGameMode Mode = ThrongGameMode.Campaign;
        public DeathMatchScenarioType DeathMatchScenario = DeathMatchScenarioType.Rounds;

        //for playerproperties
        public List<PlayerInstanceSettings> Players = new List<PlayerInstanceSettings>();

        public CameraSettings Camera = new CameraSettings();

        public GameOptions Options = new GameOptions();

        public GraphicsSettings Graphics = new GraphicsSettings();

        public bool IsHosting = true;

        /// <summary>
        /// Later instances leave Instance pointing at the first one, so constructing another
        /// GameSettings does not replace the global.
        /// </summary>
        public GameSettings()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Joins the player names as "A, B &amp; C". With no players it falls back to profile 0's
        /// name, and GetPlayerProfile creates that profile if Profiles is empty.
        /// </summary>
        public string GetPlayerNames()
        {
            // no players selected, return player1 profile name
            if (Players.Count == 0)
                return Status.GetDefaultProfile().Name;

            // return single player name
            if (Players.Count == 1)
                return Players[0].PlayerName;

            // return multiple player names seperated by commas
            string names = "";

            for (int i = 0; i < Players.Count; i++)
            {
                names += Players[i].PlayerName;

                // Trace for three players A, B, C: i=0 is below Count-2 (1), so ", " is added. i=1
                // equals Count-2, so " & " is added. i=2 adds nothing. The result is "A, B & C".
                if (i < Players.Count - 2)
                    names += ", ";
                else if (i == Players.Count - 2)
                    names += " & ";
            }

            return names;
        }
    }

    /// <summary>
    /// Contains the state of the player profiles. e.g. currently selected player. also the states of all profiles.
    /// </summary>
    public class GameStatus
    {
        public int Version = 1;
        /// <summary>
        /// Initialised from the static DFV when the object is constructed. Read later overwrites it
        /// with the stored value.
        /// </summary>
        public bool FV = DFV;

        /// <summary>
        /// Excluded from content serialization, but Read and Write still include it in the binary
        /// format.
        /// </summary>
        [ContentSerializerIgnore]
        public SerializableDictionary<ThrongGameMode, List<LevelStatus>> LevelLists;

        public List<PlayerProfile> Profiles = new List<PlayerProfile>();
        int currentProfileId;

        public int DeathMatchRounds = 5;
        public int DeathMatchTimeLimit = 3;
        public int DeathMatchKillLimit = 5;

        public bool IsFirstLoad = true;

        public bool HasEnteredName;

        public InProgressLevelState InProgressLevel;
        /// <summary>
        /// A single shared generator supplies the padding counts and values in Write.
        /// </summary>
        private static Random rnd = new Random();
        public static bool DFV = false;

        /// <summary>
        /// Mirrors Write field for field. Reading any field out of order shifts every later value.
        /// Each nullable block (LevelLists, Profiles, InProgressLevel) is preceded by a presence
        /// flag.
        /// </summary>
        public void Read(BinaryReader r)
        {
            //consume
            Version = r.ReadInt32();
            // Padding block: a count followed by that many integers, all discarded.
            int junk = r.ReadInt32();
            for (int i = 0; i < junk; i++)
                r.ReadInt32();

            FV = r.ReadBoolean();

            //consume
            junk = r.ReadInt32();
            for (int i = 0; i < junk; i++)
                r.ReadInt32();

            // Presence flag. When it is false, LevelLists is set to null rather than left with its
            // previous contents.
            if (r.ReadBoolean())
            {
                LevelLists = new SerializableDictionary<ThrongGameMode, List<LevelStatus>>();

                int dict_count = r.ReadInt32();

                for (int i = 0; i < dict_count; i++)
                {
                    ThrongGameMode gameMode = (ThrongGameMode)r.ReadInt32();
                    int count = r.ReadInt32();
                    List<LevelStatus> levels = new List<LevelStatus>(count);

                    for (int j = 0; j < count; j++)
                    {
                        LevelStatus level = new LevelStatus();
                        level.Read(r);
                        levels.Add(level);
                    }

                    // Assigned through the indexer, so a game mode that appears twice keeps the
                    // later list.
                    LevelLists[gameMode] = levels;
                }
            }
            else
                LevelLists = null;


            // When the flag is false, Profiles becomes null rather than an empty list.
            if (r.ReadBoolean())
            {
                int prof_count = r.ReadInt32();

                Profiles = new List<PlayerProfile>(prof_count);

                for (int i = 0; i < prof_count; i++)
                {
                    PlayerProfile profile = new PlayerProfile();
                    profile.Read(r);
                    Profiles.Add(profile);
                }
            }
            else
                Profiles = null;


            currentProfileId = r.ReadInt32();

            DeathMatchRounds = r.ReadInt32();
            DeathMatchTimeLimit = r.ReadInt32();
            DeathMatchKillLimit = r.ReadInt32();

            HasEnteredName = r.ReadBoolean();

            IsFirstLoad = r.ReadBoolean();

            if (r.ReadBoolean())
            {
                InProgressLevel = new InProgressLevelState();
                InProgressLevel.Read(r);
            }
            else
                this.InProgressLevel = null;
        }
        /// <summary>
        /// Writes a padding block of 1 to 4 integers, because Next's upper bound is exclusive. For
        /// example, junk=3 writes the count and then three random ints. Two saves of the same state
        /// therefore produce different bytes.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(Version);
            //consume
            int junk = rnd.Next(1,5);
            w.Write(junk);
            for (int i = 0; i < junk; i++)
                w.Write(rnd.Next());

            w.Write(FV);

            //consume
            junk = rnd.Next(1,5);
            w.Write(junk);
            for (int i = 0; i < junk; i++)
                w.Write(rnd.Next());

            // Presence flags let Read tell a null collection from an empty one.
            w.Write(LevelLists != null);

            if (LevelLists != null)
            {
                w.Write(LevelLists.Count);

                foreach (var levels in LevelLists)
                {
                    w.Write((int)levels.Key);
                    w.Write(levels.Value.Count);

                    foreach (LevelStatus level in levels.Value)
                    {
                        level.Write(w);
                    }
                }
            }

            w.Write(Profiles != null);

            if (Profiles != null)
            {
                w.Write(Profiles.Count);

                foreach (PlayerProfile profile in Profiles)
                {
                    profile.Write(w);
                }
            }

            w.Write(currentProfileId);

            w.Write(DeathMatchRounds);
            w.Write(DeathMatchTimeLimit);
            w.Write(DeathMatchKillLimit);

            w.Write(HasEnteredName);

            w.Write(IsFirstLoad);

            w.Write(InProgressLevel != null);
            if (InProgressLevel != null)
                InProgressLevel.Write(w);
        }

        /// <summary>
        /// Returns profile 0. If the list is empty, a randomly named profile is created first.
        /// </summary>
        public PlayerProfile GetDefaultProfile()
        {
            return GetPlayerProfile(0);
        }

        // returns the profile id from name, prod new profile if needbe
        public int GetPlayerProfileId(string name)
        {
            // find profile with name
            for(int i =0; i< Profiles.Count;i++)
            {
                if (Profiles[i].Name == name)
                    return i;
            }

            // cant find name, generate new profile
            PlayerProfile profile = new PlayerProfile();
            profile.Name = name;

            Profiles.Add(profile);

            return (Profiles.Count -1);
        }

        /// <summary>
        /// Fills any gap with randomly named profiles. With 1 profile and profileId 3, three
        /// profiles are added (indices 1 to 3) and index 3 is returned. For a negative id the loop
        /// does not run and the list indexer throws.
        /// </summary>
        public PlayerProfile GetPlayerProfile(int profileId)
        {
            while (profileId >= Profiles.Count)
            {
                // we're trying to get a profile with no reference, generate a profile
                PlayerProfile profile = new PlayerProfile();
                profile.Name = RandomNames.GetRandomName();

                Profiles.Add(profile);
            }


            return Profiles[profileId];
        }

        /// <summary>
        /// Works like GetPlayerProfileId but returns the profile itself, appending a new named
        /// profile when none matches.
        /// </summary>
        public PlayerProfile GetPlayerProfile(string name)
        {
            foreach (PlayerProfile profile in Profiles)
            {
                if (profile.Name == name)
                    return profile;
            }

            PlayerProfile prof = new PlayerProfile();
            prof.Name = name;
            Profiles.Add(prof);
            return prof;
        }

        /// <summary>
        /// Unlocks only the next Campaign level. It returns true only when that level exists and
        /// was still locked. With 10 levels and currentLevelId 9 there is no next level, so it
        /// returns false.
        /// </summary>
        public bool UnlockNextLevel(int currentLevelId)
        {
            List<LevelStatus> status = LevelLists[ThrongGameMode.Campaign];

            bool unlocked = false;

            if (currentLevelId < (status.Count - 1) && !status[currentLevelId + 1].Unlocked)
            {
                status[currentLevelId + 1].Unlocked = true;
                OnLevelUnlocked(currentLevelId + 1);
                unlocked = true;
            }

            return unlocked;
        }

        void OnLevelUnlocked(int levelId)
        {
        }

        /// <summary>
        /// Returns false when currentLevelId is the last Campaign level or beyond.
        /// </summary>
        public bool IsNextLevelUnlocked(int currentLevelId)
        {
            List<LevelStatus> status = LevelLists[ThrongGameMode.Campaign];

            if (currentLevelId >= (status.Count - 1))
                return false;

            return status[currentLevelId + 1].Unlocked;
        }

        /// <summary>
        /// The next level is free when FV is set, or when its id (currentLevelId+1) is below
        /// FirstPaidLevelId. With fpl=5: current 3 gives true (level 4 is free), and current 4
        /// gives false. This requires a screen registered as "LevelSelect".
        /// </summary>
        public bool IsNextLevelPurchased(int currentLevelId)
        {
            int fpl = Engine.Instance.GameScreens.GetScreen<LevelSelectScreen>("LevelSelect").FirstPaidLevelId;
            return FV ||
                   (currentLevelId < (fpl - 1));
        }
    }

    /// <summary>
    /// Camera framing defaults: height 3 and follow speed 4. CopyFrom copies both fields from
    /// another instance.
    /// </summary>
    public class CameraSettings
    {
        public float Height = 3;
        public float FollowSpeed = 4;

        public void CopyFrom(CameraSettings cs)
        {
            Height = cs.Height;
            FollowSpeed = cs.FollowSpeed;
        }
    }
}
