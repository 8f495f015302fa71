using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Arands.Core
{
    public delegate void SimpleAction();

    public static class XmlSerializerUtil
    {
        /// <summary>Reads a title-relative XML file; throws when it is missing or invalid.</summary>
        public static T Load<T>(string file)
        {
            using (Stream stream = TitleContainer.OpenStream(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }

    public static class SpriteSheetUtils
    {
        /// <summary>
        /// UV rectangle (left, top, right, bottom in 0..1) of a named sprite. The sheet definition
        /// is a Dictionary&lt;string, Rectangle&gt; of pixel rectangles on the sheet texture.
        /// </summary>
        public static Vector4 GetUVRect(ContentManager content, string sheetTexture, string sheetDefinition, string spriteName)
        {
            Texture2D texture = content.Load<Texture2D>(sheetTexture);
            Rectangle r = content.Load<Dictionary<string, Rectangle>>(sheetDefinition)[spriteName];
            return new Vector4((float)r.Left / texture.Width, (float)r.Top / texture.Height,
                (float)r.Right / texture.Width, (float)r.Bottom / texture.Height);
        }
    }

    public static class TextUtils
    {
        /// <summary>The text with each character the font cannot draw replaced.</summary>
        public static string GetSupportedString(SpriteFont font, string text, char replacement)
        {
            StringBuilder builder = new StringBuilder(text);
            for (int i = 0; i < builder.Length; i++)
                if (builder[i] != '\n' && !font.Characters.Contains(builder[i]))
                    builder[i] = replacement;
            return builder.ToString();
        }
    }

    public static class ColourUtils
    {
        /// <summary>Colour from hue, saturation, value and alpha, all 0..1.</summary>
        public static Color ColorHSV(float h, float s, float v, float a)
        {
            float sector = (h - (float)Math.Floor(h)) * 6;
            int i = (int)sector % 6;
            float f = sector - (int)sector;
            float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, a);
                case 1: return new Color(q, v, p, a);
                case 2: return new Color(p, v, t, a);
                case 3: return new Color(p, q, v, a);
                case 4: return new Color(t, p, v, a);
                default: return new Color(v, p, q, a);
            }
        }
    }

    public static class VectorUtils
    {
        public static Vector2 AsVec2(this Vector3 v)
        {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>Angle in radians, anticlockwise from +X.</summary>
        public static float GetRotationAngle(Vector2 v)
        {
            return (float)Math.Atan2(v.Y, v.X);
        }

        public static Vector2 GetDirectionFromAngle(float angle)
        {
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>The part of v along the unit vector.</summary>
        public static void ProjectVectorOnUnit2D(ref Vector2 v, ref Vector2 unit, out Vector2 result)
        {
            result = unit * Vector2.Dot(v, unit);
        }

        /// <summary>
        /// The vector given in the basis of the unit vector: v.X along unit, v.Y along unit turned
        /// a quarter anticlockwise.
        /// </summary>
        public static Vector2 VectorToUnitBasis(ref Vector2 unit, ref Vector2 v)
        {
            return unit * v.X + new Vector2(-unit.Y, unit.X) * v.Y;
        }

        /// <summary>
        /// From screen-height units with the origin at the screen centre (y = 0.5 is the bottom
        /// edge) to pixels from the top left.
        /// </summary>
        public static Vector2 ToScreenPixelSpace(Vector2 v)
        {
            int width = Engine.Instance.ScreenWidth, height = Engine.Instance.ScreenHeight;
            return new Vector2(width * 0.5f + v.X * height, height * 0.5f + v.Y * height);
        }
    }
}
