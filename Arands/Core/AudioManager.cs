/*
 * Plays named sound effects and looping background songs through the XNA/MonoGame audio classes.
 * Effects are loaded once, with a fixed loop flag, volume, pitch and instance cap, into a table
 * keyed by name. Each Play creates a new SoundEffectInstance, tracks it in that effect's Playing
 * list and returns it wrapped in a Cue. Songs are kept only as content paths and loaded when
 * played, at the per-call volume times the global song volume. Pause records the instances it
 * pauses so that Resume restarts only those, and Update prunes stopped instances every frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Arands.Core
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate,
    }

    /// <summary>
    /// Handle to one playing sound; an empty handle (unknown sound) reports stopped.
    /// </summary>
    public class Cue
    {
        internal SoundEffectInstance Instance;

        public bool IsPlaying
        {
            get { return Instance != null && Instance.State == SoundState.Playing; }
        }

        public bool IsStopped
        {
            get { return Instance == null || Instance.State == SoundState.Stopped; }
        }

        public void Stop(AudioStopOptions options)
        {
            // Stop(true) halts the instance at once, while Stop(false) lets it end as authored.
            if (Instance != null)
                Instance.Stop(options == AudioStopOptions.Immediate);
        }
    }

    /// <summary>
    /// Sound effects by name and MediaPlayer songs by the index they were added at.
    /// Preloading may run on a loader thread while the game loop plays sounds.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// Holds the per-name settings plus the live instances started from them; Playing is in
        /// start order, so index 0 is the oldest instance.
        /// </summary>
        class Effect
        {
            public SoundEffect Sound;
            public bool Loop;
            public float Volume, Pitch;
            public int MaxInstances;
            public List<SoundEffectInstance> Playing = new List<SoundEffectInstance>();
        }

        readonly Dictionary<string, Effect> effects = new Dictionary<string, Effect>();
        readonly List<string> songPaths = new List<string>();
        readonly List<SoundEffectInstance> paused = new List<SoundEffectInstance>();
        int currentSong = -1;
        /// <summary>
        /// songVolume comes from the last PlaySong call and songsVolume is the global setting; both
        /// start at 1, so songs begin at full volume.
        /// </summary>
        float songVolume = 1, songsVolume = 1;
        bool songsPaused;

        public void PreloadSoundEffect(string name, string path)
        {
            // Defaults are volume 1, pitch 0 and maxInstances 0, which means no limit.
            PreloadSoundEffect(name, path, false, 1, 0, 0);
        }

        public void PreloadSoundEffect(string name, string path, bool loop)
        {
            PreloadSoundEffect(name, path, loop, 1, 0, 0);
        }

        public void PreloadSoundEffect(string name, string path, bool loop, int maxInstances)
        {
            PreloadSoundEffect(name, path, loop, 1, 0, maxInstances);
        }

        /// <summary>maxInstances 0 means no limit; past the limit the oldest instance is stopped.</summary>
        public void PreloadSoundEffect(string name, string path, bool loop, float volume, float pitch, int maxInstances)
        {
            // The content load runs outside the lock, so a slow load does not block Find; only the
            // table write is locked. Preloading an existing name again replaces its entry, and
            // instances already playing from the old entry are no longer seen by Stop, Pause or
            // Update.
            Effect effect = new Effect
            {
                Sound = Engine.Instance.Content.Load<SoundEffect>(path),
                Loop = loop,
                Volume = volume,
                Pitch = pitch,
                MaxInstances = maxInstances,
            };
            lock (effects)
                effects[name] = effect;
        }

        public void AddMediaPlayerSong(string name, string path)
        {
            lock (songPaths)
                songPaths.Add(path);
        }

        public Cue Play(string name)
        {
            Effect effect = Find(name);
            // Uses the effect's own loop flag; for an unknown name the effect is null and an empty
            // Cue comes back.
            return Play(effect, effect != null && effect.Loop);
        }

        public Cue Play(string name, bool loop)
        {
            return Play(Find(name), loop);
        }

        Effect Find(string name)
        {
            Effect effect = null;
            if (name != null)
                lock (effects)
                    effects.TryGetValue(name, out effect);
            return effect;
        }

        Cue Play(Effect effect, bool loop)
        {
            Cue cue = new Cue();
            if (effect == null)
                return cue;
            // Pruning first means the cap counts only instances that are playing or paused. With a
            // cap of 2, if A has stopped and B is playing, A is dropped and B keeps playing; if
            // both are playing, A is stopped and dropped.
            effect.Playing.RemoveAll(i => i.State == SoundState.Stopped);
            if (effect.MaxInstances > 0 && effect.Playing.Count >= effect.MaxInstances)
            {
                effect.Playing[0].Stop();
                effect.Playing.RemoveAt(0);
            }
            // A fresh instance per call lets the same sound overlap with itself, up to the cap.
            SoundEffectInstance instance = effect.Sound.CreateInstance();
            instance.IsLooped = loop;
            instance.Volume = effect.Volume;
            instance.Pitch = effect.Pitch;
            instance.Play();
            effect.Playing.Add(instance);
            cue.Instance = instance;
            return cue;
        }

        /// <summary>Plays song number songIndex (order of AddMediaPlayerSong), looping, at volume x the song volume.</summary>
        public void PlaySong(int songIndex, float volume)
        {
            string path;
            // songIndex is the position in add order; an out-of-range index throws before any
            // state changes.
            lock (songPaths)
                path = songPaths[songIndex];
            currentSong = songIndex;
            songVolume = volume;
            songsPaused = false;
            // Volume is applied before Play so the song starts at the right level.
            MediaPlayer.IsRepeating = true;
            ApplySongVolume();
            MediaPlayer.Play(Engine.Instance.Content.Load<Song>(path));
        }

        public bool IsSongPlaying(int id)
        {
            // A paused song still counts as playing, since only the Stopped state is excluded.
            return currentSong == id && MediaPlayer.State != MediaState.Stopped;
        }

        public void SetVolumeFX(float v)
        {
            // MasterVolume is global and scales every effect instance on top of that effect's own
            // volume.
            SoundEffect.MasterVolume = v;
        }

        public void SetVolumeSongs(float v)
        {
            songsVolume = v;
            ApplySongVolume();
        }

        void ApplySongVolume()
        {
            // For example, PlaySong at 0.8 with a songs volume of 0.5 gives 0.4; products above 1
            // are clamped to 1.
            MediaPlayer.Volume = System.Math.Clamp(songVolume * songsVolume, 0, 1);
        }

        /// <summary>Pauses the playing sound effects, and the song too when pauseSongs is set.</summary>
        public void Pause(bool pauseSongs)
        {
            // Only instances playing at this moment are recorded, so a second Pause adds nothing.
            lock (effects)
                foreach (Effect effect in effects.Values)
                    foreach (SoundEffectInstance instance in effect.Playing)
                        if (instance.State == SoundState.Playing)
                        {
                            instance.Pause();
                            paused.Add(instance);
                        }
            if (pauseSongs && MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Pause();
                songsPaused = true;
            }
        }

        public void Resume()
        {
            // The Paused check skips any instance that was stopped in the meantime.
            foreach (SoundEffectInstance instance in paused)
                if (instance.State == SoundState.Paused)
                    instance.Resume();
            paused.Clear();
            // The song resumes only if Pause paused it.
            if (songsPaused)
            {
                MediaPlayer.Resume();
                songsPaused = false;
            }
        }

        /// <summary>Stops every sound effect, and the song too when stopSongs is set.</summary>
        public void Stop(AudioStopOptions options, bool stopSongs)
        {
            lock (effects)
                foreach (Effect effect in effects.Values)
                {
                    foreach (SoundEffectInstance instance in effect.Playing)
                        instance.Stop(options == AudioStopOptions.Immediate);
                    effect.Playing.Clear();
                }
            // Clearing the paused list keeps a later Resume from touching stopped instances.
            paused.Clear();
            if (stopSongs)
            {
                // A currentSong of -1 makes IsSongPlaying false for every id; without stopSongs,
                // the song and songsPaused are left as they are.
                MediaPlayer.Stop();
                currentSong = -1;
            }
        }

        /// <summary>Called every frame: drops finished sound instances.</summary>
        public void Update()
        {
            // Keeps the Playing lists from growing with finished one-shot instances between Play
            // calls.
            lock (effects)
                foreach (Effect effect in effects.Values)
                    effect.Playing.RemoveAll(i => i.State == SoundState.Stopped);
        }
    }
}
