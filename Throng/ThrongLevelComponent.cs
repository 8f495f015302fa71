/*
 * A base component that caches its parent screen as a LevelScreen for subclasses to use.
 */
using Arands.Core;
using Arands.GameState;

namespace Throng
{
    public class ThrongLevelComponent : Component
    {
        protected internal LevelScreen screen;

        public LevelScreen Screen
        {
            get
            {
                // The lazy lookup uses "as", so it yields null for another screen type. Initialize
                // and OnActivate cast directly and throw instead.
                if (screen == null)
                    screen = ParentScreen as LevelScreen;

                return screen;
            }
            set
            {
                screen = value;
                ParentScreen = value;
            }
        }

        public override void Initialize()
        {
            // Set before base.Initialize, so subclasses that call base.Initialize first can use
            // screen afterwards.
            screen = (LevelScreen)ParentScreen;
            base.Initialize();
        }

        protected override void OnActivate(GameScreen parentScreen)
        {
            screen = (LevelScreen)parentScreen;
            base.OnActivate(parentScreen);
        }
    }
}
