/*
 * Runs the game's main menu screen and also holds the static routines that load and save player
 * status and options and that build, start and advance levels. LoadUserDataOnceOff reads
 * GameStatus.bin and GameOptions.xml through Engine.Instance.SaveDevice while holding a lock on
 * that device. It falls back to CreateDefaultGameStatus and then pushes the options into audio,
 * vibration and stick settings; SaveStatus and SaveOptions write the data back under the same
 * lock. The screen instance records sprite and item positions in Initialize, replays an intro
 * animation timed from activateTime on each Update, and scrolls daily messages from OnlineScores
 * across the screen, reacting to taps and left drags. StartLevel, LoadCurrentLevel and NextLevel
 * read GameSettings.Instance.Mode and the current level index, then register fresh level screens
 * and activate them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Arands.Core;
using Arands.GameState;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Phone.Tasks;

using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Throng
{
    /// <summary>
    /// Menu screen whose item handlers, intro animation and message ticker are instance state.
    /// IsFreeVersion, IsResumingGame, IsLoadingLevel and the serializers are static and shared with
    /// the load, save and level routines further down.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        // Properties
        public static bool IsFreeVersion = false;
        /// <summary>
        /// Built once when the type is first used and reused by both LoadOptionsFromStream and
        /// SaveOptionsToStream.
        /// </summary>
        private static XmlSerializer optionsSerializer = new XmlSerializer(typeof(GameOptions));
        /// <summary>
        /// Stays null until the XML status format is first needed; LoadStatusFromStream and
        /// SaveStatus(Stream) each create it on demand.
        /// </summary>
        private static XmlSerializer statusSerializer;
        /// <summary>
        /// Read by LoadStatusFromStream: while this is false, a saved in-progress level already at
        /// EndingGameOver is dropped on load.
        /// </summary>
        public static bool IsResumingGame = false;
        /// <summary>
        /// Selects the status format for both load and save, so the two always agree: true uses
        /// GameStatus.Read and Write over binary streams, false uses XML serialization.
        /// </summary>
        private static bool binaryStatusFile = true;
        /// <summary>
        /// True for the span of LoadCurrentLevel, set at its start and cleared at its end.
        /// </summary>
        public static bool IsLoadingLevel = false;

        // Fields
        private bool firstUpdate = true;
        /// <summary>
        /// Running clock in seconds, advanced by TimeDelta in Update; it drives the decal sway and
        /// the title wobble, and TransitionIn resets it to this same starting value.
        /// </summary>
        private double animTime = 27;
        public string FontName = "UI\\MenuFont";
        /// <summary>
        /// Invoked by ExitGameSelected and NavigateBack; while it is null both do nothing.
        /// </summary>
        public SimpleAction ExitGameMethod;

        #region MenuImage

        /// <summary>
        /// Each menu item's left edge and width as laid out, captured once in Initialize so the
        /// slide-in animation always brings items back to their resting X.
        /// </summary>
        private float[] textItemLeft;
        private float[] textItemWidth;
        /// <summary>
        /// Looked up by name in Initialize; their Offset and Scale at that moment become the
        /// resting values in the fields below.
        /// </summary>
        private Component2DSprite titleSprite, decalSprite;
        private Vector2 decalSpritePos;
        private Vector2 titleSpriteScale;
        private Vector2 titleSpritePos;
        /// <summary>
        /// Text object of the _FullVersion item, hidden by UpdateFullVersionButtonStatus once
        /// Status.FV is true.
        /// </summary>
        private ClickableAnimatedText fullVerButton;
        private ClickableAnimatedText editProfileButton;
        /// <summary>
        /// Value of animTime at the last activation; Update measures the intro animation as
        /// animTime minus this value.
        /// </summary>
        private double activateTime;

        #endregion

        #region DailyMessage

        /// <summary>
        /// Messages that passed the status filter in InitDailyMessages, sorted by Name; its count
        /// gates all ticker movement in Update.
        /// </summary>
        List<DailyMessage> messageList = new List<DailyMessage>();
        ClickableAnimatedText message;
        /// <summary>
        /// Horizontal ticker speed: Update subtracts messageSpeed * 0.02 each frame, so the ticker
        /// moves 2 units at the default of 100 and 10 units after a drag sets it to 500.
        /// </summary>
        private float messageSpeed = 100;
        private const float messageSpeedDefault = 100;
        /// <summary>
        /// Index into messageList of the message on screen, or -1 before one is chosen.
        /// </summary>
        private int messageId = -1;
        /// <summary>
        /// Where each message starts scrolling from: the Message object's laid-out position shifted
        /// right by messageSpeedDefault, which is 100 units.
        /// </summary>
        private Vector2 messageStartPos;
        /// <summary>
        /// messageCurrentX is a float so fractional steps add up even though the drawn position is
        /// rounded to an int; once it drops below messageEndX the next message is loaded.
        /// </summary>
        private float messageCurrentX, messageEndX;
        /// <summary>
        /// Touch state for the ticker: set in MessageTapDown, updated in Update while the finger
        /// stays on the text, and read in MessageTapped to tell a drag from a tap.
        /// </summary>
        private Vector2 tapDownPos = Vector2.Zero;
        private bool isTapDownMessage, isDraggingMessage;

        #endregion


        /// <summary>
        /// Disables back navigation, stops updates and drawing from passing through to screens
        /// beneath, and sets the menu sound names.
        /// </summary>
        public MainMenuScreen()
        {
            this.CanNavigateBack = false;
            this.PassUpdate = false;
            this.PassDraw = false;
            this.SfxItemChanged = "menu_up_down";
            this.SfxScreenForward = "menu_forward";
            this.SfxScreenBack = "menu_back";
            minAspectRatio = 1.666666666f;

            // Registers this instance for purchase notifications, so OnPurchaseStateChange can run
            // at any point after construction.
            BillingHelper.OnPurchaseStateChange += OnPurchaseStateChange;
        }

        #region Item Event methods

        /// <summary>
        /// Stores the item's Data as the game mode; Data must hold a boxed ThrongGameMode, or the
        /// unboxing cast throws InvalidCastException.
        /// </summary>
        public void GameModeSelected(MenuScreen.Item itm)
        {
            GameSettings.Instance.Mode = (ThrongGameMode)itm.Data;
        }

        public void ExitGameSelected(MenuScreen.Item itm)
        {
            if (!object.ReferenceEquals(this.ExitGameMethod, null))
            {
                this.ExitGameMethod.Invoke();
            }
        }

        /// <summary>
        /// A back request behaves exactly like the exit item: it runs ExitGameMethod when one is
        /// set.
        /// </summary>
        public override void NavigateBack()
        {
            if (!object.ReferenceEquals(this.ExitGameMethod, null))
            {
                this.ExitGameMethod.Invoke();
            }
        }

        #endregion

        /// <summary>
        ///  Performs all the game status initialisation for when the game is loaded or restarted
        /// </summary>
        public static void LoadUserDataOnceOff()
        {
            // Save Game Stuff in its own system
            if (!object.ReferenceEquals(Engine.Instance.SaveDevice, null))
            {
                // Holding the device lock across status and options loading keeps SaveStatusMethod
                // and SaveOptionsMethod, which take the same lock, from writing while these files
                // are read.
                lock (Engine.Instance.SaveDevice)
                {
                    // Load Status
                    try
                    {
                        // Any exception from the load is swallowed; the null checks below then
                        // cover a missing or unreadable file as well as a status without level
                        // lists.
                        AttemptLoadStatusFile("GameStatus.bin");
                    }
                    catch (Exception) { }

                    if (object.ReferenceEquals(GameSettings.Instance.Status, null) ||
                        object.ReferenceEquals(GameSettings.Instance.Status.LevelLists, null))
                    {
                        // A fresh install ends up here: no status file means Status stays null, so
                        // the eight-level default is installed.
                        GameSettings.Instance.Status = MainMenuScreen.CreateDefaultGameStatus();
                    }

                    try
                    {
                        // Requests a fullscreen ad only when Status.FV is false and no refresh has
                        // happened yet; Update's first pass makes the same check, so whichever
                        // runs first triggers the request.
                        if (!GameSettings.Instance.Status.FV && AdManager.Instance.AdRefreshCount == 0)
                        {
                            AdManager.Instance.RefreshFullscreenAd();
                        }
                    }
                    catch (Exception) { }

                    // Load Options
                    try
                    {
                        var fileName = "GameOptions.xml";
                        // The options file is optional: without it, GameSettings.Instance.Options
                        // keeps whatever it already held.
                        if (Engine.Instance.SaveDevice.FileExists(Engine.Instance.GameName, fileName))
                        {
                            Engine.Instance.SaveDevice.Load(Engine.Instance.GameName, fileName, LoadOptionsFromStream);
                        }
                    }
                    catch (Exception) { }
                }
                // Set after the lock is released so that IsFreeVersion matches the loaded or
                // default status.
                IsFreeVersion = !GameSettings.Instance.Status.FV;
            }

            // setup audio and ctrl prefs
            try
            {
                // Runs even when there is no save device, applying whatever options are current;
                // any failure is swallowed.
                GameOptions opts = GameSettings.Instance.Options;

                // Stored levels are divided by 10, so an SfxLevel of 4 gives an effect volume of
                // 0.4.
                Engine.Instance.Audio.SetVolumeFX(opts.SfxLevel / 10f);
                Engine.Instance.Audio.SetVolumeSongs(opts.MusicLevel / 10f);

                Input.VibrationEnabled = opts.VibrationEnabled;

                TouchTwinStick.LeftStickStyle = opts.ControlStyleLeft;
                TouchTwinStick.RightStickStyle = opts.ControlStyleRight;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called by BillingHelper for any item. IsFreeVersion follows isPurchased for every item
        /// id, but Status.FV changes, the button refreshes and the status is saved only for the
        /// full-version item and only when the value differs, so repeated notifications do not save
        /// again.
        /// </summary>
        public void OnPurchaseStateChange(string itemId, bool isPurchased)
        {
            MainMenuScreen.IsFreeVersion = !isPurchased;
            if (itemId == BillingHelper.FULL_VERSION && GameSettings.Instance.Status.FV != isPurchased)
            {
                GameSettings.Instance.Status.FV = isPurchased;
                UpdateFullVersionButtonStatus();
                MainMenuScreen.SaveStatus();

            }
        }

        void UpdateFullVersionButtonStatus()
        {
            // fullVerButton is null before Initialize, or when the _FullVersion text object is not
            // a ClickableAnimatedText.
            if (!object.ReferenceEquals(this.fullVerButton, null))
            {
                this.fullVerButton.Visible = !GameSettings.Instance.Status.FV;
            }
        }
        
        /// <summary>
        /// Loads through LoadStatusFromStream, which sets GameSettings.Instance.Status, or sets it
        /// to null on a read error; the return value reports whether a status is now present.
        /// </summary>
        private static bool AttemptLoadStatusFile(string fileName)
        {
            Engine.Instance.SaveDevice.Load(Engine.Instance.GameName, fileName, LoadStatusFromStream);
            return !object.ReferenceEquals(GameSettings.Instance.Status, null);
        }

        /// <summary>
        /// Re-arms the intro animation on every activation: activateTime marks its start, and the
        /// title is raised by messageSpeedDefault (100 units) to match the -100 start of the title
        /// slide in Update.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            // Turns highscores and analytics back on; LoadCurrentLevel switches both off while a
            // level loads.
            Highscores.HighscoreComponent.Global.Enabled = true;
            Analytics.ForceDisableSending = false; // ok to send analytics now

            activateTime = animTime;
            this.titleSprite.Offset = new Vector2(this.titleSpritePos.X, this.titleSpritePos.Y - messageSpeedDefault);
            // Moves the decal down 300 units to start; Update then keeps its vertical offset at
            // its stored position plus decalOffsetY.
            this.decalSprite.Offset = new Vector2(this.decalSpritePos.X, this.decalSpritePos.Y + 300);

            // A stored receipt can set Status.FV here even if no purchase event arrived; the
            // status is saved at once so the next launch loads it.
            if (!GameSettings.Instance.Status.FV && BillingHelper.FullVersionReceiptExists())
            {
                GameSettings.Instance.Status.FV = true;
                SaveStatus();
            }
            UpdateFullVersionButtonStatus(); 
            if (!object.ReferenceEquals(this.message, null))
            {
                this.message.Position = this.messageStartPos;
            }
        }


        /// <summary>
        /// Loads the layout from Screens/MainMenuScreen through base.Initialize, records resting
        /// positions, wires each named menu item, then prepares online ads and messages. Each
        /// lookup result is dereferenced, so the layout has to provide the _Play, _Options,
        /// _Extras, _FullVersion and _Profile items and the Title, Decal and Message objects.
        /// </summary>
        public override void Initialize()
        {
            this.ObjectSettingsFile = "Screens/MainMenuScreen";
            base.Initialize();

            #region MenuImage

            this.titleSprite = this.Get<Component2DSprite>("Title");
            this.titleSpriteScale = this.titleSprite.Scale;
            this.titleSpritePos = this.titleSprite.Offset;
            this.decalSprite = this.Get<Component2DSprite>("Decal");
            this.decalSpritePos = this.decalSprite.Offset;

            // Sized to Items.Count so that Update's slide loop can index both arrays by item
            // position.
            this.textItemLeft = new float[this.Items.Count];
            this.textItemWidth = new float[this.Items.Count];
            for (int i = 0; i < this.Items.Count; i++)
            {
                this.textItemLeft[i] = this.Items[i].TextObj.DestRect.Left;
                this.textItemWidth[i] = this.Items[i].TextObj.DestRect.Width;
            }

            MenuScreen.Item item;

            item = this.GetMenuItemEndsWith("_Play");
            item.OnItemSelected = PlayClicked;

            MenuScreen.Item optionsItem = base.GetMenuItemEndsWith("_Options");
            // The Options, Extras and Profile items simply switch to a named screen; Play and
            // FullVersion run handlers instead.
            optionsItem.TargetState = Engine.Instance.GameScreens["Options"];

            MenuScreen.Item extrasItem = base.GetMenuItemEndsWith("_Extras");
            extrasItem.TargetState = Engine.Instance.GameScreens["StatsAndHelp"];

            item = this.GetMenuItemEndsWith("_FullVersion");
            item.OnItemSelected = FullVersionClicked;
            // The as cast leaves fullVerButton null when the text object is another type, and
            // UpdateFullVersionButtonStatus checks for that.
            fullVerButton = item.TextObj as ClickableAnimatedText;

            item = this.GetMenuItemEndsWith("_Profile");
            item.TargetState = Engine.Instance.GameScreens["EditProfile"];
            editProfileButton = item.TextObj as ClickableAnimatedText;

            this.message = this.Get<ClickableAnimatedText>("Message");
            this.message.DrawButtonBorder = false;
            this.messageStartPos = new Vector2(this.message.Position.X + messageSpeedDefault, this.message.Position.Y);
            #endregion


            // There are three cases: a refresh already running gets the callback attached; assets
            // that are neither available nor refreshing start a refresh with the callback; assets
            // already present are used at once. In every case ads and messages are set up through
            // OnlineAssetsRefreshed.
            if (OnlineScores.AssetsAreRefreshing)
            {
                OnlineScores.OnAssetsRefreshed = OnlineAssetsRefreshed;
            }
            else if (!OnlineScores.AssetsAreAvailable)
            {
                OnlineScores.OnAssetsRefreshed = OnlineAssetsRefreshed;
                OnlineScores.RefreshAssets();
            }
            else
            {
                OnlineAssetsRefreshed();
            }

            base.Initialize();
        }

        private void OnlineAssetsRefreshed()
        {
            // Called either directly from Initialize or later as the OnlineScores refresh
            // callback.
            InitAds();
            InitDailyMessages();
        }

        private void InitAds()
        {
            // Returns early only when assets are missing and a refresh is still running; otherwise
            // the AdProviders metadata is handed to AdManager.
            if (!OnlineScores.AssetsAreAvailable && OnlineScores.AssetsAreRefreshing)
            {
                return; // fail gracefully
            }

            var ads = OnlineScores.GetAssetMeta("AdProviders");
            AdManager.Instance.SetProviders(ads);
        }

        /// <summary>
        /// Rebuilds the ticker list from DailyMessage assets each time assets refresh. Entries with
        /// an empty key or value are skipped, the rest are filtered by status and sorted by Name,
        /// and one becomes current. Example: with names A, B* and C the sorted order is unchanged,
        /// B* is found at index 1 and shown first; without a star, Random picks any index from 0 to
        /// Count - 1.
        /// </summary>
        private void InitDailyMessages()
        {
            this.messageList.Clear();
            // -1 marks that no message is current, so the star search below can tell whether it
            // found one.
            this.messageId = -1;

            var assets = OnlineScores.GetAssetMetasByType(OnlineScores.AssetType.DailyMessage);
            foreach (var asset in assets)
            {
                if (!String.IsNullOrEmpty(asset.Value) &&
                    !String.IsNullOrEmpty(asset.Key))
                {
                    // The asset key becomes the message Name, which is used for sorting and for
                    // the star check.
                    var dailyMsg = new DailyMessage(asset.Key, asset.Value);
                    // A message is kept when its status is Enabled, when it is free-only and the
                    // game runs as free or trial, or when it is full-only and the game runs as
                    // neither.
                    if (dailyMsg.Status == MessageStatus.Enabled ||
                        (dailyMsg.Status == MessageStatus.EnabledInFreeVersion && (IsFreeVersion || Engine.Instance.IsTrialMode)) ||
                        (dailyMsg.Status == MessageStatus.EnabledInFullVersion && !IsFreeVersion && !Engine.Instance.IsTrialMode))
                    {
                        this.messageList.Add(dailyMsg);
                    }
                }
            }

            if (messageList.Count > 0)
            { 
                // String.Compare here is culture-sensitive; this order is also the order Update
                // cycles through after the first message.
                this.messageList.Sort(
                    (m1, m2) => String.Compare(m1.Name, m2.Name));

                // we have a message, update controls so it can potentiall be displayed
                for (int i = 0; i < messageList.Count; i++)
                {
                    if (messageList[i].Name.EndsWith("*"))
                    {
                        messageId = i; // setting a * at the end of the key in the map file
                                       // ensures this message gets displayed
                        break;
                    }
                }
                if (messageId < 0)
                {
                    // no specific message selected, pick one at random
                    Random r = new Random();
                    messageId = r.Next(messageList.Count);
                }

                // The text is set before UpdateDestRectSize so the measured width, and messageEndX
                // derived from it, fit this message: a message 300 wide stops scrolling at X =
                // -400.
                message.Text = messageList[messageId].Message;
                message.Position = this.messageStartPos;

                this.message.UpdateDestRectSize();
                this.messageCurrentX = this.messageStartPos.X;
                this.messageEndX = -(this.message.DestRect.Width + 100);
                // Tap handlers are attached only when there is a message; with an empty list the
                // ticker gets no handlers and Update leaves it where it is.
                this.message.MouseDownAction = MessageTapDown;
                this.message.ClickedAction = MessageTapped;
            }
        }

        /// <summary>
        /// Also called from MessageTapped with null, which works because itm is not read.
        /// </summary>
        private void FullVersionClicked(MenuScreen.Item itm)
        {
            Engine.Instance.GameScreens["FullVersion"].Activate();
        }

        /// <summary>
        /// Sets campaign mode before opening level select; a player who has not yet entered a name
        /// is also sent to EditProfile, which is activated after LevelSelect.
        /// </summary>
        private void PlayClicked(MenuScreen.Item itm)
        {
            GameSettings.Instance.Mode = ThrongGameMode.Campaign;
            Engine.Instance.GameScreens.GetScreen<GameScreen>("LevelSelect").Activate();

            if (!GameSettings.Instance.Status.HasEnteredName)
            {
                Engine.Instance.GameScreens.GetScreen<GameScreen>("EditProfile").Activate();
            }
        }

        private void PlayDMClicked(MenuScreen.Item itm)
        {
            // Sets death-match mode and opens PlayerSelect.
            GameSettings.Instance.Mode = ThrongGameMode.DeathMatch;
            Engine.Instance.GameScreens.GetScreen<GameScreen>("PlayerSelect").Activate();
        }
        #region Update and Draw methods
        /// <summary>
        /// Each frame this advances animTime, repositions the decal, plays the intro animation for
        /// up to 7 s after activation, tracks drags on the ticker and scrolls it.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Runs once per screen instance and makes the same ad check as LoadUserDataOnceOff, so
            // a refresh already counted there skips this request.
            if (firstUpdate)
            {
                // fullscreen refresh scheduled here
                if (!GameSettings.Instance.Status.FV && AdManager.Instance.AdRefreshCount == 0)
                {
                    AdManager.Instance.RefreshFullscreenAd();
                }
                firstUpdate = false;
            }

            this.animTime += Engine.Instance.TimeDelta;

            // Triangle wave from 0 to 1 to 0 with a period of 10 s (0.2 Hz), smoothed, then moved
            // down into -10..0; decalOffsetX swings the decal sideways by up to 10 units.
            float decalOffsetX = 1f + (MathHelper.SmoothStep(0f, 1f,
                (float)Math.Abs(((animTime * 0.2) % 2) - 1)) - 1f) * 10f;
            // Same shape as decalOffsetX with a 4 s period and half a period of phase offset; it
            // moves the decal up and down.
            float decalOffsetY = 1f + (MathHelper.SmoothStep(0f, 1f,
                (float)Math.Abs(((animTime * 0.5 + 1) % 2) - 1)) - 1f) * 10f;

            // Seconds since the last OnActivate. The decal slides in from +300 over the first 0.5
            // s, the items over roughly the first second, and the title drops over 0.5 s and
            // wobbles until 7 s.
            double aniStepTime = (animTime - activateTime);
            if (aniStepTime < 0.5)
            {
                // At aniStepTime 0.25 the SmoothStep input is 0.5, giving an extra 150 units of
                // offset; at 0.5 s it reaches 0 and this branch stops running.
                decalOffsetX += MathHelper.SmoothStep(300f, 0f, (float)aniStepTime * 2f);
            }
            this.decalSprite.Offset =
                new Vector2(this.decalSpritePos.X + decalOffsetX,
                    this.decalSpritePos.Y + decalOffsetY);

            if (aniStepTime < 7)
            {
                // Wobble amplitude, up to 0.25 of scale. Within the 7 s window the base 4 - 1.3√t
                // stays above about 0.56 (at t = 7, √7 ≈ 2.65), so Math.Pow never gets a negative
                // base, which with this non-integer exponent would return NaN.
                float wobble = (float)Math.Sin(Math.Pow(4 - Math.Sqrt(aniStepTime) * 1.3, 3.6477) * 0.02) * 0.25f;
                // wobbleX and wobbleY are smoothed triangle waves in -1..0 with a period of 2/3 s,
                // offset by 0.75 in phase (three eighths of a period), so the title stretches in X
                // and Y out of step with each other.
                float wobbleX = MathHelper.SmoothStep(0f, 1f,
                    (float)Math.Abs(((animTime * 3) % 2) - 1)) - 1f;
                float wobbleY = MathHelper.SmoothStep(0, 1f,
                    (float)Math.Abs(((animTime * 3 + 0.75) % 2) - 1)) - 1f;
                this.titleSprite.Scale = new Vector2(this.titleSpriteScale.X + wobbleX * wobble, this.titleSpriteScale.Y + wobbleY * wobble);

                if (aniStepTime < 1)
                {
                    for (int i = 0; i < this.Items.Count; i++)
                    {
                        // Staggers the items: item i begins moving at i * 0.125 s and takes 0.5 s,
                        // so item 0 moves from 0 to 0.5 s and item 2 from 0.25 to 0.75 s.
                        float slideAmount = MathHelper.Clamp(
                            (float)aniStepTime * 2 - i * 0.25f, 0, 1);
                        float startX = 0;
                        // Items whose left edge lies left of center start at X = -width, just off
                        // the left edge; the others start at their left edge plus ScreenWidth, off
                        // the right edge.
                        if (this.textItemLeft[i] < Engine.Instance.ScreenWidth / 2)
                        {
                            startX = -textItemWidth[i] - this.textItemLeft[i];
                        }
                        else
                        {
                            startX = Engine.Instance.ScreenWidth;
                        }

                        float slideX = MathHelper.SmoothStep(
                            startX,
                           0, slideAmount);

                        Component2DText textObj = this.Items[i].TextObj;
                        Vector2 pos = textObj.Position;
                        // Only X is animated; Y stays as laid out.
                        textObj.Position = new Vector2(this.textItemLeft[i] + slideX, pos.Y);
                    }

                    if (aniStepTime < 0.5)
                    {
                        // The title starts 100 units above its resting offset and settles by 0.5
                        // s; OnActivate set the same -100 start, so the first frame does not jump.
                        float titleOffsetY = MathHelper.SmoothStep(-100f, 0f, (float)aniStepTime * 2f);
                        this.titleSprite.Offset =
                            new Vector2(this.titleSpritePos.X, this.titleSpritePos.Y + titleOffsetY);
                    }
                }
            }

            if (isTapDownMessage)
            {
                // A drag counts when the finger is more than 50 units left of where it went down
                // and has moved more than 10 units left since the last frame; the ticker then runs
                // at 500 until the next message resets the speed to 100.
                if (Input.MouseX - (int)this.tapDownPos.X < -50 &&
                    Input.MouseDX < -10)
                {
                    // dragged
                    isDraggingMessage = true;
                    messageSpeed = 500;
                }

                // Moving off the message ends tracking, so later movement elsewhere cannot speed
                // up the ticker.
                if (!this.message.DestRect.Contains(Input.MouseX, Input.MouseY))
                {
                    isTapDownMessage = false;
                }
            }

            if (messageList.Count > 0)
            {
                // The step is per frame and is not scaled by TimeDelta.
                messageCurrentX -= messageSpeed * 0.02f;
                message.Position = new Vector2((int)messageCurrentX, (int)messageStartPos.Y);
                // Once the text has left the screen, the next message in sorted order is loaded,
                // wrapping with %: with 3 messages, index 2 goes to 0. Width and end point are
                // measured again for the new text, and the speed returns to the default.
                if (messageCurrentX < messageEndX)
                {
                    messageId++;
                    messageId %= messageList.Count;
                    message.Text = messageList[messageId].Message;
                    message.Position = this.messageStartPos;
                    messageCurrentX = this.messageStartPos.X;

                    message.UpdateDestRectSize();
                    messageEndX = -(this.message.DestRect.Width + 100);
                    this.messageSpeed = messageSpeedDefault;
                }
            }
        }

        private void MessageTapDown(Vector2 pos)
        {
            // Records the press point that Update compares against to detect a left drag.
            tapDownPos = pos;
            isTapDownMessage = true;
        }

        /// <summary>
        /// A click that ends a drag is consumed only to clear isDraggingMessage. Otherwise the tap
        /// is logged and the current message's Action runs; any exception, such as a Target that is
        /// not a valid Uri, is swallowed.
        /// </summary>
        private void MessageTapped(Vector2 pos)
        {
            if (isDraggingMessage)
            {
                isDraggingMessage = false;
                return;
            }

            if (messageList.Count > 0)
            {
                OnlineScores.LogStat(OnlineScores.CustomStat.MessageTapped);

                try
                {
                    var dm = messageList[messageId];
                    switch (dm.Action)
                    {
                        case MessageTapAction.ShowFullVersion:
                            FullVersionClicked(null);
                            break;
                        case MessageTapAction.ShowWebPage:
                            var webTask = new WebBrowserTask();
                            webTask.Uri = new Uri(dm.Target);
                            webTask.Show();
                            break;
                        case MessageTapAction.ShowRatingsPage:
                            var ratingsTask = new MarketplaceReviewTask();
                            ratingsTask.Show();
                            break;
                        case MessageTapAction.ShowMarketplaceApp:
                            var marketTask = new MarketplaceDetailTask();
                            marketTask.ContentType = MarketplaceContentType.OtherApps;
                            marketTask.ContentIdentifier = dm.Target;
                            marketTask.Show();
                            break;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Resets animTime and places the camera at z 42, turned half a turn about Y, with position
        /// and target equal so nothing moves at the start.
        /// </summary>
        public override void TransitionIn(bool forwards)
        {
            base.TransitionIn(forwards);

            this.animTime = 27;

            Engine.Instance.Camera.Enabled = true;
            Engine.Instance.Camera.Rotation = new Vector3(0, MathHelper.Pi, 0);
            Engine.Instance.Camera.Mode = CameraMode.Free;
            Engine.Instance.Camera.FollowSpeed = 1;
            Engine.Instance.Camera.Position = new Vector3(0, 0, 42);
            Engine.Instance.Camera.TargetPos = new Vector3(0, 0, 42);
        }

        /// <summary>
        /// Starts song 0 only when it is not already playing, so returning to the menu does not
        /// restart the music.
        /// </summary>
        protected override void OnTransitionInComplete()
        {
            base.OnTransitionInComplete();

            if (!Engine.Instance.Audio.IsSongPlaying(0))
            {
                Engine.Instance.Audio.PlaySong(0, 0.5f);
            }
        }

        #endregion

        #region Load And Save methods

        /// <summary>
        /// DTD processing is prohibited and the resolver is null, so the reader rejects DOCTYPE
        /// declarations and fetches no external resources.
        /// </summary>
        private static XmlReader CreateSafeXmlReader(Stream reader)
        {
            var settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            return XmlReader.Create(reader, settings);
        }

        /// <summary>
        /// A null result from the as cast leaves the existing options untouched. In recording mode,
        /// the loaded levels are replaced with SfxLevel 4 and MusicLevel 0 after every load.
        /// </summary>
        private static void LoadOptionsFromStream(Stream reader)
        {
            GameOptions opts;
            using (var xmlReader = CreateSafeXmlReader(reader))
            {
                opts = MainMenuScreen.optionsSerializer.Deserialize(xmlReader) as GameOptions;
            }
            if (!object.ReferenceEquals(opts, null))
            {
                GameSettings.Instance.Options = opts;
                if (GameSettings.Instance.IsRecordingMode)
                {
                    GameSettings.Instance.Options.SfxLevel = 4;
                    GameSettings.Instance.Options.MusicLevel = 0;
                }
            }
        }
        /// <summary>
        /// Serializes straight to the stream; LoadOptionsFromStream reads the result back through
        /// CreateSafeXmlReader.
        /// </summary>
        private static void SaveOptionsToStream(Stream writer)
        {
            MainMenuScreen.optionsSerializer.Serialize(writer, GameSettings.Instance.Options);
        }
        /// <summary>
        /// Reads one GameStatus in the format binaryStatusFile selects and installs it in
        /// GameSettings.Instance.Status. An in-progress level whose VersionNumber differs from
        /// CURRENT_VERSION is discarded, as is one already at EndingGameOver unless IsResumingGame
        /// is set. Any exception leaves Status null, which LoadUserDataOnceOff then replaces with
        /// defaults.
        /// </summary>
        private static void LoadStatusFromStream(Stream reader)
        {
            try
            {
                GameStatus stat;
                if (MainMenuScreen.binaryStatusFile)
                { // read in compact, binary format
                    // Disposing the BinaryReader also closes the stream it wraps.
                    using (var br = new BinaryReader(reader))
                    {
                        stat = new GameStatus();
                        stat.Read(br);
                    }
                }
                else
                {
                    if (MainMenuScreen.statusSerializer == null)
                    {
                        MainMenuScreen.statusSerializer = new XmlSerializer(typeof(GameStatus));
                    }
                    using (var xmlReader = CreateSafeXmlReader(reader))
                    {
                        stat = MainMenuScreen.statusSerializer.Deserialize(xmlReader) as GameStatus;
                    }
                }

                if (!object.ReferenceEquals(stat, null))
                {
                    if (!object.ReferenceEquals(stat.InProgressLevel, null) &&
                        stat.InProgressLevel.VersionNumber != InProgressLevelState.CURRENT_VERSION)
                    {
                        stat.InProgressLevel = null;
                    }

                    GameSettings.Instance.Status = stat;
                    if (!IsResumingGame && 
                        !object.ReferenceEquals(GameSettings.Instance.Status.InProgressLevel, null) &&
                        GameSettings.Instance.Status.InProgressLevel.CurrentState == PlayingScreenState.EndingGameOver)
                    {
                        GameSettings.Instance.Status.InProgressLevel = null;
                    }
                }
            }
            catch (Exception)
            {
                GameSettings.Instance.Status = null;
            }
        }

        /// <summary>
        /// Creates a new game status, with all the default levels specified
        /// and returns it
        /// </summary>
        public static GameStatus CreateDefaultGameStatus()
        {
            // Only the Campaign key is filled: eight levels in play order, indexed by
            // CurrentLevelId. The first two start unlocked, the next five stay locked until
            // ApplyLevelProgress unlocks each in turn, and the last is the only entry with
            // Available false.
            GameStatus stat = new GameStatus();
            stat.LevelLists = new SerializableDictionary<ThrongGameMode, List<LevelStatus>>();
            LevelStatus lvl = null;
            List<LevelStatus> lvls = new List<LevelStatus>();
            stat.LevelLists[ThrongGameMode.Campaign] = lvls;

            // The tutorial and the next entry share the same level path and differ only in image
            // and settings file.
            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameTutorial";
            lvl.LevelPath = "01_First_Level";
            lvl.LevelImageFile = "00_Tutorial";
            lvl.LevelSettingsFile = "LevelSettingsTutorial";
            lvl.Played = false;
            lvl.Unlocked = true;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameLab";
            lvl.LevelPath = "01_First_Level";
            lvl.LevelImageFile = "01_First_Level";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = true;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameMountains";
            lvl.LevelPath = "02_Second_Level";
            lvl.LevelImageFile = "02_Second_Level";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameMine";
            lvl.LevelPath = "03_Third_Level";
            lvl.LevelImageFile = "03_Third_Level";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameCaverns";
            lvl.LevelPath = "04_Fourth_Level";
            lvl.LevelImageFile = "04_Fourth_Level";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameJungle";
            lvl.LevelPath = "06_Sixth_Level";
            lvl.LevelImageFile = "06_Sixth_Level";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameMotherShip";
            lvl.LevelPath = "07_Boss";
            lvl.LevelImageFile = "07_Boss";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = true;
            lvls.Add(lvl);

            lvl = new LevelStatus();
            lvl.LevelName = "LevelNameEndGame";
            lvl.LevelPath = "08_Space";
            lvl.LevelImageFile = "08_Space";
            lvl.LevelSettingsFile = "LevelSettings";
            lvl.Played = false;
            lvl.Unlocked = false;
            lvl.Available = false;
            lvls.Add(lvl);

            return stat;
        }

        /// <summary>
        /// Adds each player's stats in Players to that player's profile progress, then, on a
        /// completed campaign level, unlocks the entry after the current one. Example: finishing
        /// index 1 unlocks index 2; finishing the last of eight entries, index 7, makes nextId 8,
        /// which fails the bound and changes nothing.
        /// </summary>
        public static void ApplyLevelProgress(bool currentLevelComplete)
        {
            LevelScreen lvlScr = Engine.Instance.GameScreens.GetScreen<LevelScreen>();

            // for each player on the level, update his stats
            foreach (Player p in lvlScr.Players)
            {
                if (!object.ReferenceEquals(p.settings.ProfileStats, null))
                {
                    p.settings.ProfileStats.ApplyLevelProgress(p.Stats);
                }
            }

            if (currentLevelComplete && GameSettings.Instance.Mode == ThrongGameMode.Campaign)
            {
                // update the level statuses so the next level is available
                var lvls = GameSettings.Instance.Status.LevelLists[GameSettings.Instance.Mode];
                int nextId = GameSettings.Instance.CurrentLevelId + 1;
                if (nextId < lvls.Count)
                {
                    lvls[nextId].Unlocked = true;
                }
            }

        }

        /// <summary>
        /// Skipped entirely in trial mode. forceDeath adds one death only to players still in
        /// Players before their stats are added; players in DeadPlayers are added as they are. The
        /// bool passed on is true in death-match mode.
        /// </summary>
        public static void ApplyPlayerSettings(bool forceDeath)
        {
            if (!Engine.Instance.IsTrialMode)
            {
                LevelScreen lvlScr = Engine.Instance.GameScreens.GetScreen<LevelScreen>();

                // for each player on the level, update his stats
                foreach (Player p in lvlScr.Players)
                {
                    if (forceDeath)
                    {
                        p.Stats.Deaths++;
                    }
                    if (!object.ReferenceEquals(p.settings.ProfileStats, null))
                    {
                        p.Settings.ProfileStats.AddLevelStats(p.Stats, GameSettings.Instance.Mode == ThrongGameMode.DeathMatch);
                    }
                }
                // also for each dead player
                foreach (Player p in lvlScr.DeadPlayers)
                {
                    if (!object.ReferenceEquals(p.settings.ProfileStats, null))
                    {
                        p.Settings.ProfileStats.AddLevelStats(p.Stats, GameSettings.Instance.Mode == ThrongGameMode.DeathMatch);
                    }
                }
            }
        }

        /// <summary>
        /// Invoke calls the delegate directly, so the save finishes on the calling thread before
        /// this returns; no thread is started.
        /// </summary>
        public static void SaveStatus()
        {
            ThreadStart start = new ThreadStart(SaveStatusMethod);
            start.Invoke();
        }

        public static void SaveOptions()
        {
            ThreadStart start = new ThreadStart(SaveOptionsMethod);
            start.Invoke();
        }

        /// <summary>
        /// Errors are logged rather than thrown, so a failed save leaves the game running.
        /// </summary>
        private static void SaveOptionsMethod()
        {
            if (!object.ReferenceEquals(Engine.Instance.SaveDevice, null))
            {
                try
                {
                    lock (Engine.Instance.SaveDevice)
                    {
                        Engine.Instance.SaveDevice.Save(Engine.Instance.GameName, "GameOptions.xml", SaveOptionsToStream);
                    }
                }
                catch (Exception exc)
                {
                    OnlineScores.Mogade.LogError("SaveOptionMethod: caught excetion", exc.ToString());
                }
            }
        }

        private static void SaveStatusMethod()
        {
            if (object.ReferenceEquals(GameSettings.Instance.Status, null))
            { // otherwise we could overwrite data on disk with our defaults
                return;
            }

            if (!object.ReferenceEquals(Engine.Instance.SaveDevice, null))
            {
                try
                {
                    lock (Engine.Instance.SaveDevice)
                    {
                        // The callback resolves to the SaveStatus(Stream) overload below, not the
                        // parameterless SaveStatus, because the delegate receives a stream.
                        Engine.Instance.SaveDevice.Save(Engine.Instance.GameName, "GameStatus.bin", SaveStatus);
                    }
                }
                catch (Exception)
                {
                    OnlineScores.Mogade.LogError("SaveStatusMethod: Failed to save GameStatus.bin", "");
                }
            }
        }

        /// <summary>
        /// Must mirror LoadStatusFromStream: binary through GameStatus.Write when binaryStatusFile
        /// is true, otherwise XML through the lazily created serializer.
        /// </summary>
        private static void SaveStatus(Stream writer)
        {

            if (MainMenuScreen.binaryStatusFile)
            {
                using (var bw = new BinaryWriter(writer))
                {
                    GameSettings.Instance.Status.Write(bw);
                }
            }
            else
            {
                if (MainMenuScreen.statusSerializer == null)
                {
                    MainMenuScreen.statusSerializer = new XmlSerializer(typeof(GameStatus));
                }
                MainMenuScreen.statusSerializer.Serialize(writer, GameSettings.Instance.Status);
            }
        }

        #endregion

        // Description: Reset Methods

        public static void ResetPlayerSettings()
        {
            int id = 0;
            foreach (var pis in GameSettings.Instance.Players)
            {
                // Every player slot gets a freshly loaded copy of the default settings plus the
                // status's default profile.
                pis.Settings = Engine.Instance.Content.LoadFromData<BallsPlayerSettings>("Players/BallsPlayerDefaultSettings", true);
                pis.Settings.ProfileStats = GameSettings.Instance.Status.GetDefaultProfile();
                id++;
            }
        }

        // Description: Starts a level

        public static void StartLevel()
        {
            // The cast to Action selects the overload below with no middle action.
            StartLevel((Action)null);
        }
        /// <summary>
        /// With a LoadingScreen registered, loading is deferred: LoadCurrentLevel becomes its
        /// LoadLevel callback and a fade to it starts, with middleAction run at the fade's midpoint
        /// and no end action. Without a LoadingScreen, the level loads at once and
        /// PlayingScreen.InitiateLevel is called directly.
        /// </summary>
        public static void StartLevel(Action middleAction)
        {
            var loadingScreen = Engine.Instance.GameScreens.GetScreen<LoadingScreen>();
            if (loadingScreen != null)
            {
                loadingScreen.LoadLevel = LoadCurrentLevel;
                var fadeScreen = Engine.Instance.GameScreens.GetScreen<FadeScreen>();
                fadeScreen.ScreenToFadeTo = "LoadingScreen";
                fadeScreen.ActionToRunAtMiddle = middleAction;
                fadeScreen.ActionToRunAtEnd = null;
                fadeScreen.Activate();
            }
            else
            {
                LoadCurrentLevel();
                var playingScreen = Engine.Instance.GameScreens.GetScreen<PlayingScreen>();
                if (playingScreen != null)
                {
                    playingScreen.InitiateLevel();
                }
            }
        }

        // Description: Loads the current level (in game status)
        public static void LoadCurrentLevel()
        {
            // Progress is logged in stages: 0 to 0.05 here, 0.8 to 0.9 after the screens are
            // built, and 0.9 to 1 after activation.
            LoadingProgress.Start();
            LoadingProgress.LogProgress(0, 0.05f);

            IsLoadingLevel = true;
            Highscores.HighscoreComponent.Global.Enabled = false;
            Analytics.ForceDisableSending = true; // analytics risk trashing next level screens

            System.Diagnostics.Stopwatch s = new System.Diagnostics.Stopwatch();
            s.Start();

            // Sort out which level we're meant to be loading
            int levelId = (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch) ? 
                GameSettings.Instance.CurrentLevelIdDM : GameSettings.Instance.CurrentLevelId;
            // The list for the current mode is indexed with CurrentLevelIdDM in death match and
            // with CurrentLevelId otherwise.
            var lvls = GameSettings.Instance.Status.LevelLists[GameSettings.Instance.Mode];
            LevelStatus lvlStat = lvls[levelId];

            // Determine the path, name, and settings of the level
            var lvlPath = Path.Combine("Levels", lvls[levelId].LevelPath);
            // LevelName is a resource key, turned into display text here.
            var lvlName = Engine.Instance.Resources.GetString(lvlStat.LevelName);
            var lvlSettings = Engine.Instance.Content.LoadFromData<LevelSettings>(
                Path.Combine(lvlPath, lvlStat.LevelSettingsFile));
            // Settings are loaded from Levels, then LevelPath, then LevelSettingsFile, and the
            // combined folder path is stored back on the settings object.
            lvlSettings.LevelPath = lvlPath;

            // Update EndLevel screen
            if (GameSettings.Instance.Mode == ThrongGameMode.Campaign)
            {
                // Campaign registers an EndLevel screen and other modes an EndRound screen; each
                // load adds fresh instances under these names, along with GameOver and Pause.
                Engine.Instance.GameScreens.Add("EndLevel", new LevelCompleteScreen());
                Engine.Instance.GameScreens.GetScreen<LevelCompleteScreen>().Initialize();
            }
            else
            {
                Engine.Instance.GameScreens.Add("EndRound", new RoundCompleteScreen());
                Engine.Instance.GameScreens.GetScreen<RoundCompleteScreen>().Initialize();
            }
            // by default these are passively updated and thus stick around
            Engine.Instance.GameScreens.Add("GameOver", new GameOverScreen());
            Engine.Instance.GameScreens.GetScreen<GameOverScreen>().Initialize();
            Engine.Instance.GameScreens.Add("Pause", new PauseScreen());
            Engine.Instance.GameScreens.GetScreen<PauseScreen>().Initialize();

            // And finally create and load the new level
                PlayingScreen lvlScreen = new PlayingScreen();
                Engine.Instance.GameScreens.Add("PlayingScreen", lvlScreen);
            lvlScreen.LevelName = lvlName;
            lvlScreen.LevelSettings = lvlSettings;
            lvlScreen.Hud = new HudSquareOne();
            Engine.Instance.GameScreens.Add("hud", lvlScreen.Hud);
            lvlScreen.Initialize();
            lvlScreen.Hud.Initialize();

            LoadingProgress.LogProgress(0.8f, 0.9f);

            // With no active screen, the level and HUD activate plainly; otherwise both activate
            // with argument 1, and the HUD is skipped when HideHud is set. HideHud is checked only
            // in this second case.
            if (Engine.Instance.GameScreens.ActiveStateCount == 0)
            {
                lvlScreen.Activate();
                lvlScreen.Hud.Activate();
            }
            else
            {
                lvlScreen.Activate(1);
                if (!GameSettings.Instance.HideHud)
                {
                    lvlScreen.Hud.Activate(1);
                }
            }

            LoadingProgress.LogProgress(0.9f, 1f);

            // The camera sits 20 units past the level's minimum depth, so ScreenDepthMin 10 puts
            // it at z 30, with position equal to target so it does not drift at the start.
            Engine.Instance.Camera.TargetPos = new Vector3(0, 0, lvlSettings.ScreenDepthMin + 20);
            Engine.Instance.Camera.Position = new Vector3(0, 0, lvlSettings.ScreenDepthMin + 20);

            Engine.Instance.Camera.Enabled = true;

            s.Stop();
            IsLoadingLevel = false;
        }

        // Description: Presents the user with the 'play next level' prompt
        public static void NextLevel()
        {
            // Death-match mode has no next level.
            if (GameSettings.Instance.Mode == ThrongGameMode.DeathMatch)
            {
                return;
            }

            // The index is advanced before the check, so after the last entry it equals
            // lvls.Count. With eight campaign levels, finishing index 7 gives 8, and a new
            // CreditsScreen is added and activated; any lower value starts the next level.
            var lvls = GameSettings.Instance.Status.LevelLists[GameSettings.Instance.Mode];
            GameSettings.Instance.CurrentLevelId++;

            // Enter end game scene when all levels complete
            if (GameSettings.Instance.CurrentLevelId >= lvls.Count)
            {
                CreditsScreen cs = new CreditsScreen();
                Engine.Instance.GameScreens.Add("Credits", cs);
                cs.Activate();
            }
            else
            {
                StartLevel();
            }
        }

    }
}
