/*
 * Wraps one credits entry, text or sprite, and moves it vertically by a scroll offset from the
 * position captured at construction. The item is hidden while wholly outside the screen's height.
 * The top and bottom edges are also read at construction, so the item's layout must already be
 * final by then.
 */
using Arands.Core;
using Microsoft.Xna.Framework;

namespace Throng
{
    public class CreditsItem
    {
        public IDrawable2D Item;
        Vector2 initialPos;
        private float min;
        private float max;
        Component2DText textObj;
        Component2DSprite imageObj;
        public CreditsItem(IDrawable2D item)
        {
            this.Item = item;
            // Text moves through Position and sprites through Offset, so the wrapper keeps
            // whichever cast succeeds; for any other type it does nothing.
            textObj = item as Component2DText;
            if (textObj != null)
            {
                initialPos = textObj.Position;
                min = textObj.DestRect.Top;
                max = textObj.DestRect.Bottom;
            }
            else
            {
                imageObj = item as Component2DSprite;
                if (imageObj != null)
                {
                    initialPos = imageObj.Offset;
                    min = imageObj.DestRect.Top;
                    max = imageObj.DestRect.Bottom;
                }
            }
        }

        public void SetScreenOffset(float offset)
        {
            // Hidden when the top is below the screen or the bottom is above it, e.g. top 700 and
            // offset -100 on a 720-pixel screen gives 600, so the item shows.
            bool isOffscreen = (int)(min + offset) > Engine.Instance.ScreenHeight ||
                (int)(max + offset) < 0;

            if (textObj != null)
            {
                textObj.Visible = !isOffscreen;
                if (!isOffscreen)
                {
                    // The position is truncated to whole pixels.
                    textObj.Position = new Vector2((int)initialPos.X, (int)(initialPos.Y + offset));
                }
            }
            else if (imageObj != null)
            {
                imageObj.Visible = !isOffscreen;
                if (!isOffscreen)
                {
                    imageObj.Offset = new Vector2((int)initialPos.X, (int)(initialPos.Y + offset));
                }
            }
        }
    }
}
