using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Arands.Core
{
    /// <summary>
    /// How an anim runs. Stop holds the current frame. Play and Once run forward and Rewind runs
    /// backward, each stopping at the end. Loop runs forward and Reverse backward, and at an end
    /// they follow the anim's LoopMode.
    /// </summary>
    public enum AnimPlayMode
    {
        Stop,
        Play,
        Once,
        Rewind,
        Loop,
        Reverse,
    }

    /// <summary>At an end, Loop wraps round to the other end and Reverse turns back.</summary>
    public enum AnimLoopMode
    {
        Loop,
        Reverse,
    }

    /// <summary>A timed set of channels that pose a character's bones.</summary>
    public class Anim
    {
        public float Duration;
        /// <summary>The mode Play starts the anim in.</summary>
        [ContentSerializer(Optional = true)]
        public AnimPlayMode StartMode = AnimPlayMode.Loop;
        [ContentSerializer(Optional = true)]
        public AnimLoopMode LoopMode;
        [ContentSerializer(Optional = true)]
        public float Speed = 1;
        public List<AnimationChannel> Channels = new List<AnimationChannel>();

        [ContentSerializerIgnore]
        public string Name;
        [ContentSerializerIgnore]
        public float Time;
        [ContentSerializerIgnore]
        public AnimPlayMode PlayMode;

        /// <summary>Starts from the beginning (the end for a backward StartMode) in StartMode.</summary>
        public void Play()
        {
            PlayMode = StartMode;
            Time = PlayMode == AnimPlayMode.Rewind || PlayMode == AnimPlayMode.Reverse ? Duration : 0;
        }

        /// <summary>Runs backward from the end to the beginning.</summary>
        public void Rewind()
        {
            PlayMode = AnimPlayMode.Rewind;
            Time = Duration;
        }

        public void Pause()
        {
            PlayMode = AnimPlayMode.Stop;
        }

        public void Update(float dt)
        {
            if (PlayMode == AnimPlayMode.Stop)
                return;
            bool back = PlayMode == AnimPlayMode.Rewind || PlayMode == AnimPlayMode.Reverse;
            Time += (back ? -dt : dt) * Speed;
            if (Time >= 0 && Time <= Duration)
                return;
            if (PlayMode != AnimPlayMode.Loop && PlayMode != AnimPlayMode.Reverse)
                PlayMode = AnimPlayMode.Stop;
            else if (LoopMode == AnimLoopMode.Reverse)
            {
                Time = back ? -Time : 2 * Duration - Time;
                PlayMode = back ? AnimPlayMode.Loop : AnimPlayMode.Reverse;
            }
            else
                Time += back ? Duration : -Duration;
            Time = MathHelper.Clamp(Time, 0, Duration);
        }

        public T GetChannel<T>(CharacterBone bone) where T : AnimationChannel
        {
            foreach (AnimationChannel c in Channels)
            {
                T t = c as T;
                if (t != null && c.BoneIndex == bone.Index)
                    return t;
            }
            return null;
        }

        /// <summary>Sets the bones from the enabled channels at the current time.</summary>
        public void Apply(List<CharacterBone> bones)
        {
            foreach (AnimationChannel c in Channels)
                if (!c.IsDisabled)
                    c.Apply(bones[c.BoneIndex], Time);
        }
    }

    /// <summary>Animates one property of one bone.</summary>
    public abstract class AnimationChannel
    {
        public int BoneIndex;

        /// <summary>A disabled channel leaves its bone property to the game's code.</summary>
        [ContentSerializerIgnore]
        public bool IsDisabled;

        public abstract void Apply(CharacterBone bone, float time);
    }

    /// <summary>Key values at key times (ascending), interpolated linearly between keys.</summary>
    public abstract class AnimationChannel<T> : AnimationChannel
    {
        public List<float> Times = new List<float>();
        public List<T> Values = new List<T>();

        public IEnumerable<float> Keys
        {
            get { return Times; }
        }

        public T this[float keyTime]
        {
            get { return Values[Times.IndexOf(keyTime)]; }
            set { Values[Times.IndexOf(keyTime)] = value; }
        }

        public override void Apply(CharacterBone bone, float time)
        {
            int i = Times.Count - 1;
            while (i > 0 && Times[i] > time)
                i--;
            T value = Values[i];
            if (i + 1 < Times.Count && time > Times[i])
                value = Lerp(value, Values[i + 1], (time - Times[i]) / (Times[i + 1] - Times[i]));
            Set(bone, value);
        }

        protected abstract T Lerp(T a, T b, float amount);

        protected abstract void Set(CharacterBone bone, T value);
    }

    public class AnimationChannelTint : AnimationChannel<Color>
    {
        protected override Color Lerp(Color a, Color b, float amount)
        {
            return Color.Lerp(a, b, amount);
        }

        protected override void Set(CharacterBone bone, Color value)
        {
            bone.Tint = value;
        }
    }

    public class AnimationChannelScale : AnimationChannel<Vector2>
    {
        protected override Vector2 Lerp(Vector2 a, Vector2 b, float amount)
        {
            return Vector2.Lerp(a, b, amount);
        }

        protected override void Set(CharacterBone bone, Vector2 value)
        {
            bone.Scale = value;
        }
    }

    public class AnimationChannelRotation : AnimationChannel<float>
    {
        protected override float Lerp(float a, float b, float amount)
        {
            return MathHelper.Lerp(a, b, amount);
        }

        protected override void Set(CharacterBone bone, float value)
        {
            bone.RotRadians = value;
        }
    }
}
