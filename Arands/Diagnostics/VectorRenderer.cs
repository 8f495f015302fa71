/*
 * Draws debug line lists at once, using a lazily created vertex-coloured BasicEffect and the
 * engine camera's view and projection. DrawLine and DrawBoundingBox fill one shared scratch vertex
 * array and pass it to DrawLineSegments, so calls must not overlap across threads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Arands.Core;

namespace Arands.Diagnostics
{
    /// <summary>Something that can draw its diagnostic shapes (with VectorRenderer).</summary>
    public interface IDiagnosticsProvider
    {
    }

    /// <summary>A diagnostics provider whose points an editor can move.</summary>
    public interface IEditableDiagnosticsProvider : IDiagnosticsProvider
    {
    }

    /// <summary>Draws debug lines in world space at once, with the engine camera.</summary>
    public static class VectorRenderer
    {
        static BasicEffect effect;
        static readonly VertexPositionColor[] box = new VertexPositionColor[8];

        public static void DrawLineSegments(VertexPositionColor[] verts, int count)
        {
            GraphicsDevice device = Engine.Instance.Device;
            // The effect is rebuilt whenever the device differs, so it always belongs to the
            // current device.
            if (effect == null || effect.GraphicsDevice != device)
                effect = new BasicEffect(device) { VertexColorEnabled = true };
            effect.View = Engine.Instance.Camera.View;
            effect.Projection = Engine.Instance.Camera.Projection;
            // World is never set and stays identity, so vertices are taken as world positions.
            effect.CurrentTechnique.Passes[0].Apply();
            // count is the number of lines, not vertices: a LineList reads 2 * count vertices.
            device.DrawUserPrimitives(PrimitiveType.LineList, verts, 0, count);
        }

        public static void DrawLine(Vector3 a, Vector3 b, Color c)
        {
            box[0] = new VertexPositionColor(a, c);
            box[1] = new VertexPositionColor(b, c);
            DrawLineSegments(box, 1);
        }

        public static void DrawBoundingBox(Vector2 min, Vector2 max, float z)
        {
            // The corners go around the rectangle: min, then (max.X, min.Y), then max, then
            // (min.X, max.Y).
            Vector3[] corners = { new Vector3(min, z), new Vector3(max.X, min.Y, z), new Vector3(max, z), new Vector3(min.X, max.Y, z) };
            for (int i = 0; i < 4; i++)
            {
                box[i * 2] = new VertexPositionColor(corners[i], Color.White);
                // (i + 1) % 4 closes the outline: the fourth segment joins corner 3 back to corner
                // 0.
                box[i * 2 + 1] = new VertexPositionColor(corners[(i + 1) % 4], Color.White);
            }
            DrawLineSegments(box, 4);
        }
    }
}
