using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    /// <summary>
    /// A textured rectangle in the XY plane, as two triangles; drawn through a screen's render
    /// batch with its bone's (or component's) world matrix.
    /// </summary>
    public class TexturedQuad
    {
        public string TextureName;
        /// <summary>The character bone it is drawn with.</summary>
        [ContentSerializer(Optional = true)]
        public int BoneIndex;
        /// <summary>Centre of the quad.</summary>
        [ContentSerializer(Optional = true)]
        public Vector3 Offset;
        [ContentSerializer(Optional = true)]
        public Vector2 Size = Vector2.One;
        /// <summary>Texture coordinates of the top-left (X, Y) and bottom-right (Z, W) corners.</summary>
        [ContentSerializer(Optional = true)]
        public Vector4 UVRect = new Vector4(0, 0, 1, 1);
        [ContentSerializer(Optional = true)]
        public Color Tint = Color.White;

        [ContentSerializerIgnore]
        public Texture2D Texture;
        [ContentSerializerIgnore]
        public VertexPositionColorTexture[] Verts;

        /// <summary>Loads the texture and builds the vertices; calling it again is harmless.</summary>
        public void Initialize()
        {
            Texture = Engine.Instance.Content.Load<Texture2D>(TextureName);
            Vector3 h = new Vector3(Size / 2, 0);
            Vector3 tl = Offset + new Vector3(-h.X, h.Y, 0), tr = Offset + h, bl = Offset - h, br = Offset + new Vector3(h.X, -h.Y, 0);
            Verts = new[]
            {
                new VertexPositionColorTexture(tl, Tint, new Vector2(UVRect.X, UVRect.Y)),
                new VertexPositionColorTexture(tr, Tint, new Vector2(UVRect.Z, UVRect.Y)),
                new VertexPositionColorTexture(bl, Tint, new Vector2(UVRect.X, UVRect.W)),
                new VertexPositionColorTexture(tr, Tint, new Vector2(UVRect.Z, UVRect.Y)),
                new VertexPositionColorTexture(br, Tint, new Vector2(UVRect.Z, UVRect.W)),
                new VertexPositionColorTexture(bl, Tint, new Vector2(UVRect.X, UVRect.W)),
            };
        }

        /// <summary>Colours the vertices: the quad's tint times the given colour.</summary>
        internal void SetColor(Color c)
        {
            Color v = new Color(Tint.ToVector4() * c.ToVector4());
            for (int i = 0; i < Verts.Length; i++)
                Verts[i].Color = v;
        }
    }
}
