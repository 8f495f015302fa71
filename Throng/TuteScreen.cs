/*
 * Tutorial overlay drawn over the running level. On each activation a head sprite and an overlay
 * panel slide in, and then the text fades in. Each TuteState then waits for the first player to do
 * something: move for 5 seconds, fire 20 rounds, switch to bombs, drop 3 bombs, or wait out 10
 * seconds. When the step is done, the screen deactivates over 0.6 seconds. It then opens
 * nextScreen or, if there is none, runs a fade that advances CurrentLevelId and returns to level
 * select. Progress pauses while the player is missing or dead.
 */
using Arands.GameState;
using Microsoft.Xna.Framework;
using Arands.Core;

namespace Throng
{
    public class TuteScreen : GameScreen
    {
        ScreenState screenState;

        TuteState tuteState;

        PlayingScreen level;

        string nextScreen;

        float screenTimer;

        float activeTime;

        /// <summary>
        /// AmmoInitial values captured on activation. Progress is measured as the drop from these
        /// values.
        /// </summary>
        int initialAmmo,
            initialBombs;

        BallsPlayer player;

        Component2DSprite overlay;
        Component2DSprite head;
        Component2DText text;

        Vector2 overlayPos;
        Vector2 overlayStart;

        Vector2 headPos;
        Vector2 headStart;

        public TuteScreen(string objectSettingsFile, TuteState state, string screenNameNext)
        {
            nextScreen = screenNameNext;
            tuteState = state;

            ObjectSettingsFile = objectSettingsFile;

            PassUpdate = true;
            PassDraw = true;

            this.minAspectRatio = 1.6666666f;
        }

        public override void Initialize()
        {
            base.Initialize();

            // get ui objects to manipulate
            this.overlay = Get<Component2DSprite>("Overlay");
            this.head = Get<Component2DSprite>("Head");
            this.text = Get<Component2DText>("Text");

            // cache initial positions
            this.overlayPos = this.overlay.Offset;
            // overlayStart is one overlay height below its resting offset. The head starts at x =
            // -width/2 at its resting height.
            this.overlayStart = new Vector2(overlayPos.X, overlayPos.Y + this.overlay.DestRect.Height);

            this.headPos = this.head.Offset;
            this.headStart = new Vector2(-this.head.DestRect.Width / 2, this.headPos.Y);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.activeTime = 0;
            this.screenTimer = 0;
            this.level = Engine.Instance.GameScreens.GetScreen<PlayingScreen>();

            this.screenState = ScreenState.In;
            this.head.Offset = this.headStart;
            this.overlay.Offset = this.overlayStart;
            this.text.Alpha = 0;

            // Only the first player's weapons are reset and tracked.
            if (level.Players.Count > 0)
            {
                player = (level.Players[0] as BallsPlayer);

                // save player ammo
                this.initialAmmo = player.GetWeapon<GunWeapon>().Settings.AmmoInitial;
                // Gun ammo is refilled so the Shoot step counts its 20 rounds from a full
                // magazine.
                player.GetWeapon<GunWeapon>().Ammo = this.initialAmmo;
                BombWeapon bombWeapon = player.GetWeapon<BombWeapon>();
                this.initialBombs = bombWeapon.Settings.AmmoInitial;

                // Move empties the bombs and SwitchToBomb refills them. The other states leave
                // bomb ammo unchanged.
                if (this.tuteState == TuteState.Move)
                    // disable bombs
                    bombWeapon.Ammo = 0;
                else if (this.tuteState == TuteState.SwitchToBomb)
                    // enable bombs
                    bombWeapon.Ammo = this.initialBombs;
            }
        }

        public override void Update()
        {
            base.Update();

            // activeTime keeps advancing while the player is dead, so time spent dead also counts
            // toward the 0.6-second intro.
            this.activeTime += Engine.Instance.TimeDelta;

            // stop updating tute while player is dead
            if (player == null || !player.IsAlive) return;

            switch (this.screenState)
            {
                case ScreenState.In:
                    // activeTime from 0 to 0.6 seconds is mapped to an amount from 0 to 1. For
                    // example, 0.3 seconds gives amount 0.5.
                    if (this.activeTime < 0.6f)
                        this.TransitionComponents(this.activeTime / 0.6f);
                    else
                        this.screenState = ScreenState.On;
                    break;
                case ScreenState.On:

                    UpdateTutorialStates();

                    break;
                case ScreenState.Out:
                    this.TransitionComponents(this.deactivateTime / 0.6f);
                    break;
            }
        }

        void UpdateTutorialStates()
        {
            switch (this.tuteState)
            {
                case TuteState.Move:

                    // The timer grows only on frames where speed exceeds 1, so the 5 seconds are a
                    // total of moving time, not one continuous run.
                    if (this.player.Velocity.Length() > 1)
                    {
                        this.screenTimer += Engine.Instance.TimeDelta;

                        if (this.screenTimer > 5)
                            this.NextTuteScreen();
                    }

                    break;
                case TuteState.Shoot:

                    // Progress counts rounds spent since activation: 20 fewer than AmmoInitial.
                    if (this.initialAmmo - this.player.GetWeapon<GunWeapon>().Ammo >= 20)
                        this.NextTuteScreen();

                    break;
                case TuteState.SwitchToBomb:

                    if (this.player.CurrentWeapon is BombWeapon)
                        this.NextTuteScreen();

                    break;
                case TuteState.ShootBomb:

                    // After three bombs the bomb ammo is refilled before the step ends.
                    if (this.initialBombs - this.player.GetWeapon<BombWeapon>().Ammo >= 3)
                    {
                        this.player.GetWeapon<BombWeapon>().Ammo = this.player.GetWeapon<BombWeapon>().Settings.AmmoInitial;
                        this.NextTuteScreen();
                   }

                    break;
                case TuteState.EndTute:

                    this.screenTimer += Engine.Instance.TimeDelta;

                    if (this.screenTimer > 10)
                        this.NextTuteScreen();

                    break;
            }
        }

        /// <summary>
        /// Amounts below 0.6 slide the panels, eased over amount/0.6. Amounts from 0.6 to 1 fade
        /// the text in. For example, 0.8 gives (0.8-0.6)/0.4 = 0.5, SmoothStep yields 127.5, and
        /// the byte cast gives alpha 127. Above 1 the text is fully opaque.
        /// </summary>
        void TransitionComponents(float amount)
        {
            if (amount < 0.6f)
            {
                this.overlay.Offset = Vector2.Lerp(this.overlayStart, this.overlayPos,
                    MathHelper.SmoothStep(0, 1, amount / 0.6f));
                this.head.Offset = Vector2.Lerp(this.headStart, this.headPos,
                    MathHelper.SmoothStep(0, 1, amount / 0.6f));
            }
            else if (amount <= 1.0f)
            {
                this.text.Alpha = (byte)MathHelper.SmoothStep(0, 255, (amount - 0.6f) / 0.4f);
            }
            else
            {
                this.text.Alpha = 255;
            }
        }

        /// <summary>
        /// Starts a 0.6-second deactivation and switches to the Out phase, so Update keeps calling
        /// TransitionComponents while the screen leaves.
        /// </summary>
        public void NextTuteScreen()
        {
            this.Deactivate(0.6f);

            this.screenState = ScreenState.Out;
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            
            //if passed a screenname for the next screen, activate it
            if (!string.IsNullOrEmpty(this.nextScreen))
                Engine.Instance.GameScreens[nextScreen].Activate(1);
            else
            {
                // The fade screen is shared, so its end target and end action are cleared. Its
                // middle action then advances the level, removes the current level, and opens
                // level select with the help screen on top.
                var fadeScreen =
                    Engine.Instance.GameScreens.GetScreen<FadeScreen>();

                fadeScreen.ScreenToFadeTo = null;
                fadeScreen.ActionToRunAtEnd = null;
                fadeScreen.ActionToRunAtMiddle = () =>
                {
                    GameSettings.Instance.CurrentLevelId++;

                    Engine.Instance.GameScreens.GetScreen<LevelScreen>().RemoveLevel();
                    Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();
                    Engine.Instance.GameScreens.GetScreen<HelpScreenWp7>().Activate(1);
                };

                fadeScreen.Activate();
            }
        }

        private enum ScreenState
        {
            In,
            On,
            Out
        }
    }
}
