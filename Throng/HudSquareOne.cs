/*
 * Builds and runs the in-game heads-up display. Initialize creates the overlay components once:
 * the announcement text, per-player health bars and floating kill and bonus texts, a progress
 * counter for the game mode, enemy trackers and blips, touch-stick sprites, weapon icons and the
 * pause button. Update then animates and places them every frame from the PlayingScreen's state.
 * Game events come in through the public Do*Message and Register* methods, which fill a text
 * component's builder, store its size baseline and activate it for a set time; Update reads
 * TimeUntilDeactivate to scale, move and fade that text. SetWeaponIconPositions ends both
 * Initialize and Update: it lays out the weapon strip and the fan, turns touches on icons into
 * weapon changes, and records regions where the right stick may not start.
 */
using Arands.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Throng
{
    /// <summary>
    /// Derives from the engine's GameScreen. TxtMessage and each player's BonusMsg and KillsMsg are
    /// never passed to AddComponent; they appear through Activate(this) and switch off through a
    /// timed Deactivate.
    /// </summary>
    public class HudSquareOne : Arands.GameState.GameScreen
    {
        /// <summary>
        /// World-space lift added to a player's position before it is projected to the screen, so
        /// kill text starts above the player rather than on top of it.
        /// </summary>
        private Vector3 killMsgOffset = new Vector3(0, 2, 0);
        /// <summary>
        /// Starts at -1 so the first Update sees a change against any real round number and writes
        /// the counter text. The deathmatch rounds branch and the campaign branch both use it.
        /// </summary>
        private int lastRoundCounter = -1;
        /// <summary>
        /// Last whole-second value written to the time-limit counter. The text is rebuilt only when
        /// this value changes. A first value of 0 matches the initial "00:00".
        /// </summary>
        private int lastTimerSeconds;
        /// <summary>
        /// Level time of the latest Update in which at least one enemy ship existed.
        /// </summary>
        private double lastEnemyShipTime;

        /// <summary>
        /// Per-slot ammo from the previous SetWeaponIconPositions pass. A rise from zero or below
        /// to a positive value marks a pickup. All three arrays hold ten slots, and Initialize
        /// writes one entry per weapon, so the first player may have at most ten weapons.
        /// </summary>
        private int[] weaponAmmosLast = new int[10];
        /// <summary>
        /// Level time of each slot's last pickup. It starts at double.MaxValue and is only read
        /// while that slot's flashing flag is set.
        /// </summary>
        private double[] weaponGetTimes = new double[10];
        /// <summary>
        /// True for two seconds after a pickup, while the slot's icon and ammo bar blink.
        /// </summary>
        private bool[] weaponFlashing = new bool[10];

        /// <summary>
        /// Three parallel lists indexed by weapon slot: the strip icons, the copies fanned around
        /// the right stick, and the ammo bars drawn with the strip icons.
        /// </summary>
        private List<Component2DSprite> WeaponIcons = new List<Component2DSprite>();
        private List<Component2DSprite> WeaponIconsStick = new List<Component2DSprite>();
        private List<LevelBarSprite> WeaponAmmos = new List<LevelBarSprite>();

        /// <summary>
        /// Length in seconds of the announcement's closing animation. Update starts growing and
        /// fading TxtMessage this long before messageEndTime.
        /// </summary>
        private double messageFadeTime = 0.5;

        /// <summary>
        /// Side of one weapon icon slot in pixels. Initialize recomputes it from the clamped icon
        /// size, and it spaces both the strip and the fan.
        /// </summary>
        private int weaponIconPixelSize = 96;

        /// <summary>
        /// One entry per level player, in level.Players order. RegisterDeathMatchKills and
        /// RegisterMultiKill index it by PlayerNumber, so that number must equal the player's
        /// position in the list.
        /// </summary>
        public List<HudPlayerElements> Players = new List<HudPlayerElements>(5);
        /// <summary>
        /// Filled only outside deathmatch, by InitEnemyPointers. Update assigns each tracker and
        /// blip its target every frame.
        /// </summary>
        public List<ShipTracker> ShipTrackers = new List<ShipTracker>(5);
        public List<EnemyBlip> EnemyBlips = new List<EnemyBlip>(20);

        /// <summary>
        /// Base tint of every health bar. Update blends it toward white to pulse and restores it
        /// when the pulse conditions end.
        /// </summary>
        public Color HealthBarColor = Color.Red;
        public Color AmmoBarColor = new Color(69, 218, 250);
        public Color EnemyBarColor = new Color(70, 253, 66);
        /// <summary>
        /// Players counted as leading in kill score outside rounds mode. The score of its first
        /// entry is what each new score is compared with when deciding lead announcements.
        /// </summary>
        internal List<Player> leadingPlayers = new List<Player>();

        private const string HudFont = "UI\\MainFont";
        private const float bonusMsgTime = 2;
        private const float killMsgTime = 2;
        /// <summary>
        /// Seconds the weapon fan near the right stick stays up after the stick goes idle or a fan
        /// icon is touched. Update also uses it as the world-space height that kill text rises over
        /// its lifetime.
        /// </summary>
        private const float WEAPON_STICK_DISPLAY_TIME = 1.5f;

        /// <summary>
        /// Font heights as fractions of screen height. The big one also sets the pixel radius of
        /// the tracker and blip rings.
        /// </summary>
        private const float fontScaleBig = 0.06666667f;
        private const float fontScale = 0.040000003f;

        /// <summary>
        /// Used in Update as the gap under which the rendered health fraction snaps straight to its
        /// target instead of easing.
        /// </summary>
        private const float hudTop = 0.01f;

        /// <summary>
        /// Refills the fan timer. The fan only appears while the right stick is idle and at least
        /// two weapons are shown, as SetWeaponIconPositions checks.
        /// </summary>
        internal void DisplayStickWeaponSelect()
        {
            timeToDisplayStickWeapons = WEAPON_STICK_DISPLAY_TIME;
        }

        /// <summary>
        /// When true, Initialize uses 0.25 instead of 0.4 for the stick sprites and 0.1 instead of
        /// 0.2 for the menu button.
        /// </summary>
        public bool IsLargeScreen
        {
            get { return Engine.Instance.ScreenHeight / Engine.Instance.ScreenLogicalDensity > 500; } // About 3.5 inches
        }

        /// <summary>
        /// Resets the fading animation for the announcement message.
        /// </summary>
        public void MessageApply(float duration)
        {
            // Uses the level clock, not wall time. Update starts the fade messageFadeTime before
            // this moment.
            messageEndTime = level.TotalTimeInLevel + duration;

            // Activating and then scheduling Deactivate after the same duration makes the text
            // switch itself off. Update only animates it and never deactivates it.
            TxtMessage.Activate(this);
            TxtMessage.Deactivate(duration);

            // Measured at base scale from the builder's current text, so callers must fill the
            // builder before calling. Update reuses this size to keep the text centred while it
            // grows.
            messageSizeUnscaled = TxtMessage.Font.MeasureString(TxtMessage.Builder.ToString());
            TxtMessage.Scale = messageBaseScale;
            // Centres the text on the base X. For example, a string 200 units wide at scale 0.5
            // starts 50 units left of messageBasePos.X.
            TxtMessage.Position = new Vector2(
                messageBasePos.X - 0.5f * messageSizeUnscaled.X * messageBaseScale.X,
                messageBasePos.Y);
            // Resets any alpha left by a fade that a new message interrupted.
            TxtMessage.Alpha = 255;
        }

        /// <summary>
        /// Seconds the stick weapon fan stays visible. Any positive value keeps StickRight drawn
        /// and makes the fan possible. Update counts it down by TimeDelta only while the right
        /// stick is idle.
        /// </summary>
        float timeToDisplayStickWeapons = 0;

        Microsoft.Xna.Framework.Graphics.SpriteFont fontHud;

        /// <summary>
        /// Outer ring and direction arrow for each touch stick. Update places them at the touch
        /// start location and turns the arrow toward the stick direction.
        /// </summary>
        Component2DSprite StickLeft, StickLeftDirn, StickRight, StickRightDirn;

        private ClickableSprite BtnMenu;
        private Component2DText TxtProgressCounter;
        private Component2DSprite ProgressCircle;
        public Component2DText TxtMessage;
        /// <summary>
        /// Captured once after TxtMessage.Initialize. Every message starts from this base position
        /// and scale and only scales and moves relative to them.
        /// </summary>
        double messageEndTime;
        Vector2 messageSizeUnscaled, messageBaseScale, messageBasePos;
        /// <summary>
        /// Pixel rectangle as wide as the first player's weapon count times one icon, anchored to
        /// the right screen edge. It is built in Initialize.
        /// </summary>
        Microsoft.Xna.Framework.Rectangle weaponIconSelectArea;

        /// <summary>
        /// Campaign-only wave progress bar. It stays null in other modes, where Update never
        /// touches it.
        /// </summary>
        public LevelBarSprite EnemyCountBar;

        /// <summary>
        /// Three localized multi-kill titles. RegisterMultiKill indexes them by comboScale - 2, so
        /// tiers 2, 3 and 4 map to entries 0, 1 and 2.
        /// </summary>
        public string[] bonusMessages;

        /// <summary>
        /// Pixel positions for the campaign round number, shifted left by a quarter or a half of
        /// one digit's width so that one or two digits stay centred.
        /// </summary>
        Vector2 roundCounterPos1Digit, roundCounterPos2Digit;

        #region Initialization
        /// <summary>
        /// The playing screen the HUD reads players, enemies and time from. Initialize fetches it,
        /// so no method that uses it works before Initialize.
        /// </summary>
        PlayingScreen level;

        /// <summary>
        /// Builds the components in a fixed order. The weapon section needs Players[0] from the
        /// player loop, and the final SetWeaponIconPositions needs StickRight, so the stick sprites
        /// must exist before that call.
        /// </summary>
        public override void Initialize()
        {
            // This font is only used to measure one digit for the round counter offsets.
            fontHud = Engine.Instance.Content.Load<SpriteFont>(HudFont);

            bonusMessages = new [] { Engine.Instance.Resources.GetString("BonusMultiKill"),
                                     Engine.Instance.Resources.GetString("BonusMegaKill"),
                                     Engine.Instance.Resources.GetString("BonusDevastation")};

            float circleSizeY = 0.1f;
            float barSizeY = 0.075f;
            Vector2 playerPos = Vector2.Zero;
            Vector2 playerSize = new Vector2(0.1f, 0.030000001f);
            Vector2 enemyBarSize = new Vector2(0.97f, 0.035f);
            // The overlay space runs from -0.5 to 0.5 vertically with 0 at the centre, as the menu
            // button at (-0.5 * width/height, -0.5) shows. This bar's corner works out to X =
            // -0.485 and Y = 0.5 - 0.0175 - 0.08 = 0.4025.
            Vector2 enemyBarPos = new Vector2(-enemyBarSize.X * 0.5f, 0.5f - enemyBarSize.Y * 0.5f - circleSizeY * 0.8f);
            // Works out to (-0.55, 0.42). It also anchors every tracker and blip, which is why it
            // is passed to InitEnemyPointers.
            Vector2 enemyCounterPos = new Vector2(-0.6f + circleSizeY * 0.5f, 0.5f - circleSizeY * 0.8f);


            Vector2 enemyTextSize = fontHud.MeasureString("4");

            const float vOffset1Digit = 0.25f;
            const float vOffset2Digit = 0.25f;

            // For example, with a digit 20 pixels wide, one digit shifts 5 pixels left and two
            // digits shift 10. Both rise by a quarter of the digit height.
            roundCounterPos1Digit = VectorUtils.ToScreenPixelSpace(enemyCounterPos) + 
                new Vector2(
                    enemyTextSize.X * -0.25f,
                    enemyTextSize.Y * -vOffset1Digit
                );
            roundCounterPos2Digit = VectorUtils.ToScreenPixelSpace(enemyCounterPos) +
                new Vector2(
                    enemyTextSize.X * -0.5f,
                    enemyTextSize.Y * -vOffset2Digit
                );

            // Must come before the player loop, which iterates level.Players.
            level = Engine.Instance.GameScreens.GetScreen<PlayingScreen>();

            //Announcement Text Stuff
            OverlayTextSettings textSettings = new OverlayTextSettings()
            {
                ClassName = Arands.Util.TypeUtils.GetClassName(typeof(AnimatedText)),
                FontName = HudFont,
                Position = new Vector2(0, 0.17f),
                Text = "Round N"
            };

            //Smaller text in Deathmatch
            if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
            {
                textSettings.FontScreenHeight = new Vector2(fontScaleBig);
            }
            else
            {
                textSettings.FontScreenHeight = new Vector2(fontScaleBig * 2f); 
            }
            // CreateComponent builds the class named in ClassName, here AnimatedText. The result
            // is never added to the screen, only activated per message.
            TxtMessage = (Component2DText)textSettings.CreateComponent(this);
            TxtMessage.Initialize();
            // Taken after Initialize so the base reflects the font height chosen for the mode.
            messageBasePos = TxtMessage.Position;
            messageBaseScale = TxtMessage.Scale;

            //Pointers pointing to enemies
            if (GameSettings.Instance.Mode != ThrongGameMode.DeathMatch)
            {
                // Trackers and blips exist only outside deathmatch. In deathmatch both lists stay
                // empty, so Update's loops over them do nothing.
                InitEnemyPointers(ref enemyCounterPos); 
            }

            //Player information
            int currentPlayerIndex = 0;
            foreach (Player player in level.Players)
            {
                // One HUD record per player, holding its bars, texts and weapon-change tracking.
                HudPlayerElements hudInfo = new HudPlayerElements();
                hudInfo.Player = player;

                currentPlayerIndex++;
                hudInfo.PlayerColor = player.GetPlayerColour();

                LevelBarSettings barSettings = new LevelBarSettings();
                barSettings.TextureName = "UI/ui_sheet";
                barSettings.BorderTextureName = "UI/ui_sheet";
                barSettings.UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontal");
                barSettings.BorderUVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontalBorder");
                barSettings.Position = playerPos;
                barSettings.Size = playerSize;
                barSettings.Pivot = new Vector2(0.0f, 0.0f);
                barSettings.Tint = HealthBarColor;
                // Update activates this bar while the player is alive and sets its visibility
                // every frame.
                hudInfo.HealthBar = (LevelBarSprite)barSettings.CreateComponent(this);

                this.AddComponent(hudInfo.HealthBar);

                OverlayTextSettings bonusTxtSettings = new OverlayTextSettings
                {
                    ClassName = Arands.Util.TypeUtils.GetClassName(typeof(AnimatedText)),
                    FontName = HudFont,
                    FontScreenHeight = new Vector2(fontScale, fontScale),
                    Text = "100"
                };
                // The bonus and kill texts are AnimatedText components kept off the component
                // list. Each base scale is stored so every activation restarts from it while
                // Update grows the text.
                hudInfo.BonusMsg = (Component2DText)bonusTxtSettings.CreateComponent(this);
                hudInfo.BonusMsg.Initialize();
                hudInfo.BonusMsgBaseScale = hudInfo.BonusMsg.Scale;

                OverlayTextSettings killsTxtSettings = new OverlayTextSettings
                {
                    ClassName = Arands.Util.TypeUtils.GetClassName(typeof(AnimatedText)),
                    FontName = HudFont,
                    FontScreenHeight = new Vector2(fontScale, fontScale),
                    Text = "100"
                };
                hudInfo.KillsMsg = (Component2DText)killsTxtSettings.CreateComponent(this);
                hudInfo.KillsMsg.Initialize();
                hudInfo.KillsMsgBaseScale = hudInfo.KillsMsg.Scale;

                OverlayTextSettings scoreMsgSettings = new OverlayTextSettings
                {
                    FontName = HudFont,
                    FontScreenHeight = new Vector2(fontScale, fontScale),
                    Text = "Score: 0"
                };
                hudInfo.ScoreMsg = (Component2DText)scoreMsgSettings.CreateComponent(this);
                hudInfo.ScoreMsg.Initialize();
                hudInfo.ScoreMsg.Visible = false;
                this.AddComponent(hudInfo.ScoreMsg);

                Players.Add(hudInfo);
            }

            //HUD dependant on the game mode
            switch (GameSettings.Instance.Mode)
            {
                // Kill-limit deathmatch gets no counter, so TxtProgressCounter stays null there.
                // Update writes the counter only for the rounds and time-limit scenarios.
                case ThrongGameMode.DeathMatch:
                    {
                        if (GameSettings.Instance.DeathMatchScenario != DeathMatchScenarioType.KillLimit)
                        {
                            OverlayTextSettings TxtCounterSettings = new OverlayTextSettings
                            {
                                FontName = HudFont,
                                FontScreenHeight = new Vector2(fontScaleBig, fontScaleBig)
                            };
                            switch (GameSettings.Instance.DeathMatchScenario)
                            {
                                case DeathMatchScenarioType.Rounds:
                                    // Moves left by a quarter of the big font height per
                                    // character: 3 characters for "1/5" here and 5 for "00:00"
                                    // below, to roughly centre the text.
                                    TxtCounterSettings.Position = new Vector2(-3 * fontScaleBig * 0.25f, -0.495f);
                                    TxtCounterSettings.Text = "1/5";
                                    break;
                                case DeathMatchScenarioType.TimeLimit:
                                    TxtCounterSettings.Position = new Vector2(-5 * fontScaleBig * 0.25f, -0.495f);
                                    TxtCounterSettings.Text = "00:00";
                                    break;
                                default:
                                    break;
                            }
                            TxtProgressCounter = (Component2DText)TxtCounterSettings.CreateComponent(this);
                            TxtProgressCounter.Initialize();
                            this.AddComponent(TxtProgressCounter);
                        }
                    }
                    break;
                // Covers every non-deathmatch mode: a circle and a number counter, plus a bar in
                // campaign. Update fills these only in its Campaign case, so other modes keep
                // their initial look.
                default:
                    {
                        OverlayImageSettings enemyCirc = new OverlayImageSettings
                        {
                            TextureName = "UI/ui_sheet",
                            UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "MidHudBG"),
                            Position = enemyCounterPos,
                            Size = new Vector2(circleSizeY, circleSizeY),
                            Pivot = new Vector2(0.5f, 0.5f)
                        };
                        ProgressCircle = (Component2DSprite)enemyCirc.CreateComponent(this);
                        ProgressCircle.Initialize();
                        this.AddComponent(ProgressCircle);

                        OverlayTextSettings enemyCounterTxt = new OverlayTextSettings
                        {
                            FontName = HudFont,
                            FontScreenHeight = new Vector2(barSizeY, barSizeY),
                            Text = "1"
                        };
                        TxtProgressCounter = (Component2DText)enemyCounterTxt.CreateComponent(this);
                        TxtProgressCounter.Initialize();
                        this.AddComponent(TxtProgressCounter);

                        if (GameSettings.Instance.Mode == ThrongGameMode.Campaign)
                        {
                            LevelBarSettings enemyCountBarSettings = new LevelBarSettings
                            {
                                TextureName = "UI/ui_sheet",
                                BorderTextureName = "UI/ui_sheet",
                                UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontal"),
                                BorderUVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontalBorder"),
                                Position = enemyBarPos,
                                Size = enemyBarSize,
                                Pivot = new Vector2(0.0f, 0.0f),
                                Tint = EnemyBarColor
                            };
                            EnemyCountBar = (LevelBarSprite)enemyCountBarSettings.CreateComponent(this);
                            this.AddComponent(EnemyCountBar);
                        }
                    }
                    break;
            }

            // Stick sprite size as a fraction of screen height, smaller on large screens.
            float uiControlWidth = IsLargeScreen ? 0.25f : 0.4f;
            // All four stick sprites start at the origin. Update shows or hides them and moves
            // them to the touch start locations.
            StickLeft = this.AddSprite("UI/ui_sheet", new Vector2(uiControlWidth, uiControlWidth), Vector2.Zero, new Vector2(0.5f, 0.5f), false,
                SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "TouchController"));
            // The ring is drawn at 30% opacity and the arrow at 60%, so the arrow stands out
            // against the ring.
            StickLeft.Tint = new Color(1f,1f,1f,0.3f);
            StickLeftDirn = this.AddSprite("UI/ui_sheet", new Vector2(uiControlWidth, uiControlWidth), Vector2.Zero, new Vector2(0.5f, 0.5f), false,
                SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "TouchControllerDirectional"));
            StickLeftDirn.Tint = new Color(1f,1f,1f,0.6f);

            StickRight = this.AddSprite("UI/ui_sheet", new Vector2(uiControlWidth, uiControlWidth), Vector2.Zero, new Vector2(0.5f, 0.5f), false,
                SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "TouchController"));
            StickRight.Tint = new Color(1f,1f,1f,0.3f);
            StickRightDirn = this.AddSprite("UI/ui_sheet", new Vector2(uiControlWidth, uiControlWidth), Vector2.Zero, new Vector2(0.5f, 0.5f), false,
                SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "TouchControllerDirectional"));
            StickRightDirn.Tint = new Color(1f,1f,1f,0.6f);

            //Weapon icons

            float iconSize = 0.19f;
            // Icon size is a fraction of screen height, capped at 130 density-scaled pixels. For
            // example, on a 1080-pixel screen at density 1, 0.19 * 1080 = 205 exceeds 130, so
            // iconSize becomes 130 / 1080 ≈ 0.12.
            float maxPixels = 130 * Engine.Instance.ScreenLogicalDensity;
            if (iconSize * Engine.Instance.ScreenHeight > maxPixels)
            {
                iconSize = maxPixels / Engine.Instance.ScreenHeight;
            }

            // With iconAlignTop set, offsetY becomes 0.5 - iconSize/2, the vertical edge opposite
            // -0.5 + iconSize/2.
            bool iconAlignTop = true;
            float offsetY = -0.5f + iconSize * 0.5f;
            if (iconAlignTop)
            {
                offsetY *= -1;
            }

            // Pixel size used by the strip spacing, the fan radius and the select area.
            weaponIconPixelSize = (int)(iconSize * Engine.Instance.ScreenHeight);
            weaponIconSelectArea = new Microsoft.Xna.Framework.Rectangle(
                Engine.Instance.ScreenWidth - Players[0].Player.Weapons.Count * weaponIconPixelSize,
                iconAlignTop ? Engine.Instance.ScreenHeight - weaponIconPixelSize : 0,
                Players[0].Player.Weapons.Count * weaponIconPixelSize,
                weaponIconPixelSize);

            // Every icon and ammo bar is created at this point. SetWeaponIconPositions then sets
            // their Offset values in pixels.
            Vector2 firstIconOffset = new Vector2(
                0.5f * Engine.Instance.Camera.Viewport.AspectRatio - iconSize * 0.5f,
                offsetY
            );

            int weaponSlotIndex = 0;
            // The weapon slots come from the first player only. The strip shows and selects that
            // player's weapons.
            foreach (Weapon weapon in Players[0].Player.Weapons)
            {
                Vector4 uvWeaponIcon = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", weapon.Settings.IconFile);

                // Each weapon's IconScale scales its icon within the common slot size.
                var icon = AddSprite("UI/ui_sheet", new Vector2(iconSize * weapon.Settings.IconScale), firstIconOffset, new Vector2(0.5f, 0.5f), 0f, false, uvWeaponIcon);
                // Second copy of the icon for the fan near the right stick. It goes into
                // WeaponIconsStick and is not passed to AddComponent here.
                var iconStick = AddSprite("UI/ui_sheet", new Vector2(iconSize * weapon.Settings.IconScale), firstIconOffset, new Vector2(0.5f, 0.5f), 0f, false, uvWeaponIcon);
                // The pivot at the left middle makes the bar grow rightward from its offset as its
                // Amount rises.
                var ammo = AddLevelBar("UI/ui_sheet", "UI/ui_sheet", new Vector2(iconSize * 0.8f, 0.03f), firstIconOffset, new Vector2(0, 0.5f), 0, false, 
                    SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontal"),
                    SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "BarGradientHorizontalBorder"));
                ammo.Settings.Tint = AmmoBarColor;

                this.AddComponent(icon);
                this.AddComponent(ammo);
                WeaponIcons.Add(icon);
                WeaponAmmos.Add(ammo);
                WeaponIconsStick.Add(iconStick);
                // Stays at double.MaxValue until a pickup records a real time.
                weaponGetTimes[weaponSlotIndex] = double.MaxValue;
                // Seeding with the current ammo keeps weapons that are already loaded at the start
                // from flashing on the first pass.
                weaponAmmosLast[weaponSlotIndex] = Players[0].Player.Weapons[weaponSlotIndex].Ammo;
                weaponFlashing[weaponSlotIndex] = false;
                weaponSlotIndex++;
            }

            //Menu Button
            var btnSetting = new OverlayImageSettings();
            btnSetting.TextureName = "UI/ui_sheet";
            btnSetting.ClassName = Arands.Util.TypeUtils.GetClassName(typeof(ClickableSprite));
            btnSetting.UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "menu_buttonPause");
            btnSetting.Size = new Vector2(IsLargeScreen ? 0.1f : 0.2f);
            // With a zero pivot, this position puts the button's corner at the left edge and at
            // the -0.5 vertical limit in overlay units.
            btnSetting.Position = new Vector2(-0.5f * Engine.Instance.ScreenWidth / Engine.Instance.ScreenHeight, -0.5f);
            btnSetting.Tint = new Color(1f, 1f, 1f, 0.5f);
            btnSetting.Pivot = Vector2.Zero;

            BtnMenu = (ClickableSprite)btnSetting.CreateComponent(this);
            // Taps go to MenuClicked, which pauses only when the level allows it.
            BtnMenu.ClickedAction = MenuClicked;
            this.AddComponent(BtnMenu);

            //Present
            SetWeaponIconPositions();
            base.Initialize();
        }

        /// <summary>
        /// Subscribes only while the screen is active. OnDeactivate removes the same handler, so
        /// subscriptions stay balanced across repeated activations.
        /// </summary>
        protected override void OnActivate()
        {
            Engine engine = Engine.Instance;
            engine.OnScreenSizeChanged += ScreenSizeChanged;
            
            base.OnActivate();
        }

        protected override void OnDeactivate()
        {
            Engine engine = Engine.Instance;
            engine.OnScreenSizeChanged -= ScreenSizeChanged;

            base.OnDeactivate();
        }

        /// <summary>
        /// Runs a full Update, including touch handling and base.Update, to place everything for
        /// the new size. The width and height arguments are not read.
        /// </summary>
        private void ScreenSizeChanged(int w, int h)
        {
            //Make sure everything is in the expected place
            Update();
        }

        /// <summary>
        /// Creates five ship trackers and thirty enemy blips at the counter position. The static
        /// RadialDistance values set here are shared by every instance of each class.
        /// </summary>
        private void InitEnemyPointers(ref Vector2 enemyCounterPos)
        {
            // Ring radii are in pixels: the big font height times screen height, scaled by 0.9 for
            // trackers and 0.85 for blips, so the blips sit just inside the trackers.
            ShipTracker.RadialDistance = fontScaleBig * Engine.Instance.ScreenHeight * 0.9f;

            // Tracker height is a fraction of screen height but never under 25 pixels. For
            // example, 480 * 0.0333 ≈ 16, which becomes 25. The result is then divided back into a
            // fraction for Size.
            float shipTrackerPixelScaleY = 0.033333335f * Engine.Instance.ScreenHeight;
            shipTrackerPixelScaleY = Math.Max(shipTrackerPixelScaleY, 25);

            int extraEnemyTrackers = 5;

            for (int i = 0; i < extraEnemyTrackers; i++)
            {
                OverlayImageSettings enemyTrackerSettings = new OverlayImageSettings()
                {
                    ClassName = typeof(ShipTracker).FullName,
                    TextureName = "UI/ui_sheet",
                    UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "MidHudPointer"),
                    Position = enemyCounterPos,
                    Size = new Vector2(shipTrackerPixelScaleY / Engine.Instance.ScreenHeight),
                    Pivot = new Vector2(0.5f, 0),
                    Alpha = 128
                };

                ShipTracker shipTracker = (ShipTracker)enemyTrackerSettings.CreateComponent(this);
                AddComponent(shipTracker);
                ShipTrackers.Add(shipTracker);
            }

            EnemyBlip.RadialDistance = fontScaleBig * Engine.Instance.ScreenHeight * 0.85f;

            float blipPixelScaleY = 0.020000001f * Engine.Instance.ScreenHeight;
            // Blips have a 20-pixel minimum. For example, 0.02 * 720 = 14.4, which becomes 20.
            blipPixelScaleY = Math.Max(blipPixelScaleY, 20);

            for (int i = 0; i < 30; i++)
            {
                OverlayImageSettings radarBlipSettings = new OverlayImageSettings()
                {
                    ClassName = typeof(EnemyBlip).FullName,
                    TextureName = "UI/ui_sheet",
                    UVRect = SpriteSheetUtils.GetUVRect(Engine.Instance.Content, "UI/ui_sheet", "UI/ui_sheet_def", "MidHudPointer2"),
                    Position = enemyCounterPos,
                    Size = new Vector2(blipPixelScaleY / Engine.Instance.ScreenHeight),
                    Pivot = new Vector2(0.5f, 0),
                    Alpha = 128
                };

                EnemyBlip enemyIndicator = (EnemyBlip)radarBlipSettings.CreateComponent(this);
                // Blips start hidden.
                enemyIndicator.Visible = false;
                AddComponent(enemyIndicator);
                EnemyBlips.Add(enemyIndicator);
            }

        }
        #endregion

        /// <summary>
        /// Changes the first player's weapon and plays the sound only when the weapon differs, so
        /// touching the current weapon again stays silent.
        /// </summary>
        void WeaponSelect(int weaponId)
        {
            if (Players[0].Player.CurrentWeaponId != weaponId)
            {
                Players[0].Player.SetWeaponId(weaponId);
                Engine.Instance.Audio.Play("pickup_weapon");
            }
        }

        /// <summary>
        /// The touch position is ignored. If the level can't pause in its current state, the tap
        /// does nothing.
        /// </summary>
        private void MenuClicked(Vector2 pos)
        {
            if (level.CanPauseInCurrentState)
            {
                Engine.Instance.GameScreens.GetScreen<PauseScreen>().Activate();
                Engine.Instance.Audio.Play("menu_up_down");
            }
        }

        #region Animation Logic Methods
        /// <summary>
        /// Counts the shown weapons, decides whether the fan appears, lays out the strip right to
        /// left, updates blinking and ammo fill, and turns touches into selections while the right
        /// stick is idle. A weapon is shown when it has ammo or its AmmoMax is zero.
        /// </summary>
        void SetWeaponIconPositions()
        {
            // The exclude regions are rebuilt from scratch on each idle pass. While the right
            // stick is in use, the old list is kept, since no regions are added then.
            if (!TouchTwinStick.UsingRightStick)
            {
                TouchTwinStick.rightStickStartExcludeRegions.Clear();
            }
            // rendIndex counts the shown strip icons; targIndex counts the fan icons.
            int rendIndex = 0, targIndex = 0;

            // Set by the first icon that takes a touch. One touch then selects at most one weapon
            // per pass, and later icons add no exclude regions.
            bool exiting = false;
            int iconCount = 0;
            for (int i = 0; i < WeaponIcons.Count; i++)
            {
                var weapon = Players[0].Player.Weapons[i];
                if (weapon.Ammo > 0 || weapon.Settings.AmmoMax == 0)
                {
                    iconCount++;
                }
            }

            bool useSticks = !TouchTwinStick.UsingRightStick && timeToDisplayStickWeapons > 0;
            float displayShow = 0;
            if (useSticks)
            {
                // With fewer than two weapons there is nothing to choose, so the fan is cancelled
                // and its timer zeroed.
                if (iconCount < 2)
                {
                    useSticks = false;
                    timeToDisplayStickWeapons = 0;
                }
                else
                {
                    // A bell-shaped fade: x runs from 1 to 0 as the timer drains, and 1 - (2x-1)^6
                    // is 0 at both ends and 1 in the middle. For example, x = 0.75 gives 1 - 0.5^6
                    // ≈ 0.984.
                    float x = timeToDisplayStickWeapons / WEAPON_STICK_DISPLAY_TIME;
                    displayShow = 1 - (float)Math.Pow(2 * x - 1, 6);
                }
            }

            float fanRadius;
            fanRadius = weaponIconPixelSize * 0.5f + StickRight.Size.Y * 0.3f; // StickRight sprite is the outer skirt of the control, not the active stick. So move it in a little bit
            float weaponFanAngleDelta = MathHelper.Pi*2 / 36; // 36 segments around the unit circle
            // Centres the fan around the top. With 5 icons and 10-degree steps it starts at -20
            // degrees, but the start is clamped to no less than -45, so from 11 icons on the fan
            // stays off-centre.
            float fanStartAngle = Math.Max(-MathHelper.Pi * 0.25f, -(iconCount - 1) * weaponFanAngleDelta * 0.5f);
            // Pixel centre of the rightmost strip slot, half an icon in from the right edge and
            // from Y = 0.
            Vector2 iconPos = new Vector2(Engine.Instance.ScreenWidth - weaponIconPixelSize * 0.5f, weaponIconPixelSize * 0.5f);

            int weaponIndex;
            for (weaponIndex = 0; weaponIndex < WeaponIcons.Count; weaponIndex++)
            {
                var weapon = Players[0].Player.Weapons[weaponIndex];
                // A rise from no ammo to some marks a pickup and starts the blink.
                if (weapon.Ammo > 0 && weaponAmmosLast[weaponIndex] <= 0)
                {
                    weaponGetTimes[weaponIndex] = level.TotalTimeInLevel;
                    weaponFlashing[weaponIndex] = true;
                }
                weaponAmmosLast[weaponIndex] = weapon.Ammo;

                bool visible = weapon.Ammo > 0 || weapon.Settings.AmmoMax == 0;
                if (visible)
                {
                    bool iconVisible = true;
                    if (weaponFlashing[weaponIndex])
                    {
                        var elapsed = level.TotalTimeInLevel - weaponGetTimes[weaponIndex];
                        // Toggles every 0.2 s. At elapsed 0.3, (int)1.5 = 1 is odd, so the icon is
                        // hidden; at 0.45, 2 is even, so it is shown. The blink stops after 2 s.
                        iconVisible = 0 == (((int)(5 * elapsed)) % 2);
                        if (elapsed > 2)
                        {
                            weaponFlashing[weaponIndex] = false;
                        }
                    }

                    // The current weapon is drawn opaque and the others at 110 of 255.
                    byte alpha = (byte)(weaponIndex == Players[0].Player.CurrentWeaponId ? 255 : 110);

                    WeaponIcons[weaponIndex].Visible = iconVisible;
                    WeaponIcons[weaponIndex].Alpha = alpha;
                    WeaponAmmos[weaponIndex].Visible = iconVisible;
                    WeaponAmmos[weaponIndex].Alpha = alpha;

                    // Shown icons pack right to left with no gaps for hidden ones. For example,
                    // the third shown icon sits two icon widths left of the first.
                    Vector2 offset = new Vector2(
                        iconPos.X - rendIndex * weaponIconPixelSize,
                        iconPos.Y);

                    var offsetArea = WeaponIcons[weaponIndex].DestRect;
                    // Offsets change only when the target is more than one pixel away, so they
                    // aren't rewritten every frame.
                    if (Vector2.DistanceSquared(WeaponIcons[weaponIndex].Offset, offset) > 1.0f)
                    {
                        //Right aligned
                        WeaponIcons[weaponIndex].Offset = offset;
                        // The ammo bar starts 0.4 icon widths left of and above the icon centre.
                        // It grows rightward from its left-middle pivot.
                        WeaponAmmos[weaponIndex].Offset = new Vector2(offset.X - weaponIconPixelSize * 0.4f, offset.Y - weaponIconPixelSize * 0.4f);
                    }

                    if (useSticks)
                    {
                        WeaponIconsStick[weaponIndex].Visible = true;
                        // Fan icons keep the strip's alpha scaled by the bell-shaped fade.
                        WeaponIconsStick[weaponIndex].Alpha = (byte)((float)alpha * displayShow);

                        float angle = fanStartAngle + targIndex * weaponFanAngleDelta;
                        // An angle of 0 puts the icon straight above the stick centre, since cos
                        // times the radius is subtracted from Y. Positive angles move it left.
                        Vector2 offsetStick = StickRight.Offset -new Vector2((float)Math.Sin(angle) * fanRadius, (float)Math.Cos(angle) * fanRadius);
                        if (Vector2.DistanceSquared(WeaponIconsStick[weaponIndex].Offset, offsetStick) > 1.0f)
                        {
                            WeaponIconsStick[weaponIndex].Offset = offsetStick;
                        }

                        targIndex++;
                    }
                    else
                    {
                        WeaponIconsStick[weaponIndex].Visible = false;
                    }

                    // Touch selection runs only while the right stick is idle, so a stick drag
                    // never picks weapons.
                    if (!TouchTwinStick.UsingRightStick)
                    {
                        int touchIndex = -1;
                        Vector2 pos = default(Vector2);
                        bool isCurrentWeapon = weaponIndex == Players[0].Player.CurrentWeaponId;

                        if (!exiting)
                        {
                            var rect = offsetArea;
                            // A touch on a strip icon selects it. Touching the current weapon
                            // still ends the pass.
                            if (TouchTwinStick.TryGetTouch(rect, ref touchIndex, ref pos))
                            {
                                if (!isCurrentWeapon)
                                {
                                    WeaponSelect(weaponIndex);
                                }
                                exiting = true;
                            }
                            // Each strip rect checked is excluded as a start area for the right
                            // stick.
                            TouchTwinStick.rightStickStartExcludeRegions.Add(rect);
                        }

                        if (!exiting)
                        {
                            if (useSticks)
                            {
                                var rect = WeaponIconsStick[weaponIndex].DestRect;
                                if (TouchTwinStick.TryGetTouch(rect, ref touchIndex, ref pos))
                                {
                                    // A fan touch also refills the timer slightly above full, so
                                    // the fan stays open after the choice.
                                    timeToDisplayStickWeapons = WEAPON_STICK_DISPLAY_TIME + 0.05f;
                                    if (!isCurrentWeapon)
                                    {
                                        WeaponSelect(weaponIndex);
                                    }
                                    exiting = true;
                                }
                                TouchTwinStick.rightStickStartExcludeRegions.Add(rect);
                            }
                        }
                    }
                    // Only shown weapons take a strip slot.
                    rendIndex++;
                }
                else
                {
                    WeaponIcons[weaponIndex].Visible = false;
                    WeaponIconsStick[weaponIndex].Visible = false;
                    WeaponAmmos[weaponIndex].Visible = false;
                }

                // Weapons with AmmoMax zero always show a full bar. Otherwise the fill is the ammo
                // fraction, for example 15 of 60 gives 0.25.
                if (weapon.Settings.AmmoMax == 0)
                {
                    WeaponAmmos[weaponIndex].Amount = 1;
                }
                else
                {
                    WeaponAmmos[weaponIndex].Amount = (float)weapon.Ammo / (float)weapon.Settings.AmmoMax;
                }
            }
        }

        /// <summary>
        /// The builder is filled before MessageApply because MessageApply measures it. The round
        /// text stays up for four seconds.
        /// </summary>
        public void DoRoundMessage(int currentRound) 
        { 
            TxtMessage.ClearBuilder();
            TxtMessage.Builder.AppendFormat(Engine.Instance.Resources.GetString("RoundStartMessage"), currentRound);
            TxtMessage.Tint = Color.White;
            MessageApply(4f);
        }

        public void DoUnlockMessage(LevelStatus ls) 
        {
            TxtMessage.ClearBuilder();
            // The level name is itself a resource key, looked up before it is formatted into the
            // unlock text.
            TxtMessage.Builder.AppendFormat(Engine.Instance.Resources.GetString("UnlockMessage"), Engine.Instance.Resources.GetString(ls.LevelName));
            TxtMessage.Builder.Append('!');
            TxtMessage.Tint = Color.White; 
            MessageApply(3.5f);
        }

        public void DoDMRoundEndMessage(Player winner)
        {
            TxtMessage.ClearBuilder();
            // A null winner means a draw. A winner's tint is 75% of the way from white to the
            // player's colour.
            if (winner == null)
            {
                TxtMessage.Tint = Color.White;
                TxtMessage.Builder.Append("Round Drawn");
            }
            else
            {
                TxtMessage.Tint = Color.Lerp(Color.White, winner.GetPlayerColour(), 0.75f);
                TxtMessage.Builder.Append(winner.Settings.ProfileStats.Name);
                TxtMessage.Builder.Append(" Wins!");
            }
            MessageApply(3f);
        }

        /// <summary>
        /// Adds amount to KillScore first, so every branch below sees the new total. It then writes
        /// floating text for the scenario and, outside rounds mode, updates leadingPlayers and may
        /// announce a lead change.
        /// </summary>
        public void RegisterDeathMatchKills(Player player, int amount)
        {
            //Where the displayed shows up
            Vector3 spawnPoint = player.Position + killMsgOffset;

            // Projected once here to place the text. Update reprojects from the player's current
            // position every frame.
            var bonusPos = Engine.Instance.Camera.Project(spawnPoint, Matrix.Identity);

            var pd = Players[player.PlayerNumber];
            pd.KillsMsg.ClearBuilder();
            player.Stats.KillScore += amount;
            switch (GameSettings.Instance.DeathMatchScenario)
            {
                case DeathMatchScenarioType.Rounds:
                    {
                        // The sign comes from the amount, so a lost point shows a minus.
                        if (amount >= 0)
                        {
                            pd.KillsMsg.Builder.Append('+');
                        }
                        else
                        {
                            pd.KillsMsg.Builder.Append('-');
                        }

                        // For example, amount -1 shows "-1" and amount 2 shows "+2".
                        pd.KillsMsg.AppendNumber(Math.Abs(amount));
                        pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsgBaseScale;
                    }
                    break;
                case DeathMatchScenarioType.TimeLimit:
                    {
                        if (player.Stats.KillScore < 0)
                        {
                            pd.KillsMsg.Builder.Append('-');
                        }

                        // Shows the running total with singular or plural: a KillScore of -1 gives
                        // "-1 frag", and 3 gives "3 frags".
                        pd.KillsMsg.AppendNumber(Math.Abs(player.Stats.KillScore));
                        if (Math.Abs(player.Stats.KillScore) == 1)
                        {
                            pd.KillsMsg.Builder.Append(" frag");
                        }
                        else
                        {
                            pd.KillsMsg.Builder.Append(" frags");
                        }

                        pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsgBaseScale;
                    }
                    break;
                default:
                    {
                        // In kill-limit mode the message counts down once 4 or fewer frags are left,
                        // and otherwise shows progress such as "3 of 10 frags". Nothing is
                        // appended when the limit is reached, but the empty message is still
                        // activated.
                        int fragsLeft = GameSettings.Instance.Status.DeathMatchKillLimit - player.Stats.KillScore;

                        // For example, with a limit of 10: a score of 7 leaves 3 ("3 frags left"),
                        // 9 leaves 1 ("1 frag left"), and 4 leaves 6 ("4 of 10 frags").
                        if (fragsLeft > 0)
                        {
                            if (fragsLeft == 1)
                            {
                                pd.KillsMsg.AppendNumber(fragsLeft);
                                pd.KillsMsg.Builder.Append(" frag left");
                                pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsgBaseScale;
                            }
                            else if (fragsLeft <= 4)
                            {
                                pd.KillsMsg.AppendNumber(fragsLeft);
                                pd.KillsMsg.Builder.Append(" frags left");
                                pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsgBaseScale;
                            }
                            else
                            {
                                pd.KillsMsg.AppendNumber(player.Stats.KillScore);
                                pd.KillsMsg.Builder.Append(" of ");
                                pd.KillsMsg.AppendNumber(GameSettings.Instance.Status.DeathMatchKillLimit);
                                pd.KillsMsg.Builder.Append(" frags");
                                pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsgBaseScale;
                            }
                        }
                        else
                        {
                            // The player just won; don't have them fly off any winning frags. The victory message takes another part of the HUD
                        }
                    }
                    break;
            }

            // Activated for killMsgTime seconds at base scale. Update then lifts, grows and fades
            // the text.
            pd.KillsMsg.Position = new Vector2(bonusPos.X, bonusPos.Y);
            pd.KillsMsg.Activate(this);
            pd.KillsMsg.Deactivate(killMsgTime);
            pd.KillsMsg.Scale = pd.KillsMsgBaseScale;

            // Lead tracking is skipped in rounds mode.
            if (GameSettings.Instance.DeathMatchScenario != DeathMatchScenarioType.Rounds)
            {
                int maxScore = 0;
                // With no leader yet, maxScore is 0, so a first positive score hits the
                // greater-than branch and "takes the lead".
                if (leadingPlayers.Count > 0)
                {
                    maxScore = leadingPlayers[0].Stats.KillScore;
                }

                string msg = null;
                // Only positive scores can claim or share the lead. A player at zero or below can
                // only lose it.
                if (player.Stats.KillScore > 0)
                {
                    if (player.Stats.KillScore == maxScore)
                    {
                        // A tie is announced once. A player already in the list gets no repeat
                        // message.
                        if (!leadingPlayers.Contains(player))
                        {
                            leadingPlayers.Add(player);
                            msg = " is tied for the lead";
                        }
                    }
                    else if (player.Stats.KillScore > maxScore)
                    {
                        leadingPlayers.Clear();
                        leadingPlayers.Add(player);
                        msg = " takes the lead";
                    }
                }
                else if (player.Stats.KillScore < maxScore)
                {
                    // If this player was in the list, it is rebuilt. "lost the lead" is shown only
                    // when they were the only leader.
                    if (leadingPlayers.Contains(player))
                    {
                        if (leadingPlayers.Count == 1)
                        {
                            msg = " lost the lead";
                        }
                        leadingPlayers.Clear();

                        //Find first place other then the player.
                        int newMaxScore = int.MinValue;
                        foreach (Player pl in level.Players)
                        {
                            if (pl != player)
                            {
                                newMaxScore = Math.Max(newMaxScore, pl.Stats.KillScore); 
                            }
                        }
                        foreach (Player pl in level.DeadPlayers)
                        {
                            if (pl != player)
                            {
                                newMaxScore = Math.Max(newMaxScore, pl.Stats.KillScore);
                            }
                        }


                        // Every player at that score is added, living or dead, so ties are kept.
                        foreach (Player pl in level.Players)
                        {
                            if (newMaxScore == pl.Stats.KillScore)
                            {
                                leadingPlayers.Add(pl);
                            }
                        }
                        foreach (Player pl in level.DeadPlayers)
                        {
                            if (newMaxScore == pl.Stats.KillScore)
                            {
                                leadingPlayers.Add(pl);
                            }
                        }
                    }
                }

                // The announcement is the player's profile name followed by the lead text, in
                // white, for three seconds.
                if (msg != null)
                {
                    TxtMessage.Tint = Color.White;
                    TxtMessage.ClearBuilder();
                    TxtMessage.Builder.Append(player.Settings.ProfileStats.Name);
                    TxtMessage.Builder.Append(msg);
                    MessageApply(3);
                }
            }
        }

        /// <summary>
        /// Tiers by kill count: up to 4 gives tier 0, 5–9 tier 2, 10–15 tier 3, and 16 or more tier
        /// 4, which also counts a Devastation. ComboBonus grows by tier times amount, so 12 kills
        /// add 3 * 12 = 36 and 3 kills add 0.
        /// </summary>
        public void RegisterMultiKill(Vector3 worldPos, Player player, int amount)
        {
            int comboScale = 0;
            string bonusSoundEffect = null;
            string multiKillSoundEffect = null;
            if (amount <= 4)
            {
            }
            else if (amount <= 9)
            {
                bonusSoundEffect  = "bonus_1";
                multiKillSoundEffect = "multi_1";
                comboScale = 2;
            }
            else if (amount <= 15)
            {
                bonusSoundEffect  = "bonus_2";
                multiKillSoundEffect = "multi_2";
                comboScale = 3;
            }
            else
            {
                bonusSoundEffect  = "bonus_3";
                multiKillSoundEffect = "multi_3";
                comboScale = 4;
                player.Stats.Devastations++;
            }

            //Where the displayed bonus shows up
            Vector3 spawnPoint = player.Position + killMsgOffset;

            // Projects worldPos, the passed world position, rather than the player's position, to
            // place both texts.
            var bonusPos = Engine.Instance.Camera.Project(worldPos, Matrix.Identity);

            //Instantly add a displayer for said bonus
            var pd = Players[player.PlayerNumber];
            // A count is shown only above 4 kills. It reuses KillsMsg and replaces any deathmatch
            // kill text still on screen.
            if (amount > 4)
            {
                pd.KillsMsg.Position = new Vector2(bonusPos.X, bonusPos.Y);
                pd.KillsMsg.ClearBuilder();
                pd.KillsMsg.Builder.Append('+');
                pd.KillsMsg.AppendNumber(amount);
                pd.KillsMsg.Activate(this);
                pd.KillsMsg.Deactivate(killMsgTime);
                pd.KillsMsg.Scale = pd.KillsMsgBaseScale;
                pd.KillsMsgBaseSize = pd.KillsMsg.Font.MeasureString(pd.KillsMsg.Builder) * pd.KillsMsg.Scale;
            }

            player.Stats.ComboBonus += (comboScale * amount);

            // Same condition as amount > 4, since every tier above 4 kills has a comboScale of 2
            // or more.
            if (comboScale > 1)
            {
                pd.BonusMsg.Position = new Vector2(bonusPos.X, bonusPos.Y);

                // Stores the world position; Update lifts it over time and reprojects it.
                pd.bonusPos = worldPos;
                // Tier 2, 3 or 4 picks entry 0, 1 or 2.
                pd.BonusMsg.Text = bonusMessages[comboScale - 2];
                pd.BonusMsg.Scale = pd.BonusMsgBaseScale;
                pd.BonusMsgBaseSize = pd.BonusMsg.Font.MeasureString(bonusMessages[comboScale - 2]) * pd.BonusMsg.Scale;
                pd.BonusMsg.Activate(this);
                pd.BonusMsg.Deactivate(bonusMsgTime);

                // Both the bonus sound and the multi-kill sound play for every tier that shows a
                // title.
                Engine.Instance.Audio.Play(bonusSoundEffect);
                Engine.Instance.Audio.Play(multiKillSoundEffect);
            }
        }
        #endregion


        /// <summary>
        /// Fades the announcement, assigns trackers and blips, eases health bars, animates floating
        /// texts, refreshes the mode counter and places the stick sprites. It then lays out the
        /// weapons and calls base.Update last.
        /// </summary>
        public override void Update()
        {
            if (TxtMessage.IsActivated && level.TotalTimeInLevel > messageEndTime - messageFadeTime)
            {
                // Over the last messageFadeTime seconds, anim runs from 0 to 1: the scale grows to
                // double, the text rises up to three text heights and alpha falls to 0. For
                // example, 0.25 s before the end with a 0.5 s fade, anim = 0.5, the scale is 1.5x
                // and alpha is 127.
                var anim = (float)((level.TotalTimeInLevel - (messageEndTime - messageFadeTime)) / messageFadeTime);
                TxtMessage.Scale = messageBaseScale * (1 + anim);
                TxtMessage.Position = new Vector2(
                    messageBasePos.X - 0.5f * messageSizeUnscaled.X * TxtMessage.Scale.X,
                    messageBasePos.Y - anim * messageSizeUnscaled.Y * 3);
                TxtMessage.Alpha = (byte)(255f * (1f - anim));
            }

            // Trackers map one-to-one onto the first enemy ships by index. Leftover trackers get
            // null.
            for (int i = 0; i < ShipTrackers.Count; i++)
            {
                if (i < level.EnemyShips.Count)
                {
                    ShipTrackers[i].ShipToTrack = level.EnemyShips[i];
                }
                else
                {
                    ShipTrackers[i].ShipToTrack = null;
                }
            }
            if (level.EnemyShips.Count != 0)
            {
                lastEnemyShipTime = level.TotalTimeInLevel;
            }

            if (level.Enemies.Count > 0)
            {
                int startIndex = 0;
                // With more enemies than blips, a random start picks a window. For example, 50
                // enemies and 30 blips give a start from 0 to 19. Only blips without a target get
                // one, so existing assignments stay.
                if (level.Enemies.Count > EnemyBlips.Count)
                {
                    startIndex = level.Rand.Next() % (level.Enemies.Count - EnemyBlips.Count);
                }
                for (int i = 0; i < EnemyBlips.Count; i++)
                {
                    if (EnemyBlips[i].EnemyToTrack == null)
                    {
                        if (startIndex + i >= level.Enemies.Count)
                        {
                            break;
                        }
                        EnemyBlips[i].EnemyToTrack = level.Enemies[startIndex + i];
                    }
                }
            }

            foreach (HudPlayerElements playerInfo in Players)
            {
                if (playerInfo.Player.IsAlive)
                {
                    if (!playerInfo.HealthBar.IsActivated)
                    {
                        playerInfo.HealthBar.Activate(this);
                    }
                }
                else
                {
                    // A dead player's bar drops to zero and is deactivated once. The continue
                    // skips easing and visibility for that player.
                    playerInfo.HealthBar.Amount = 0;
                    if (!playerInfo.HealthBar.IsActivated)
                    {
                        continue;
                    }
                    playerInfo.HealthBar.Deactivate();
                    continue;
                }
                float rendered = playerInfo.HealthBar.Amount;
                float targetHP = (float)playerInfo.Player.HitPoints / (float)playerInfo.Player.Settings.GetHitPointsMax();
                float oldDist = targetHP - rendered;
                bool show = Math.Abs(oldDist) > hudTop;
                if (show)
                {
                    // Eases toward the target at twice the gap per second. For example, rendered
                    // 1.0, target 0.5 and TimeDelta 0.016 give 1.0 - 0.5 * 0.032 = 0.984. Once the
                    // gap is within hudTop, the value snaps to the target.
                    rendered = rendered + (targetHP - rendered) * Engine.Instance.TimeDelta * 2;
                }
                else
                {
                    rendered = targetHP;
                }
                playerInfo.HealthBar.Amount = rendered;

                if (rendered <= 0.4f || (oldDist > 0.1f && targetHP > rendered))
                {
                    // Pulses when health is 0.4 or lower, or when it is rising by more than 0.1.
                    // The oscillation is a triangle wave with a 0.5 s period: 1 at multiples of
                    // 0.5 and 0 at 0.25 past them.
                    float oscillation = Math.Abs((float)(level.TotalTimeInLevel % 0.5) - 0.25f) * 4f;
                    playerInfo.HealthBar.Tint = Color.Lerp(HealthBarColor, Color.White, oscillation);
                }
                else
                {
                    playerInfo.HealthBar.Tint = HealthBarColor;
                }

                var weapon = playerInfo.Player.CurrentWeapon;
                float targetAmmo = weapon.Settings.AmmoMax <= 0 ? 1f : 
                    (float)weapon.Ammo
                    / (float)weapon.Settings.AmmoMax;

                float ammoTime = 0;
                // Records the level time of each weapon change for this player.
                if (playerInfo.lastWeaponId != playerInfo.Player.currentWeaponId)
                {
                    playerInfo.weaponChangeTime = level.TotalTimeInLevel;
                    playerInfo.lastWeaponId = playerInfo.Player.currentWeaponId;
                }

                var isInputting = Input.ButtonDownMapped(playerInfo.Player.MapBtn(PlayerInput.ShowInfo));
                // The bar shows while easing, while below 0.4, or while the player holds the
                // mapped ShowInfo button.
                var useStatusBarExtra = show || rendered < 0.4f ? true : isInputting;
                ammoTime = (float)(level.TotalTimeInLevel - playerInfo.weaponChangeTime);

                playerInfo.HealthBar.Visible = useStatusBarExtra;
            }

            foreach (var playerInfo in Players)
            {
                if (playerInfo.BonusMsg.IsActivated)
                {
                    // timeAlive runs from 0 to 1 over bonusMsgTime. For example, with 0.5 s left
                    // of 2, it is 0.75: the scale is 1.75x, alpha is 63 and the lift is 2.25 world
                    // units.
                    float timeAlive = (bonusMsgTime - playerInfo.BonusMsg.TimeUntilDeactivate) / bonusMsgTime;
                    Vector3 spawnPoint = new Vector3(playerInfo.bonusPos.X, playerInfo.bonusPos.Y + timeAlive * 3, 0);

                    var bonusPos = Engine.Instance.Camera.Project(spawnPoint, Matrix.Identity);
                    // A fast sine of the remaining time sets how much the tint blends toward the
                    // player's colour.
                    float f = ((float)Math.Sin(playerInfo.BonusMsg.TimeUntilDeactivate * 16) + 1) * 0.5f;

                    playerInfo.BonusMsg.Scale = playerInfo.BonusMsgBaseScale * (1 + timeAlive);
                    playerInfo.BonusMsg.Position = new Vector2(bonusPos.X, bonusPos.Y);
                    // Centres the text horizontally and bottom-aligns it on the projected point,
                    // using the size stored when the bonus was registered.
                    playerInfo.BonusMsg.Position = new Vector2(bonusPos.X - playerInfo.BonusMsg.Scale.X * playerInfo.BonusMsgBaseSize.X * 0.5f, bonusPos.Y - playerInfo.BonusMsg.Scale.Y * playerInfo.BonusMsgBaseSize.Y);
                    playerInfo.BonusMsg.Alpha = (byte)(255 - 255 * timeAlive);
                    playerInfo.BonusMsg.Tint = Color.Lerp(Color.White, playerInfo.PlayerColor, f);
                }

                if (playerInfo.KillsMsg.IsActivated)
                {
                    float timeAlive = (killMsgTime - playerInfo.KillsMsg.TimeUntilDeactivate) / killMsgTime;
                    // Follows the player's current position and rises by up to
                    // WEAPON_STICK_DISPLAY_TIME world units over the text's life.
                    Vector3 spawnPoint = playerInfo.Player.Position + killMsgOffset + new Vector3(0, timeAlive * WEAPON_STICK_DISPLAY_TIME, 0);

                    var bonusPos = Engine.Instance.Camera.Project(spawnPoint, Matrix.Identity);

                    playerInfo.KillsMsg.Scale = playerInfo.KillsMsgBaseScale * (1 + timeAlive);
                    playerInfo.KillsMsg.Position = new Vector2(bonusPos.X - playerInfo.KillsMsg.Scale.X * playerInfo.KillsMsgBaseSize.X, bonusPos.Y - playerInfo.KillsMsg.Scale.Y * playerInfo.KillsMsgBaseSize.Y);
                    // The hue cycles twice per second of remaining time and is blended 40% over
                    // white.
                    playerInfo.KillsMsg.Tint = Color.Lerp(Color.White, ColourUtils.ColorHSV(playerInfo.KillsMsg.TimeUntilDeactivate * 2 % 1, 1, 1, 1), 0.4f);
                    // Fades out over the last second and stays opaque before that.
                    if (playerInfo.KillsMsg.TimeUntilDeactivate < 1)
                    {
                        playerInfo.KillsMsg.Alpha = (byte)(255 * playerInfo.KillsMsg.TimeUntilDeactivate);
                    }
                    else
                    {
                        playerInfo.KillsMsg.Alpha = 255;
                    }
                }
            }

            switch (GameSettings.Instance.Mode)
            {
                default:
                    break;
                case ThrongGameMode.DeathMatch:
                {
                    if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.Rounds)
                    {
                        // The text adds one to RoundCounter, so a RoundCounter of 2 with 5 rounds
                        // shows "3/5".
                        if (level.RoundCounter != lastRoundCounter)
                        {
                            lastRoundCounter = level.RoundCounter;
                            TxtProgressCounter.Text = string.Format("{0}/{1}", lastRoundCounter + 1, GameSettings.Instance.Status.DeathMatchRounds);
                        }
                    }
                    else if (GameSettings.Instance.DeathMatchScenario == DeathMatchScenarioType.TimeLimit)
                    {
                        // The time limit is in minutes. For example, 5 minutes after 75.4 s gives
                        // 300 - 75 = 225, shown as "03:45". The value never goes below zero.
                        int secondsLeft = Math.Max(GameSettings.Instance.Status.DeathMatchTimeLimit * 60 - (int)level.TotalTimeInLevel, 0);
                    
                        if (lastTimerSeconds != secondsLeft)
                        {
                            TxtProgressCounter.Text = string.Format("{0:D2}:{1:D2}", secondsLeft / 60, secondsLeft % 60);
                            lastTimerSeconds = secondsLeft;
                        }
                    }
                }
                break;
                case ThrongGameMode.Campaign:
                {
                    #region Progress Bar and Counter
                    float progress = 0;
                    // When the wave has a spawn maximum, progress is kills capped at that maximum:
                    // 12 killed of 20 gives 0.6.
                    if (level.EnemiesSpawnedInWaveMax > 0)
                    {
                        progress = (float)Math.Min(level.EnemiesKilledInRound, level.EnemiesSpawnedInWaveMax)
                                     / (float)(level.EnemiesSpawnedInWaveMax);
                    }
                    else
                    {
                        // Otherwise progress is the share of hit points removed from the current
                        // round's wave. Active enemies count their current HP, unspawned ones
                        // their full HP including per-player extra, and other spawned ones
                        // nothing. For example, a maximum of 300 with 90 left gives 0.7.
                        float hpMax = 0;
                        float hpRemaining = 0;
                        List<ThrongEntity> waveEntities;
                        if (level.WaveEntitiesToAdd.TryGetValue(level.CurrentRound, out waveEntities))
                        {
                            if (waveEntities.Count > 0)
                            {
                                foreach (ThrongEntity entity in waveEntities)
                                {
                                    EnemyShip enemy = entity as EnemyShip;
                                    float hpEnemyMax = enemy.Settings.HitPointsMax + enemy.Settings.PerPlayerExtraHP * (GameSettings.Instance.Players.Count - 1);
                                    hpMax += hpEnemyMax;
                                    if (enemy.IsActivated)
                                    {
                                        hpRemaining += enemy.HitPoints;
                                    }
                                    else if (!enemy.HasSpawned)
                                    {
                                        hpRemaining += hpEnemyMax;
                                    }

                                }
                                progress = 1 - hpRemaining / hpMax;
                            }
                            else
                            {
                                progress = 0;
                            }
                        }
                        else
                        {
                            progress = 0;
                        }
                    }

                    EnemyCountBar.Amount = progress;

                    // The campaign round text is rewritten only on change. From 10 up, it uses the
                    // two-digit position.
                    if (level.CurrentRound != lastRoundCounter)
                    {
                        lastRoundCounter = level.CurrentRound;
                        TxtProgressCounter.Text = string.Format("{0}", level.CurrentRound);
                    }

                    if (lastRoundCounter > 9)
                    {
                        TxtProgressCounter.Position = roundCounterPos2Digit;
                    }
                    else
                    {
                        TxtProgressCounter.Position = roundCounterPos1Digit;
                    }

                    // The progress HUD is hidden on level 0 in campaign mode.
                    bool roundCounterIsProgress = GameSettings.Instance.CurrentLevelId == 0 && GameSettings.Instance.Mode == ThrongGameMode.Campaign;

                    TxtProgressCounter.Visible = !roundCounterIsProgress;
                    ProgressCircle.Visible = !roundCounterIsProgress;
                    EnemyCountBar.Visible = !roundCounterIsProgress;

                    #endregion
                }
                break;
            }

            // The left stick is drawn while in use or when its style is DrawOnly.
            if (TouchTwinStick.UsingLeftStick || TouchTwinStick.LeftStickStyle == TouchStickStyle.DrawOnly)
            {
                StickLeft.Visible = true;
                StickLeft.Offset = TouchTwinStick.leftStartLocation;
                if (TouchTwinStick.leftStickDirection != Vector2.Zero)
                {
                    StickLeftDirn.Visible = true;
                    StickLeftDirn.Offset = TouchTwinStick.leftStartLocation;
                    // The rotation negates Atan2 of the direction, so a direction of (0, 1) gives
                    // -π/2.
                    StickLeftDirn.RotRadians = (float)-Math.Atan2(TouchTwinStick.leftStickDirection.Y, TouchTwinStick.leftStickDirection.X);
                }    
                else
                {
                    StickLeftDirn.Visible = false;
                }
            }
            else
            {
                StickLeft.Visible = false;
                StickLeftDirn.Visible = false;
            }

            // The right stick also stays drawn while the fan timer runs, so the fan has its ring
            // as an anchor.
            if (TouchTwinStick.UsingRightStick || TouchTwinStick.RightStickStyle == TouchStickStyle.DrawOnly || timeToDisplayStickWeapons > 0)
            {
                StickRight.Visible = true;
                StickRight.Offset = TouchTwinStick.rightStartLocation;
                if (TouchTwinStick.rightStickDirection != Vector2.Zero)
                {
                    StickRightDirn.Visible = true;
                    StickRightDirn.Offset = TouchTwinStick.rightStartLocation;
                    StickRightDirn.RotRadians = (float)-Math.Atan2(TouchTwinStick.rightStickDirection.Y, TouchTwinStick.rightStickDirection.X);
                }
                else
                {
                    StickRightDirn.Visible = false;
                }

                // While the right stick is held or drawn always, the timer stays full.
                // SetWeaponIconPositions blocks the fan while the stick is in use, so it appears
                // after release and drains by TimeDelta.
                if (TouchTwinStick.UsingRightStick || TouchTwinStick.RightStickStyle == TouchStickStyle.DrawOnly)
                {
                    timeToDisplayStickWeapons = WEAPON_STICK_DISPLAY_TIME;
                }
                else
                {
                    timeToDisplayStickWeapons -= Engine.Instance.TimeDelta;
                }
            }
            else
            {
                StickRight.Visible = false;
                StickRightDirn.Visible = false;
            }

            // Runs after the stick block, so the fan uses this frame's StickRight offset and
            // timer.
            SetWeaponIconPositions();

            // Called last, after all component state for the frame is set.
            base.Update();
        }
    }
}
