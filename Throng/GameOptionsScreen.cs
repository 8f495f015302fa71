/*
 * Runs the options menu: music and effects volume as 0 to 10 bars, on/off toggles for automatic
 * weapon change and vibration, and a three-way style for each touch stick. Initialize loads the
 * layout from Screens/OptionsScreen and fills each item's value text from
 * GameSettings.Instance.Options. It also attaches change callbacks that write a setting and update
 * its display together. Update lets the player drag the two volume bars by following a touch that
 * started inside a bar's rectangle, and the Slide methods turn that touch's x position into a
 * level. Options are saved when the screen deactivates.
 */
using Arands.GameState;
using Microsoft.Xna.Framework;
using System;
using System.Text;
using Arands.Core;

namespace Throng
{
    public class GameOptionsScreen : MenuScreen
    {
        /// <summary>
        /// Indexed by volume level 0 to 10, so it must keep 11 entries. Entry n starts with n '['
        /// characters and fills the rest with ']'.
        /// </summary>
        private string[] volumeLevels = new string[] {
                @"]]]]]]]]]]",
                @"[]]]]]]]]]",
                @"[[]]]]]]]]",
                @"[[[]]]]]]]",
                @"[[[[]]]]]]",
                @"[[[[[]]]]]",
                @"[[[[[[]]]]",
                @"[[[[[[[]]]",
                @"[[[[[[[[]]",
                @"[[[[[[[[[]",
                @"[[[[[[[[[["
        };
        /// <summary>
        /// Pool of effect names. SlideSfxVolume plays a random one so the new effects volume can be
        /// heard.
        /// </summary>
        string[] sfxNames = new string[]{
            "attack_chomp",
            "ball_small_thud",
            "ball_small_splat",
            "shot",
            "menu_up_down",
            "menu_left_right",
            "enemy_ship_damage",
            "shot_multi",
            "bomb_bounce",
            "bomb_beep" };

        string[] controlStyleNames;
        string[] controlStyleDescriptions;
        
        Arands.Core.ClickableAnimatedText musicLevelText;
        Arands.Core.ClickableAnimatedText sfxLevelText;
        Arands.Core.ClickableAnimatedText controlStyleLeftText;
        Arands.Core.ClickableAnimatedText controlStyleRightText;
        Arands.Core.Component2DText controlStyleHelp;
        Arands.Core.Component2DSprite autoChangeTickSprite;
        Arands.Core.Component2DSprite vibrationTickSprite;
        /// <summary>
        /// Screen rectangles of the two volume bars, copied from the value texts' DestRect during
        /// Initialize and used to hit-test touches.
        /// </summary>
        Rectangle sfxRect;
        Rectangle musicRect;

        private Random rnd = new Random();
        /// <summary>
        /// Id of the touch currently dragging the music bar, or null when none is. Music is checked
        /// before effects, so at most one bar moves per frame.
        /// </summary>
        private int? touchIdMusicLevel;
        private int? touchIdSfxLevel;
        
        public GameOptionsScreen()
            : base()
        {
            PassUpdate = false;
            PassDraw = false;

            SfxItemChanged = "menu_up_down";
            SfxOptionChanged = "menu_left_right";
            SfxScreenForward = "menu_forward";
            SfxScreenBack = "menu_back";

            minAspectRatio = 5f / 3f;
        }
        
        public override void Initialize()
        {
            // The layout file is set before base.Initialize, and every Get and GetMenuItem lookup
            // below comes after it.
            ObjectSettingsFile = "Screens/OptionsScreen";
            base.Initialize();

            // Both arrays are indexed by a stick style cast to int. They need one entry per style,
            // three in total to match the % 3 in the style callbacks, in the same order as the
            // style values.
            controlStyleNames = new string[]{
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlFreeFloating"),
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlFloating"),
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlFixed") };

            controlStyleDescriptions = new string[]{
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlDescriptionFreeFloating"),
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlDescriptionFloating"),
                Arands.Core.Engine.Instance.Resources.GetString("OptionsControlDescriptionFixed") };

            Arands.Core.ClickableAnimatedText backButton = Get<Arands.Core.ClickableAnimatedText>("BackButton");
            backButton.ClickedAction = BackClicked;
            backButton.AnimationEnabled = false;
            backButton.ExtraClickBorder = 10;

            Item item;
            
            item = GetMenuItem("MenuItem0");
            item.HideUnselectedOption = false;
            musicLevelText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            musicLevelText.AnimationEnabled = false;            
            musicLevelText.AnimateWhenMouseDown = false;
            musicLevelText.DrawButtonBorder = false;
            // The stored level picks the text directly, so it must be 0 to 10 or the array lookup
            // throws.
            musicLevelText.Text = volumeLevels[GameSettings.Instance.Options.MusicLevel];
            // The rectangle is captured once here, so later touch hit-tests use the bar's position
            // as laid out at initialization.
            musicRect = musicLevelText.DestRect;

            item = GetMenuItem("MenuItem1");
            item.HideUnselectedOption = false;
            sfxLevelText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            sfxLevelText.AnimationEnabled = false;            
            sfxLevelText.AnimateWhenMouseDown = false;
            sfxLevelText.DrawButtonBorder = false;
            sfxLevelText.Text = volumeLevels[GameSettings.Instance.Options.SfxLevel];
            sfxRect = sfxLevelText.DestRect;

            item = GetMenuItem("MenuItem2");
            item.HideUnselectedOption = false;
            Arands.Core.ClickableAnimatedText autoTickText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            autoTickText.AnimationEnabled = false;            
            autoTickText.AnimateWhenMouseDown = false;            
            autoTickText.DrawButtonBorder = false;
            autoTickText.ExtraClickBorder = 10;
            autoChangeTickSprite = Get<Arands.Core.Component2DSprite>("autoChangeTick");
            autoChangeTickSprite.Visible = GameSettings.Instance.Options.Auto_Change_Weapon;
            // The increment flag is not read: either direction flips the setting, and the tick
            // sprite's visibility follows the new value.
            item.OnOptionChanged =
                (i, increment) =>
                {
                    GameSettings.Instance.Options.Auto_Change_Weapon = !GameSettings.Instance.Options.Auto_Change_Weapon;
                    autoChangeTickSprite.Visible = GameSettings.Instance.Options.Auto_Change_Weapon;
                };
            
            item = GetMenuItem("MenuItem3");
            item.HideUnselectedOption = false;
            Arands.Core.ClickableAnimatedText vibrationText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            vibrationText.AnimationEnabled = false;
            vibrationText.AnimateWhenMouseDown = false;
            vibrationText.DrawButtonBorder = false;
            vibrationText.ExtraClickBorder = 10;
            vibrationTickSprite = Get<Arands.Core.Component2DSprite>("vibrationTick");
            vibrationTickSprite.Visible = GameSettings.Instance.Options.VibrationEnabled;
            item.OnOptionChanged =
                    (i, increment) =>
                    {
                        GameSettings.Instance.Options.VibrationEnabled = !GameSettings.Instance.Options.VibrationEnabled;
                        vibrationTickSprite.Visible = GameSettings.Instance.Options.VibrationEnabled;
                        // Also copies the new flag to Input.VibrationEnabled.
                        Input.VibrationEnabled = GameSettings.Instance.Options.VibrationEnabled;
                    };

            controlStyleHelp = Get<Arands.Core.Component2DText>("ControllerHelpText");
            // The help line starts with the left stick's description. Each style callback later
            // replaces it with the description of the style just changed.
            controlStyleHelp.Text = controlStyleDescriptions[(int)GameSettings.Instance.Options.ControlStyleLeft];

            item = GetMenuItem("MenuItem4");
            item.HideUnselectedOption = false;
            controlStyleLeftText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            controlStyleLeftText.AnimationEnabled = false;
            controlStyleLeftText.Text = controlStyleNames[(int)GameSettings.Instance.Options.ControlStyleLeft];
            item.OnOptionChanged = (i, increment) =>
            {
                // Cycles forward whatever the direction, 0 to 1 to 2 and back to 0; style 2 gives
                // (2 + 1) % 3 = 0. The new style is stored in the settings and copied to
                // TouchTwinStick.
                int index = ((int)GameSettings.Instance.Options.ControlStyleLeft + 1) % 3;
                GameSettings.Instance.Options.ControlStyleLeft = (TouchStickStyle)index;
                TouchTwinStick.LeftStickStyle = GameSettings.Instance.Options.ControlStyleLeft;

                controlStyleLeftText.Text = controlStyleNames[index];
                controlStyleHelp.Text = controlStyleDescriptions[index];
            };
            
            item = GetMenuItem("MenuItem5");
            item.HideUnselectedOption = false;
            controlStyleRightText = item.OptionObj as Arands.Core.ClickableAnimatedText;
            controlStyleRightText.AnimationEnabled = false;
            controlStyleRightText.Text = controlStyleNames[(int)GameSettings.Instance.Options.ControlStyleRight];
            item.OnOptionChanged = (i, increment) =>
            {
                // Same cycle for the right stick, writing into the one help text shared with the
                // left stick.
                int index = ((int)GameSettings.Instance.Options.ControlStyleRight + 1) % 3;
                GameSettings.Instance.Options.ControlStyleRight = (TouchStickStyle)index;
                TouchTwinStick.RightStickStyle = GameSettings.Instance.Options.ControlStyleRight;

                controlStyleRightText.Text = controlStyleNames[index];
                controlStyleHelp.Text = controlStyleDescriptions[index];
            };
        }
        
        protected override void OnActivate()
        {
            base.OnActivate();
        }

        public override void Update()
        {
            base.Update();

            // A new touch claims the music bar if it starts inside musicRect, and otherwise the
            // effects bar if it starts inside sfxRect. Later frames follow that touch by id until
            // TryGetTouchPos fails, which releases it.
            if (TouchTwinStick.JustTouched)
            {
                Vector2 pos = TouchTwinStick.TouchStartPos;

                touchIdMusicLevel = musicRect.Contains((int)pos.X, (int)pos.Y) ? (int?)TouchTwinStick.TouchStartId : null;

                if (!touchIdMusicLevel.HasValue)
                {
                    touchIdSfxLevel = sfxRect.Contains((int)pos.X, (int)pos.Y) ? (int?)TouchTwinStick.TouchStartId : null;
                }
            }
            else
            {
                if (touchIdMusicLevel.HasValue)
                {
                    Vector2 pos = new Vector2();
                    // The claimed touch keeps being followed even if it moves off the bar; the
                    // Slide methods ignore positions outside the rectangle.
                    if (TouchTwinStick.TryGetTouchPos(touchIdMusicLevel.Value, ref pos))
                    {
                        SlideMusicVolume(pos);
                    }
                    else
                    {
                        touchIdMusicLevel = null;
                    }
                }
                else if (touchIdSfxLevel.HasValue)
                {
                    Vector2 pos = new Vector2();
                    if (TouchTwinStick.TryGetTouchPos(touchIdSfxLevel.Value, ref pos))
                    {
                        SlideSfxVolume(pos);
                    }
                    else
                    {
                        touchIdSfxLevel = null;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the touch x across the bar into 11 equal bands. With Left 100 and Width 220, x =
        /// 150 gives (int)(11 × 50 / 220) = 2. Contains keeps x below the right edge, so the band
        /// never exceeds 10 and the clamp is only a guard. Settings, text and volume are updated
        /// and a sound played only when the level actually changes, so a still finger does not
        /// repeat the sound.
        /// </summary>
        private void SlideSfxVolume(Vector2 pos)
        {
            if (sfxRect.Contains((int)pos.X, (int)pos.Y))
            {
                int newVol = (int)(11f * (pos.X - sfxRect.Left) / sfxRect.Width);
                newVol = Math.Max(Math.Min(newVol, 10), 0);

                if (GameSettings.Instance.Options.SfxLevel != newVol)
                {
                    GameSettings.Instance.Options.SfxLevel = newVol;

                    sfxLevelText.Text = volumeLevels[newVol];

                    // The audio volume takes 0 to 1, so level 7 becomes 0.7.
                    Engine.Instance.Audio.SetVolumeFX(newVol / 10f);

                    //play a sound
                    Engine.Instance.Audio.Play(sfxNames[rnd.Next(sfxNames.Length)]);
                }
            }
        }

        /// <summary>
        /// Same band mapping as SlideSfxVolume, applied to the music level and with no sample
        /// sound.
        /// </summary>
        private void SlideMusicVolume(Vector2 pos)
        {
            if (musicRect.Contains((int)pos.X, (int)pos.Y))
            {
                int newVol = (int)(11f * (pos.X - musicRect.Left) / musicRect.Width);
                newVol = Math.Max(Math.Min(newVol, 10), 0);

                if (GameSettings.Instance.Options.MusicLevel != newVol)
                {
                    GameSettings.Instance.Options.MusicLevel = newVol;

                    musicLevelText.Text = volumeLevels[newVol];

                    Engine.Instance.Audio.SetVolumeSongs(newVol / 10f);
                }
            }
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            // Options are saved after base.OnDeactivate, which keeps every change made on this
            // screen.
            MainMenuScreen.SaveOptions();
        }

        /// <summary>
        /// Steps a level by one, then rewrites its bar text and the matching audio volume. Values
        /// outside 0 to 10 are shifted by 10: stepping up from 10 gives 11 − 10 = 1, and stepping
        /// down from 0 gives −1 + 10 = 9.
        /// </summary>
        private void HandleVolumeOptionChanged(ref int optionValue, Arands.GameState.MenuScreen.Item item, bool increment, bool isSfx)
        {
            optionValue = optionValue + (increment ? 1 : -1);

            if (optionValue > 10)
            {
                optionValue = optionValue - 10;
            }
            else if (optionValue < 0)
            {
                optionValue = optionValue + 10;
            }
            
            item.OptionObj.Text = volumeLevels[optionValue];
            if (isSfx)
            {
                Engine.Instance.Audio.SetVolumeFX(optionValue / 10f);
            }
            else
            {
                Engine.Instance.Audio.SetVolumeSongs(optionValue / 10f);
            }
        }

        private void BackClicked(Microsoft.Xna.Framework.Vector2 pos)
        {
            NavigateBack();
        }
    }
}
