using System;
using System.Collections.Generic;
using Arands.GameState;
using Arands.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Arands.Core
{
    /// <summary>
    /// A 2D skeletal character: bones (each listed after its parent), textured quads bound to
    /// bones, named anims and optional physics settings. Loaded from content; Initialize prepares it.
    /// </summary>
    public class Character
    {
        public List<CharacterBone> Bones = new List<CharacterBone>();
        public List<TexturedQuad> Quads = new List<TexturedQuad>();
        public Dictionary<string, Anim> Anims = new Dictionary<string, Anim>();
        [ContentSerializer(Optional = true)]
        public PhysicsObjectSettings PhysicsSettings;

        [ContentSerializerIgnore]
        public string ContentPath;
        [ContentSerializerIgnore]
        public GameScreen ParentScreen;
        [ContentSerializerIgnore]
        public Matrix MatrixWorld = Matrix.Identity;
        /// <summary>Mirrors the character left to right (about its vertical axis), keeping the sense of bone rotations.</summary>
        [ContentSerializerIgnore]
        public bool FlipVertically;
        [ContentSerializerIgnore]
        public Matrix[] AbsoluteTransforms = new Matrix[0];

        Anim currentAnim;

        /// <summary>The anim applied to the bones each Update; setting another one stops the previous one.</summary>
        [ContentSerializerIgnore]
        public Anim CurrentAnim
        {
            get { return currentAnim; }
            set
            {
                if (currentAnim != null && currentAnim != value)
                    currentAnim.Pause();
                currentAnim = value;
            }
        }

        public void Initialize()
        {
            for (int i = 0; i < Bones.Count; i++)
                Bones[i].Index = i;
            foreach (TexturedQuad quad in Quads)
                quad.Initialize();
            foreach (KeyValuePair<string, Anim> anim in Anims)
                anim.Value.Name = anim.Key;
            AbsoluteTransforms = new Matrix[Bones.Count];
            ApplyTints();
        }

        public CharacterBone FindBone(string name)
        {
            return Bones.Find(b => b.Name == name);
        }

        public void SetAnim(string name)
        {
            CurrentAnim = Anims[name];
        }

        public void RegisterTextures(DrawType t)
        {
            foreach (TexturedQuad quad in Quads)
                ParentScreen.RegisterTexture(t, quad.Texture);
        }

        /// <summary>
        /// Advances the current anim and any other anim still playing (drawn over it, like a flash)
        /// by the frame time and poses the bones with them.
        /// </summary>
        public void Update()
        {
            float dt = Engine.Instance.TimeDelta;
            if (currentAnim != null)
            {
                currentAnim.Update(dt);
                currentAnim.Apply(Bones);
            }
            foreach (Anim anim in Anims.Values)
            {
                if (anim != currentAnim && anim.PlayMode != AnimPlayMode.Stop)
                {
                    anim.Update(dt);
                    anim.Apply(Bones);
                }
            }
            ApplyTints();
        }

        /// <summary>
        /// Fills one world matrix per bone: a bone's pivot, scale, rotation and offset, then its
        /// parent's transform (MatrixWorld for a root). A TransformOverride replaces the chain up to
        /// its bone. Flipped, pivots and offsets are mirrored and each quad is mirrored in its bone.
        /// </summary>
        public void CopyAbsoluteTransformsTo(Matrix[] transforms)
        {
            float fx = FlipVertically ? -1 : 1;
            for (int i = 0; i < Bones.Count; i++)
            {
                CharacterBone b = Bones[i];
                if (b.TransformOverride != null)
                    transforms[i] = b.TransformOverride();
                else
                    transforms[i] = Matrix.CreateTranslation(-b.Pivot.X * fx, -b.Pivot.Y, 0) * Matrix.CreateScale(b.Scale.X, b.Scale.Y, 1)
                        * Matrix.CreateRotationZ(b.RotRadians) * Matrix.CreateTranslation(b.Offset.X * fx, b.Offset.Y, 0)
                        * (b.Parent < 0 ? MatrixWorld : transforms[b.Parent]);
            }
            if (FlipVertically)
            {
                Matrix mirror = Matrix.CreateScale(-1, 1, 1);
                for (int i = 0; i < Bones.Count; i++)
                    transforms[i] = mirror * transforms[i];
            }
        }

        void ApplyTints()
        {
            foreach (TexturedQuad quad in Quads)
                quad.SetColor(Bones[quad.BoneIndex].Tint);
        }
    }

    public class CharacterBone
    {
        public string Name;
        /// <summary>Index of the parent bone, -1 for a root.</summary>
        [ContentSerializer(Optional = true)]
        public int Parent = -1;
        /// <summary>Offset: where the pivot sits in the parent bone's space. Pivot: the point of this bone's own space it turns and scales about.</summary>
        [ContentSerializer(Optional = true)]
        public Vector2 Offset, Pivot, Scale = Vector2.One;
        [ContentSerializer(Optional = true)]
        public float RotRadians;
        [ContentSerializer(Optional = true)]
        public Color Tint = Color.White;

        [ContentSerializerIgnore]
        public int Index;
        /// <summary>When set, gives the bone's world matrix instead of the animated pose (e.g. a physics body's).</summary>
        [ContentSerializerIgnore]
        public Func<Matrix> TransformOverride;

        public float Rotation
        {
            set { RotRadians = value; }
        }
    }
}
