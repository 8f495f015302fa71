/*
 * Full-screen viewer for the texture the caller places in ImageToView. ImageToView must be set
 * before activation, because OnActivate reads its size to choose the orientation. The close button
 * or the Cancel button returns to the previous screen.
 */
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    public class ViewImageScreen : GameScreen
    {
        /// <summary>
        /// Must be non-null when the screen activates, because its width and height are read there.
        /// </summary>
        public Texture2D ImageToView;

        public ViewImageScreen()
        {
        }

        public override void Initialize()
        {
            ObjectSettingsFile = "Screens/ViewImageScreen";

            base.Initialize();

            ClickableSprite btn = Get<ClickableSprite>("BtnClose");
            btn.ClickedAction = CloseClicked;
        }

        private void CloseClicked(Vector2 pos)
        {
            NavigateBack();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            Component2DSprite main = Get<Component2DSprite>("ImgMain");
            main.Texture = ImageToView;

            // Portrait images are rotated a quarter turn so they fill the landscape view; others
            // are shown upright.
            main.RotRadians = main.Texture.Width < main.Texture.Height ? -MathHelper.PiOver2 : 0;
        }

        public override void Update()
        {
            base.Update();

            // ButtonDownMapped fires while Cancel is held, not only on the frame it is first
            // pressed.
            if (Input.ButtonDownMapped(Input.ButtonID.Cancel))
            {
                NavigateBack();
            }
        }
    }
}
