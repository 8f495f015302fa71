using System.Collections.Generic;
using Arands.Core;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Throng
{
    public class PlatformSettings : ComponentSettings, IEditablePath2D
    {
        public PlatformSettings()
        {
            ClassName = "Throng.PlatformGroup";
        }

        /// <summary>
        /// Float settings for model to render optionally, default
        /// ctor values if no file present.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public ModelSettings ModelSettings;

        /// <summary>
        /// The platform collision parameters pipe file, which stores
        /// the rectangles on a texture when converting taken from a vector image.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public string CollisionsFile = "";

        /// <summary>
        /// A platform consists of a polygon of vertices.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public List<Vector2[]> Vertices = new List<Vector2[]>();

        public override void Read(ContentReader input)
        {
            base.Read(input);
            ModelSettings = input.ReadObject<ModelSettings>();
            // A nullable read can replace the empty-string default with null.
            CollisionsFile = input.ReadStringNullable();
            // Each polygon is stored as its own array of Vector2, so a platform may hold several
            // polygons.
            Vertices = input.ReadList<Vector2[]>(ReadVerticesArray);
        }

        private Vector2[] ReadVerticesArray(ContentReader input)
        {
            return input.ReadArray<Vector2>(ReadVertex);
        }

        private Vector2 ReadVertex(ContentReader input)
        {
            return input.ReadVector2();
        }

        [ContentSerializerIgnore]
        public List<Vector2> EditableVerts
        {
            // Only the first polygon is exposed; with no polygons this returns null, and the
            // returned list is a copy so edits do not change Vertices until assigned back.
            get
            {
                if (Vertices.Count == 0) return null;

                // Cannot handle multiple polygons here!
                return new List<Vector2>(Vertices[0]);
            }
            // Writing replaces or creates only the first polygon; a null value throws on ToArray
            // and later polygons are left untouched.
            set
            {
                // Assume 1st polygon only
                if (Vertices.Count == 0)
                {
                    Vertices.Add(value.ToArray());
                }
                else
                {
                    Vertices[0] = value.ToArray();
                }
            }
        }
    }

    public class PlatformSettingsReader : ContentTypeReader<PlatformSettings>
    {
        protected override PlatformSettings Read(ContentReader input, PlatformSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new PlatformSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
