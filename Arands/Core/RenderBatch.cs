using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    /// <summary>
    /// The render pass of a 3D drawable. Batches are drawn in this order, later ones over earlier
    /// ones; Hidden is not drawn. Opaque is the default value.
    /// </summary>
    public enum DrawType
    {
        Opaque,
        Floor,
        DrawEntities,
        Opaque2D,
        AdditiveHalf,
        Hidden,
    }

    public enum AlphaBlendType
    {
        None,
    }

    /// <summary>
    /// A component the screen draws with the 3D camera: Draw adds its geometry to the screen's
    /// batch for its DrawType.
    /// </summary>
    public interface IDrawable3D
    {
        Vector3 Position { get; }
        bool Visible { get; }
        DrawType DrawType { get; }
        void Draw();
    }

    /// <summary>
    /// Textured triangles (triangle lists) collected for one frame, grouped by texture. Vertices
    /// are moved into world space as they are added.
    /// </summary>
    public class RenderBatch
    {
        class Part
        {
            public VertexPositionColorTexture[] Verts = new VertexPositionColorTexture[96];
            public int Count;
        }

        static BasicEffect effect;
        static readonly VertexPositionColorTexture[] degenerate = new VertexPositionColorTexture[3];

        readonly Dictionary<Texture2D, Part> parts = new Dictionary<Texture2D, Part>();

        internal void Register(Texture2D texture)
        {
            if (!parts.ContainsKey(texture))
                parts[texture] = new Part();
        }

        public void AddGeometry(VertexPositionColorTexture[] verts, Texture2D tex, Matrix world)
        {
            AddGeometry(verts, tex, world, 0, verts.Length);
        }

        public void AddGeometry(VertexPositionColorTexture[] verts, Texture2D tex, Matrix world, int start, int count)
        {
            Part p;
            if (!parts.TryGetValue(tex, out p))
                parts[tex] = p = new Part();
            if (p.Count + count > p.Verts.Length)
                Array.Resize(ref p.Verts, Math.Max(p.Verts.Length * 2, p.Count + count));
            for (int i = 0; i < count; i++)
            {
                VertexPositionColorTexture v = verts[start + i];
                Vector3.Transform(ref v.Position, ref world, out v.Position);
                p.Verts[p.Count++] = v;
            }
        }

        /// <summary>Binds each registered texture once with an empty draw, so first use costs nothing later.</summary>
        public void WarmUp()
        {
            GraphicsDevice device = Engine.Instance.Device;
            BasicEffect e = Effect(device);
            foreach (Texture2D texture in parts.Keys)
            {
                e.Texture = texture;
                e.CurrentTechnique.Passes[0].Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleList, degenerate, 0, 1);
            }
        }

        static BasicEffect Effect(GraphicsDevice device)
        {
            if (effect == null || effect.GraphicsDevice != device)
                effect = new BasicEffect(device) { TextureEnabled = true, VertexColorEnabled = true };
            return effect;
        }

        /// <summary>Draws and empties the batches (indexed by DrawType) with the engine camera.</summary>
        internal static void RenderAll(RenderBatch[] batches)
        {
            GraphicsDevice device = Engine.Instance.Device;
            BasicEffect e = Effect(device);
            e.World = Matrix.Identity;
            e.View = Engine.Instance.Camera.View;
            e.Projection = Engine.Instance.Camera.Projection;
            device.DepthStencilState = DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearClamp;
            for (int i = 0; i < batches.Length; i++)
            {
                if (batches[i] == null)
                    continue;
                bool additive = i == (int)DrawType.AdditiveHalf;
                device.BlendState = additive ? BlendState.Additive : BlendState.NonPremultiplied;
                e.Alpha = additive ? 0.5f : 1f;
                foreach (KeyValuePair<Texture2D, Part> kv in batches[i].parts)
                {
                    Part p = kv.Value;
                    if (p.Count > 0 && i != (int)DrawType.Hidden)
                    {
                        e.Texture = kv.Key;
                        e.CurrentTechnique.Passes[0].Apply();
                        device.DrawUserPrimitives(PrimitiveType.TriangleList, p.Verts, 0, p.Count / 3);
                    }
                    p.Count = 0;
                }
            }
        }
    }

    /// <summary>A grid of screen-space vertices that distortions pull on.</summary>
    public class GridVertexPositionColorTexture
    {
        public VertexPositionColorTexture[] Vertices = new VertexPositionColorTexture[0];

        /// <summary>Moves vertices towards pos (away for a negative amount), less the further they are.</summary>
        public void ApplyPinch(Vector2 pos, float amount)
        {
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vector2 d = pos - new Vector2(Vertices[i].Position.X, Vertices[i].Position.Y);
                float distance = d.Length();
                if (distance > 0)
                    Vertices[i].Position += new Vector3(d * (amount / (distance + Math.Abs(amount) + 1f)), 0);
            }
        }
    }

    /// <summary>Bloom post-process parameters and the presets levels switch between.</summary>
    public class BloomSettings
    {
        public float BloomThreshold, BlurAmount, BloomIntensity, BaseIntensity;

        /// <summary>0: play; 1: dimmed behind an overlay.</summary>
        public static BloomSettings[] PresetSettings = new[]
        {
            new BloomSettings { BloomThreshold = 0.3f, BlurAmount = 3f, BloomIntensity = 1f, BaseIntensity = 1f },
            new BloomSettings { BloomThreshold = 0f, BlurAmount = 6f, BloomIntensity = 0.5f, BaseIntensity = 0.4f },
        };

        public void SetFrom(BloomSettings s)
        {
            BloomThreshold = s.BloomThreshold;
            BlurAmount = s.BlurAmount;
            BloomIntensity = s.BloomIntensity;
            BaseIntensity = s.BaseIntensity;
        }

        public void SetLerping(BloomSettings a, BloomSettings b, float amount)
        {
            BloomThreshold = MathHelper.Lerp(a.BloomThreshold, b.BloomThreshold, amount);
            BlurAmount = MathHelper.Lerp(a.BlurAmount, b.BlurAmount, amount);
            BloomIntensity = MathHelper.Lerp(a.BloomIntensity, b.BloomIntensity, amount);
            BaseIntensity = MathHelper.Lerp(a.BaseIntensity, b.BaseIntensity, amount);
        }
    }
}
