/*
 * "Please Wait" overlay shown over the screen beneath. It builds a text object and a pulsing
 * sprite in code rather than from a settings file. The caller sets Message before activation, and
 * OnActivate copies it into the text, replacing the default wording.
 */
using System;
using Arands.Core;
using Arands.GameState;
using Microsoft.Xna.Framework;

namespace Throng
{
    public class WaitingScreen : GameScreen
    {
        public string Message;

        private Component2DSprite spriteObj;
        private Component2DText textObj;

        public WaitingScreen()
        {
            PassDraw = true;
            PassUpdate = false;
        }

        public override void Initialize()
        {
            this.PassDraw = true;
            this.PassUpdate = false;

            this.textObj = AddText("UI\\ScottsFont", "Please Wait...", Color.White,
                new Vector2(0.1f), //size
                new Vector2(-0.1f, 0.05f), //pos
                true); //centered

            this.spriteObj = AddSprite(@"enemies/alienPickup_hit",
                new Vector2(0.08095238f, 0.1f), //size
                new Vector2(-0.18f, 0.05f), //pos
                new Vector2(0.5f), //origin
                true); //centered

            base.Initialize();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.textObj.Text = Message;
        }

        public override void Update()
        {
            // |TimeTotal mod 2 - 1| swings between 1 and 0 and back every 2 seconds, so the scale
            // pulses between 2 and 1. For example, t=0.5 gives 0.5, which gives scale 1.5.
            this.spriteObj.Scale = Vector2.Lerp(Vector2.One, new Vector2(2), (float)Math.Abs(Engine.Instance.TimeTotal % 2 - 1));

            base.Update();
        }
    }
}
