/*
 * Shows a horizontally scrolling carousel of level thumbnails for one game mode, with lock and
 * trophy overlays, and starts, resumes or sells the level the user settles on. Initialize builds a
 * thumbnail, a lock and a trophy sprite for each entry of the mode's level list, plus the title
 * and three buttons. OnActivate picks the current level and moves everything off-screen. Each
 * Update turns touches into an offset measured in thumbnail slots, switches level past half a
 * slot, eases back to centre after release and repositions the sprites through
 * UpdateImagePositions. Taps and button clicks reach LevelSelected or PlayNewLevel, which store
 * the chosen level in GameSettings and call MainMenuScreen.StartLevel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Arands.Core;
using Arands.Util;
using Arands.GameState;




namespace Throng
{
    public class LevelSelectScreen : GameScreen
    {
        /// <summary>
        /// Distance in pixels between neighbouring thumbnails, set in Initialize; touch movement is
        /// divided by it to get slot units, and the starting value of 1 keeps those divisions
        /// finite before then.
        /// </summary>
        private float pixelWidth = 1;
        public ThrongGameMode GameMode;
        /// <summary>
        /// Id of the touch that is dragging the carousel, or null when there is none; it is cleared
        /// once no touches remain.
        /// </summary>
        private int? dragTouchId = null;

        /// <summary>
        /// Gap and thumbnail size in screen-height units; on a 480-pixel-high screen, pixelWidth
        /// becomes 480 * (0.8 + 0.08) = 422.4.
        /// </summary>
        private float border = 0.08f;
        private Vector2 imageScreenSize = new Vector2(0.8f, 0.6f);

        /// <summary>
        /// Parallel lists indexed like the mode's level list, holding the thumbnail, lock overlay
        /// and trophy of each level.
        /// </summary>
        private List<Component2DSprite> levelImages = new List<Component2DSprite>();
        private List<Component2DSprite> lockedImages = new List<Component2DSprite>();
        private List<Component2DSprite> trophyImages = new List<Component2DSprite>();

        /// <summary>
        /// Copy of currentLevelId taken at the start of each Update, so the end of Update can tell
        /// whether the level changed during that frame.
        /// </summary>
        private int lastLevelId = 0;
        private int currentLevelId = 0;

        // current value of offset from the left 
        private float currentOffset = 0;
        /// <summary>
        /// Horizontal movement of the dragging touch in pixels over the last frame; after release
        /// it keeps moving the carousel until the rules in Update set it to zero.
        /// </summary>
        private float dragSpeed = 0;
        /// <summary>
        /// Touch X at which currentOffset would be zero; shifting it by pixelWidth on each level
        /// change keeps the drag continuous.
        /// </summary>
        private Vector2 touchDragPosStart;

        /// <summary>
        /// Where the latest touch began; it is compared with lastTouchPos to tell a tap from a
        /// drag.
        /// </summary>
        private Vector2 touchPosStart;
        private Vector2 lastTouchPos;
        private bool justTapped = false;
        /// <summary>
        /// Screen centre where the current thumbnail rests, and the resting offset of the first
        /// trophy.
        /// </summary>
        private Vector2 anchorPos;
        private Vector2 anchorPosTrophy;


        /// <summary>
        /// Seconds since activation; it drives the button slide-in between 0.2 and 0.6.
        /// </summary>
        private float animTime = 0;

        private Component2DText levelName;

        private ClickableAnimatedText btnBack;
        private ClickableAnimatedText btnResume;
        private ClickableAnimatedText btnFwd;

        /// <summary>
        /// Resting positions captured at the end of Initialize; the animations in Update move
        /// elements away from or back to them.
        /// </summary>
        private Vector2 levelNamePos;
        private Vector2 btnBackPos;
        private Vector2 btnResumePos;
        private Vector2 btnFwdPos;
        /// <summary>
        /// Fractions of the screen height by which the title and resume button sit off their
        /// resting place when the carousel is away from centre; levelNameOffsetX is the matching
        /// horizontal fraction of the screen width.
        /// </summary>
        private float levelNameInitialY = -0.25f;
        private float resumeButtonInitialY = 0.25f;
        private float levelNameOffsetX = 0.375f;

        private string startText;
        private string restartText;
        private string purchaseText;

        /// <summary>
        /// Zero-based list index of the first level that needs the full version, so levels 0 to 5
        /// stay free.
        /// </summary>
        public readonly int FirstPaidLevelId = 6;

        /// <summary>
        /// Set while a level is being started, so further selections during
        /// MainMenuScreen.StartLevel are ignored.
        /// </summary>
        bool levelStarting = false;

        public LevelSelectScreen()
        {
            this.PassUpdate = false;
            this.PassDraw = false;
            this.minAspectRatio = 1.6666666f;
            // Subscribed once per instance in the constructor rather than on activation, so
            // purchase changes reach the screen even while it is inactive.
            BillingHelper.OnPurchaseStateChange += OnPurchaseStateChange;
        }

        public override void Update()
        {
            base.Update();
            lastLevelId = currentLevelId;


            animTime += Engine.Instance.TimeDelta;
            // Between 0.2 and 0.6 seconds after activation the back button slides up from the
            // bottom edge; SmoothStep's third argument runs from 0 to 1 over those 0.4 seconds,
            // and the forward button copies its height.
            if (animTime > 0.2f && animTime < 0.6f)
            {
                btnBack.Position = new Vector2(btnBackPos.X, MathHelper.SmoothStep(Engine.Instance.ScreenHeight, btnBackPos.Y, (animTime - 0.2f) / 0.4f));
                
                
                btnFwd.Position = new Vector2(btnFwdPos.X, btnBack.Position.Y);
            }

            // Within half a slot of centre, the title and resume button shift by 1 - cos(6 *
            // offset²): 0 at centre and about 0.93 at offset 0.5, so they ease in as the carousel
            // settles; at exactly zero they keep their last position.
            if (Math.Abs(currentOffset) < 0.5f)
            {
                if (currentOffset != 0)
                {
                    float swipeShift = 1 - (float)Math.Cos(6 * currentOffset * currentOffset);
                    
                    // Moves the resume button down by that fraction of a quarter of the screen
                    // height.
                    btnResume.Position = new Vector2(btnResumePos.X, btnResumePos.Y + swipeShift * resumeButtonInitialY * Engine.Instance.ScreenHeight);
                }
                if (currentOffset != 0)
                {
                    float swipeShift = 1 - (float)Math.Cos(6 * currentOffset * currentOffset);
                    // The title follows the swipe sideways by 0.375 screen widths per slot and
                    // shifts vertically by the same fraction of levelNameInitialY screen heights.
                    levelName.Position = levelNamePos + new Vector2(currentOffset * levelNameOffsetX * Engine.Instance.ScreenWidth, swipeShift * levelNameInitialY * Engine.Instance.ScreenHeight);
                }
            }

            if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
            {
                NavigateBack();
            }

            // The mode must have a list here, because the Dictionary indexer throws
            // KeyNotFoundException otherwise.
            Dictionary<ThrongGameMode, List<LevelStatus>> levelLists = GameSettings.Instance.Status.LevelLists;
            List<LevelStatus> levelList = levelLists[GameMode];

            TouchCollection touchState = TouchPanel.GetState();

            // remove drag if the touch has been released
            if (touchState.Count == 0)
            {
                dragTouchId = null;
            }

            // The current thumbnail's rectangle; only its vertical band decides whether a new
            // touch starts a drag.
            Rectangle curImgRect = levelImages[currentLevelId].DestRect;

            foreach (TouchLocation loc in touchState)
            {
                if (!dragTouchId.HasValue)
                {
                    // if there is currently no known touch drag, check for one from the existing touch locations. The touch must be on the current object
                    if (curImgRect.Top < (int)loc.Position.Y && curImgRect.Bottom > (int)loc.Position.Y)
                    {
                        dragTouchId = loc.Id;
                        dragSpeed = 0;
                        touchPosStart = loc.Position;
                        touchDragPosStart = loc.Position;
                        // Subtracting the present offset makes the formula currentOffset = (touch
                        // X - start X) / pixelWidth give back the same offset, so grabbing a
                        // moving carousel does not make it jump.
                        touchDragPosStart.X -= currentOffset * pixelWidth;
                        lastTouchPos = loc.Position;
                    }
                }
                else
                {
                    if (loc.Id == dragTouchId)
                    {
                        Vector2 delta = loc.Position - lastTouchPos;
                        // Only the last frame's X movement is kept, so the speed at release
                        // becomes the momentum.
                        dragSpeed = delta.X;
                        lastTouchPos = loc.Position;
                    }
                }
            }
            // moving?
            if( TouchTwinStick.JustTouched ) {
                touchPosStart = TouchTwinStick.TouchStartPos;
            }
            justTapped = TouchTwinStick.JustTapped;


            // if we have drag speed or a user touch drag
            if (dragSpeed != 0 || dragTouchId.HasValue)
            {
                // if there is not enough drag speed the direction might switch right away. Only allow switching directions if we reach zero drag speed first.
                if (currentOffset != 0 && (Math.Sign(dragSpeed) != Math.Sign(currentOffset) || Math.Abs(dragSpeed) < 10))
                {
                    dragSpeed = 0;
                }
                // set a minimal drag speed
                else if (Math.Abs(dragSpeed) < 20)
                {
                    dragSpeed = Math.Sign(dragSpeed) * 20;
                }

                // apply speed
                if (dragTouchId.HasValue)
                {
                    // While the finger is down, the offset follows it directly.
                    currentOffset = (lastTouchPos.X - touchDragPosStart.X) / pixelWidth;
                }
                else
                {
                    // After release, the speed in pixels per frame is scaled to a
                    // 60-frames-per-second rate: dragSpeed 20 with pixelWidth 422.4 and a 1/60
                    // second frame adds about 0.047 slots.
                    currentOffset += dragSpeed / pixelWidth * 60 * Engine.Instance.TimeDelta;
                }

                // Past half a slot the neighbouring level becomes current; at the first level
                // nothing changes, and a drag can push the offset further.
                if (currentOffset > 0.5f)
                {
                    // navigate left
                    if (currentLevelId > 0)
                    {
                        currentLevelId--;
                        // Taking off one slot, for example 0.6 to -0.4, leaves every thumbnail
                        // where it was on screen, because positions use i - currentLevelId +
                        // currentOffset.
                        currentOffset--;
                        // Moves the drag origin along with the re-based offset so the touch
                        // formula stays continuous; clearing dragSpeed means that after release a
                        // level change ends the momentum.
                        touchDragPosStart.X += pixelWidth;
                        dragSpeed = 0;

                        levelName.Text = GetLevelName(levelList, currentLevelId);
                        btnFwd.Visible = levelList[currentLevelId].Unlocked;
                    }
                }
                else if (currentOffset < -0.5f)
                {
                    // navigate right
                    if (currentLevelId < levelList.Count - 1)
                    {
                        currentLevelId++;
                        currentOffset++;
                        // Mirror of the left case, where -0.6 becomes 0.4.
                        touchDragPosStart.X -= pixelWidth;
                        dragSpeed = 0;

                        levelName.Text = GetLevelName(levelList, currentLevelId);
                        btnFwd.Visible = levelList[currentLevelId].Unlocked;
                    }
                }
            }

            // apply a little inertial change physics
            if (currentOffset != 0)
            {
                if (!dragTouchId.HasValue && dragSpeed != 0)
                {
                    // stops the user from dragging too far when they have a certain drag speed
                    // if they are at the end of the map
                    if (dragSpeed > 0 && currentLevelId - currentOffset < 0)
                    {
                        dragSpeed = 0;
                    }
                    else if (dragSpeed < 0 && currentLevelId - currentOffset > levelImages.Count - 1)
                    {
                        dragSpeed = 0;
                    }
                }

                // if the are not dragging, slowly move the images into place when not being dragged
                if (!dragTouchId.HasValue && dragSpeed == 0)
                {
                    // Eases back at 10 times the offset per second, clamped to between 0.003 and
                    // 0.2 slots per frame: at offset 0.3 and a 1/60 second frame the step is 0.05,
                    // and the large offset set on activation shrinks by 0.2 per frame.
                    float deltaOffset = 10 * currentOffset * Engine.Instance.TimeDelta;
                    // set a minimal drag speed
                    if (Math.Abs(deltaOffset) < 0.003f)
                    {
                        deltaOffset = Math.Sign(deltaOffset) * 0.003f;
                    }
                    else if (Math.Abs(deltaOffset) > 0.2f)
                    {
                        deltaOffset = Math.Sign(deltaOffset) * 0.2f;
                    }
                    currentOffset -= deltaOffset;

                    // Snaps the remainder to exactly zero, which also stops the per-frame
                    // repositioning until the carousel moves again.
                    if (Math.Abs(currentOffset) < 0.002f)
                    {
                        currentOffset = 0;
                    }
                }
                UpdateImagePositions();
            }
            // The forward button text depends on the resume button's visibility and on the level,
            // so it is rebuilt only when either changed this frame.
            bool oldVis = btnResume.Visible;
            btnResume.Visible = CanResumeLevel;
            if (btnResume.Visible != oldVis || currentLevelId != lastLevelId)
            {
                btnFwd.Text = GetStartLevelText();
            }

            if (justTapped)
            {
                // A tap counts only if the touch ended within 20 pixels of where it began and
                // inside the current thumbnail.
                if (Vector2.Distance(lastTouchPos, touchPosStart) < 20)
                {
                    if (levelImages[currentLevelId].DestRect.Contains((int)lastTouchPos.X, (int)lastTouchPos.Y))
                    {
                        LevelSelected(lastTouchPos);

                    }
                }

            }
        }

        /// <summary>
        /// Names beginning with LevelName are resource keys resolved through
        /// Engine.Instance.Resources; any other name is shown as stored.
        /// </summary>
        private string GetLevelName(List<LevelStatus> levelList, int levelId)
        {
            if (levelList[levelId].LevelName.StartsWith("LevelName"))
            {
                return Engine.Instance.Resources.GetString(levelList[levelId].LevelName);
            }
            else
            {
                return levelList[levelId].LevelName;
            }
        }

        /// <summary>
        /// Places every thumbnail, lock and trophy from currentLevelId and currentOffset, then sets
        /// lock visibility and picks each trophy from the default profile's best round count.
        /// </summary>
        private void UpdateImagePositions()
        {
            PlayerProfile profile = GameSettings.Instance.Status.GetDefaultProfile();
            Dictionary<ThrongGameMode, List<LevelStatus>> levelLists = GameSettings.Instance.Status.LevelLists;
            List<LevelStatus> levelList = levelLists[GameMode];
            for (int i = 0; i < levelImages.Count; i++)
            {
                // Sprites without a matching level entry are hidden and skipped.
                if (i >= levelList.Count)
                {
                    levelImages[i].Visible = false;
                    lockedImages[i].Visible = false;
                    trophyImages[i].Visible = false;
                    continue;
                }
                // Slots are pixelWidth apart, so level i sits (i - currentLevelId + currentOffset)
                // slots from centre; with current level 2 and offset 0.25, level 3 is 1.25 slots
                // to the right.
                levelImages[i].Offset = new Vector2(anchorPos.X + (i - currentLevelId + currentOffset) * pixelWidth, anchorPos.Y);
                lockedImages[i].Offset = levelImages[i].Offset;
                trophyImages[i].Offset = new Vector2(anchorPosTrophy.X + (i - currentLevelId + currentOffset) * pixelWidth, anchorPosTrophy.Y);
            }

            for (int i = 0; i < levelList.Count; i++)
            {
                lockedImages[i].Visible = !levelList[i].Unlocked;
                if (GameMode == ThrongGameMode.NotSet)
                {
                    trophyImages[i].Visible = false;
                    continue;
                }
                // Reads the default profile's best round count by list index, whatever the mode.
                int bestRounds = profile.LevelMaxRounds[i];
                // The last level uses lower thresholds: a trophy shows above 1 round, trophy2
                // above 2, trophy1 above 3, and trophy3 otherwise.
                if (i == levelList.Count - 1)
                {
                    trophyImages[i].Visible = bestRounds > 1;
                    if (bestRounds > 3)
                    {
                        trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy1");
                        continue;
                    }
                    if (bestRounds > 2)
                    {
                        trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy2");
                        continue;
                    }
                    trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy3");
                    continue;
                }
                // Other levels show a trophy above 5 rounds: 12 rounds gives trophy2, 16 gives
                // trophy1, and 6 to 10 give trophy3.
                trophyImages[i].Visible = bestRounds > 5;
                if (bestRounds > 15)
                {
                    trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy1");
                    continue;
                }
                if (bestRounds > 10)
                {
                    trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy2");
                    continue;
                }
                trophyImages[i].Texture = Engine.Instance.Content.LoadTextureStream(@"UI/trophy3");
            }
        }

        /// <summary>
        /// Removes the size listener added in OnActivate, so each activation leaves a single
        /// subscription, and then activates whichever screen PeekState returns from the screen
        /// stack.
        /// </summary>
        protected override void OnDeactivate()
        {
            Engine.Instance.OnScreenSizeChanged -= ScreenSizeChanged;
            base.OnDeactivate();

            Engine.Instance.GameScreens.PeekState().Activate();

        }

        /// <summary>
        /// Returns without building anything when GameMode has no level list; otherwise it creates
        /// the background, the title, three sprites per level and the three buttons.
        /// </summary>
        public override void Initialize()
        {
            List<LevelStatus> levelList;
            if (!GameSettings.Instance.Status.LevelLists.TryGetValue(GameMode, out levelList))
            {
                return;
            }

            startText = Engine.Instance.Resources.GetString("LevelSelectStart");
            restartText = Engine.Instance.Resources.GetString("LevelSelectRestart");
            purchaseText = Engine.Instance.Resources.GetString("MainMenuFullVersion");

            // Loads the three trophy textures up front; these are the same ones
            // UpdateImagePositions assigns later.
            Engine.Instance.Content.LoadTextureStream("UI/trophy3");
            Engine.Instance.Content.LoadTextureStream("UI/trophy2");
            Engine.Instance.Content.LoadTextureStream("UI/trophy1");

            anchorPos = new Vector2(Engine.Instance.ScreenWidth * 0.5f, Engine.Instance.ScreenHeight * 0.5f);
            // Sizes are fractions of the screen height, so the slot width in pixels is
            // ScreenHeight * (0.8 + 0.08).
            pixelWidth = Engine.Instance.ScreenHeight * (imageScreenSize.X + border);

            OverlayImageSettings overlaySettings = new OverlayImageSettings();
            overlaySettings.TextureName = "UI/menu_background";
            // A width of ScreenAspectRatio in screen-height units spans the full screen width.
            overlaySettings.Size = new Vector2(Engine.Instance.ScreenAspectRatio, 1);
            overlaySettings.Visible = true;

            this.AddComponent((Component2DSprite)overlaySettings.CreateComponent(this));

            OverlayTextSettings levelNameSettings = new OverlayTextSettings();
            levelNameSettings.Text = Engine.Instance.Resources.GetString("LevelSelectLevelName");
            levelNameSettings.Tint = Color.Gold;
            levelNameSettings.FontName = @"UI\ScottsFont";
            levelNameSettings.Position = new Vector2(-0.4f, -0.48f);
            levelNameSettings.Size = new Vector2(0.8f, 0.12f);
            levelNameSettings.AlignH = Arands.Util.HorizontalAlignment.Center;
            levelNameSettings.FontScreenHeight = new Vector2(0.1f);
            levelName = (Component2DText)levelNameSettings.CreateComponent(this);
            this.AddComponent(levelName);

            for (int i = 0; i < levelList.Count; i++)
            {
                OverlayImageSettings imgSettings = new OverlayImageSettings();
                // The thumbnail texture comes from the level's own image file under
                // UI/LevelThumbs.
                imgSettings.TextureName = Path.Combine("UI/LevelThumbs", levelList[i].LevelImageFile);
                imgSettings.Size = imageScreenSize;
                imgSettings.Position = new Vector2((imageScreenSize.X + border) * i, 0);
                Component2DSprite img = (Component2DSprite)imgSettings.CreateComponent(this);
                levelImages.Add(img);
                this.AddComponent(img);

                imgSettings = new OverlayImageSettings();
                imgSettings.TextureName = "UI/menu_levelLocked";
                imgSettings.Size = imageScreenSize * 0.5f;
                imgSettings.Position = new Vector2((imageScreenSize.X + border) * i, 0);
                Component2DSprite lockImg = (Component2DSprite)imgSettings.CreateComponent(this);
                lockedImages.Add(lockImg);
                this.AddComponent(lockImg);

                imgSettings = new OverlayImageSettings();
                imgSettings.TextureName = "UI/trophy1";
                imgSettings.Size = new Vector2(0.25f, 0.25f);
                // The first trophy's resulting offset becomes anchorPosTrophy, from which
                // UpdateImagePositions sets every trophy's offset.
                imgSettings.Position = new Vector2(imageScreenSize.X * i - imageScreenSize.X * 0.35f, -imageScreenSize.Y * 0.25f);
                Component2DSprite trophy = (Component2DSprite)imgSettings.CreateComponent(this);
                trophyImages.Add(trophy);
                this.AddComponent(trophy);
            }

            float height = 0.12f;
            float fontHeight = 0.085f;
            float y = 0.35f;

            OverlayTextSettings btnSettings = new OverlayTextSettings();
            btnSettings.ClassName = "Arands.Core.ClickableAnimatedText";
            btnSettings.Text = startText;
            btnSettings.Position = new Vector2(0.33f, y);
            btnSettings.Size = new Vector2(0.5f, height);
            btnSettings.FontScreenHeight = new Vector2(fontHeight);
            btnSettings.FontName = @"UI\ScottsFont";
            btnSettings.AlignH = HorizontalAlignment.Center;
            btnSettings.AlignV = VerticalAlignment.Center;
            btnFwd = (ClickableAnimatedText)btnSettings.CreateComponent(this);
            btnFwd.AnimationEnabled = false;
            // btnFwd always starts a fresh level, btnResume goes through LevelSelected and resumes
            // when possible, and btnBack returns to the parent screen.
            btnFwd.ClickedAction = PlayNewLevel;
            btnFwd.ExtraClickBorder = 10;
            this.AddComponent(btnFwd);


            btnSettings = new OverlayTextSettings();
            btnSettings.ClassName = "Arands.Core.ClickableAnimatedText";
            btnSettings.Text = Engine.Instance.Resources.GetString("LevelSelectContinue");
            btnSettings.Position = new Vector2(-0.25f, y);
            btnSettings.Size = new Vector2(0.5f, height);
            btnSettings.FontScreenHeight = new Vector2(fontHeight);
            btnSettings.FontName = @"UI\ScottsFont";
            btnSettings.AlignH = HorizontalAlignment.Center;
            btnSettings.AlignV = VerticalAlignment.Center;
            btnResume = (ClickableAnimatedText)btnSettings.CreateComponent(this);
            btnResume.AnimationEnabled = false;
            btnResume.ClickedAction = LevelSelected;
            btnResume.ExtraClickBorder = 10;
            this.AddComponent(btnResume);

            btnSettings = new OverlayTextSettings();
            btnSettings.ClassName = "Arands.Core.ClickableAnimatedText";
            btnSettings.Text = Engine.Instance.Resources.GetString("LevelSelectBack");
            btnSettings.Position = new Vector2(-0.83f, y);
            btnSettings.Size = new Vector2(0.5f, height);
            btnSettings.FontScreenHeight = new Vector2(fontHeight);
            btnSettings.FontName = @"UI\ScottsFont";
            btnSettings.AlignH = HorizontalAlignment.Center;
            btnSettings.AlignV = VerticalAlignment.Center;
            btnBack = (ClickableAnimatedText)btnSettings.CreateComponent(this);
            btnBack.AnimationEnabled = false;
            btnBack.ClickedAction = BackClicked;
            btnBack.ExtraClickBorder = 10;

            this.AddComponent(btnBack);

            base.Initialize();

            // Read after base.Initialize; at least one level must exist, because trophyImages[0]
            // is read here.
            anchorPosTrophy = trophyImages[0].Offset;

            // These resting positions are the targets of the slide-in animations; OnActivate moves
            // the elements off-screen on each visit.
            levelNamePos = levelName.Position;
            btnBackPos = btnBack.Position;
            btnResumePos = btnResume.Position;
            btnFwdPos = btnFwd.Position;
        }

        /// <summary>
        /// Passes 0.1 to Deactivate and reactivates the parent screen if there is one; the Cancel
        /// button goes through NavigateBack instead.
        /// </summary>
        private void BackClicked(Vector2 pos)
        {
            Deactivate(0.1f);
            Engine.Instance.Audio.Play("menu_back");
            if (ParentState != null)
            {
                ParentState.Activate();
            }
        }

        private void ScreenSizeChanged(int w, int h)
        {
            UpdateImagePositions();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            Engine.Instance.OnScreenSizeChanged += ScreenSizeChanged;

            // Restarting animTime replays the button slide-in, and clearing levelStarting lets
            // this visit start a level.
            animTime = 0;
            levelStarting = false;

            Highscores.HighscoreComponent.Global.Enabled = true;
            Analytics.ForceDisableSending = false;

            if (!Engine.Instance.Audio.IsSongPlaying(0))
            {
                Engine.Instance.Audio.PlaySong(0, 1);
            }

            // if in coop mode and there is a level in progress of the same num as current, then set current to that level id
            if (GameMode == ThrongGameMode.Campaign)
            {
                // CanResumeLevel compares with the currentLevelId left by the previous visit, so
                // this branch applies only when that value already equals the in-progress level
                // id.
                if (CanResumeLevel)
                {
                    currentLevelId = GameSettings.Instance.Status.InProgressLevel.LevelId;
                }
                else
                {
                    currentLevelId = GameSettings.Instance.CurrentLevelId;
                }
            }
            else
            {
                // Modes other than Campaign keep their last level in CurrentLevelIdDM.
                currentLevelId = GameSettings.Instance.CurrentLevelIdDM;
            }


            Dictionary<ThrongGameMode, List<LevelStatus>> levelLists = GameSettings.Instance.Status.LevelLists;
            List<LevelStatus> levelList = levelLists[GameMode];

            btnResume.Visible = CanResumeLevel;
            levelName.Text = GetLevelName(levelList, currentLevelId);
            btnFwd.Visible = levelList[currentLevelId].Unlocked;
            btnFwd.Text = GetStartLevelText();
            // Starts the carousel two slots right of level 0, so thumbnail i sits i + 2 slots from
            // the anchor; Update then eases it left at up to 0.2 slots per frame until the current
            // level is centred.
            currentOffset = currentLevelId + 2;


            // The buttons start at the screen's bottom edge and the title at levelNameInitialY
            // screen heights, ready for the animations in Update.
            btnBack.Position = new Vector2(btnBackPos.X, Engine.Instance.ScreenHeight);
            btnFwd.Position = new Vector2(btnFwdPos.X, Engine.Instance.ScreenHeight);
            btnResume.Position = new Vector2(btnResumePos.X, Engine.Instance.ScreenHeight);
            levelName.Position = new Vector2(levelNamePos.X, Engine.Instance.ScreenHeight * levelNameInitialY);
            AdController.CanShowAds = false;
            UpdateImagePositions();
        }

        /// <summary>
        /// A paid level without the full version shows the purchase text; otherwise the text is
        /// Restart when the resume button is visible and Start when it is not. For example, level 6
        /// without FV shows purchaseText even when it is resumable.
        /// </summary>
        private string GetStartLevelText()
        {
            if (currentLevelId >= FirstPaidLevelId && !GameSettings.Instance.Status.FV)
            {
                return purchaseText;
            }

            if (!btnResume.Visible)
            {
                return startText;
            }
            return restartText;
        }

        /// <summary>
        /// Called by BillingHelper; only the full-version item changes FV and the button text, but
        /// every call refreshes the sprites.
        /// </summary>
        public void OnPurchaseStateChange(string itemId, bool isPurchased)
        {
            if (itemId == BillingHelper.FULL_VERSION)
            {
                GameSettings.Instance.Status.FV = isPurchased;
                btnFwd.Text = GetStartLevelText();
            }
            UpdateImagePositions();
        }

        private void OnLevelResumed(int levelId)
        {
        }

        private void OnLevelStarted(int levelId, int gamesPlayedBefore)
        {
        }

        /// <summary>
        /// Resumes the in-progress campaign level when CanResumeLevel holds, and otherwise acts
        /// like the start button; the resume path neither checks the carousel offset nor clears
        /// InProgressLevel.
        /// </summary>
        private void LevelSelected(Vector2 pos)
        {
            if (levelStarting)
            {
                return;
            }

            if (CanResumeLevel)
            {
                OnLevelResumed(currentLevelId);
                // levelStarting is set only around the StartLevel calls, which blocks selections
                // made while they run.
                levelStarting = true;
                GameSettings.Instance.CurrentLevelId = currentLevelId;
                Engine.Instance.Audio.Play("menu_forward");
                MainMenuScreen.ResetPlayerSettings();
                MainMenuScreen.StartLevel();
                levelStarting = false;
            }
            else
            {
                PlayNewLevel(pos);
            }
        }


        private void PlayNewLevel(Vector2 pos)
        {
            if (levelStarting)
            {
                return;
            }

            // Ignores clicks until the carousel is within 0.05 slots of centre, so the level
            // started is the one displayed.
            if (Math.Abs(currentOffset) > 0.05f)
            {
                return;
            }
            Dictionary<ThrongGameMode, List<LevelStatus>> levelLists = GameSettings.Instance.Status.LevelLists;
            List<LevelStatus> levelList = levelLists[GameMode];
            if (levelList[currentLevelId].Unlocked)
            {
                // An unlocked paid level without the full version opens FullVersionScreen instead
                // of starting.
                if (currentLevelId >= FirstPaidLevelId && !GameSettings.Instance.Status.FV)
                {
                    Engine.Instance.Audio.Play("menu_negative");
                    Engine.Instance.GameScreens.GetScreen<FullVersionScreen>().Activate();

                    return;
                }

                OnLevelStarted(currentLevelId, GameSettings.Instance.Status.GetDefaultProfile().CoopStats.GamesPlayed);
                levelStarting = true;
                // Starting fresh discards any saved in-progress level, so CanResumeLevel becomes
                // false afterwards.
                GameSettings.Instance.Status.InProgressLevel = null;
                if (GameMode == ThrongGameMode.Campaign)
                {
                    GameSettings.Instance.CurrentLevelId = currentLevelId;
                }
                else
                {
                    GameSettings.Instance.CurrentLevelIdDM = currentLevelId;
                }
                Engine.Instance.Audio.Play("menu_forward");
                MainMenuScreen.ResetPlayerSettings();
                MainMenuScreen.StartLevel();
                levelStarting = false;
            }
            else
            {
                Engine.Instance.Audio.Play("menu_negative");
            }
        }

        /// <summary>
        /// Plays the back sound before the base navigation; Update reaches this from the Cancel
        /// button.
        /// </summary>
        public override void NavigateBack()
        {
            Engine.Instance.Audio.Play("menu_back");
            base.NavigateBack();
        }

        /// <summary>
        /// True only in Campaign when a saved level exists whose player count matches the current
        /// players and whose id equals currentLevelId and is above 0, so level 0 is never
        /// resumable.
        /// </summary>
        public bool CanResumeLevel
        {
            get
            {
                return GameMode == ThrongGameMode.Campaign && GameSettings.Instance.Status.InProgressLevel != null && GameSettings.Instance.Status.InProgressLevel.PlayerStates.Count == GameSettings.Instance.Players.Count && currentLevelId > 0 && currentLevelId == GameSettings.Instance.Status.InProgressLevel.LevelId;
            }
        }
    }
}
