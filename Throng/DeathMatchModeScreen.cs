/*
 * Builds a death-match setup menu with three scenarios (rounds, kill limit and time limit). Each
 * scenario is shown as a label plus a gold value that the player steps through 1 to 20. Initialize
 * lays out the background, title, button hints and the three items. It binds each item's
 * option-change callback to HandleOptionChanged with a ref to that item's counter in
 * GameSettings.Instance.Status, and its select callback to the matching scenario type. All three
 * items lead to the same level-select screen. OnDeactivate tears the built components down and
 * saves the options, so the next activation starts from an empty screen.
 */
using Microsoft.Xna.Framework;
using Arands.Core;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    public class DeathMatchModeScreen : Arands.GameState.MenuScreen
    {
        /// <summary>
        /// Upper end of the range HandleOptionChanged wraps through, and also its modulus, so
        /// values cycle through 1 to maxOptionValue.
        /// </summary>
        private int maxOptionValue = 20;
        /// <summary>
        /// Floor applied after the wrap. It is reached only when the stored counter is negative
        /// enough that the C# remainder comes out negative: stepping up from -25 gives -5 % 20 =
        /// -5, plus 1 is -4, which is clamped to 1.
        /// </summary>
        private int minOptionValue = 1;

        public DeathMatchModeScreen()
            :base()
        {
            PassUpdate = false;
            PassDraw = false;
            // Maps the base menu's sound hooks to named effects for moving between items, changing
            // a value, and going forward or back.
            SfxItemChanged = "menu_up_down";
            SfxOptionChanged = "menu_left_right";
            SfxScreenForward = "menu_forward";
            SfxScreenBack = "menu_back";
        }

        public override void Initialize()
        {
            ContentManager c = Engine.Instance.Content;
            SpriteFont fontScott = c.Load<SpriteFont>(@"UI\ScottsFont");

            // Layout values are in the same screen units as the 16/9 by 1 background. Labels start
            // at x -0.4 and values at 0.15, and each row is 0.1 further down, so the three rows
            // land at y -0.2, -0.1 and 0.0.
            float optionMenuFontSize = 0.07f;
            Vector2 colOnePos = new Vector2(-0.4f, -0.2f); // this is the column with the text "Description"
            Vector2 colTwoPos = new Vector2(0.15f, -0.2f); // this is the column with the number value
            Vector2 paddingBetweenItems = new Vector2(0f, 0.1f);

            OverlayImageSettings overlayBackground = new OverlayImageSettings();
            overlayBackground.TextureName = @"UI/menu_background";
            overlayBackground.Size = new Vector2(16f / 9, 1f);
            AddComponent(overlayBackground.CreateComponent(this) as Arands.Core.Component2DSprite);

            // Title
            OverlayTextSettings title = new OverlayTextSettings();
            title.Text = "Death Match Mode";
            title.FontName = @"UI\ScottsFont";
            title.Tint = Color.Gold;
            title.Position = new Vector2(-0.4f, -0.4f);
            title.Size = new Vector2(0.8f, 0.12f);
            title.FontScreenHeight = new Vector2(0.1f);
            Component2DText titleObj = title.CreateComponent(this) as Arands.Core.Component2DText;
            AddComponent(titleObj);

            // select text (at the bottom, clickable to forward as well)
            OverlayTextSettings selectText = new OverlayTextSettings();
            // Setting ClassName makes CreateComponent build a ClickableAnimatedText, which the
            // cast below relies on to attach a ClickedAction.
            selectText.ClassName = typeof(ClickableAnimatedText).FullName;
            selectText.Text = "[A] Select";
            selectText.Position = new Vector2(0f, 0.33f);
            selectText.Size = new Vector2(0.53f, 0.1f);
            selectText.FontScreenHeight = new Vector2(0.045f);
            selectText.FontName = @"UI\ScottsFont";
            selectText.AlignH = Arands.Util.HorizontalAlignment.Right;
            ClickableAnimatedText selectTextObj = selectText.CreateComponent(this) as ClickableAnimatedText;
            selectTextObj.ClickedAction = ForwardClicked;
            selectTextObj.DrawButtonBorder = false;
            AddComponent(selectTextObj);

            // arrows for select text
            AddSprite(@"UI/Arrows", new Vector2(0.0858f, 0.046f), new Vector2(-0.066f, 0.358f), new Vector2(0.5f, 0.5f));

            // change text (part of the select...)
            AddText(@"UI\ScottsFont", "Change", Color.White, new Vector2(0.045f), new Vector2(0f, 0.333f));

            // back text
            selectText = new OverlayTextSettings();
            selectText.Text = "[B] Back";
            selectText.Position = new Vector2(-0.53f, 0.33f);
            selectText.Size = new Vector2(0.4f, 0.1f);
            selectText.FontScreenHeight = new Vector2(0.045f);
            selectText.FontName = @"UI\ScottsFont";
            selectText.AlignH = Arands.Util.HorizontalAlignment.Left;
            Component2DText backText = selectText.CreateComponent(this) as Component2DText;
            AddComponent(backText);

            // Create each option type
            Vector2 pos1 = colOnePos;
            Vector2 pos2 = colTwoPos;

            OverlayTextSettings roundsLabel = new OverlayTextSettings();
            roundsLabel.ClassName = typeof(ClickableAnimatedText).FullName;
            roundsLabel.FontName = @"UI\ScottsFont";
            roundsLabel.Text = "To the Death";
            roundsLabel.Position = pos1;
            roundsLabel.FontScreenHeight = new Vector2(optionMenuFontSize);

            OverlayTextSettings roundsValue = new OverlayTextSettings();
            roundsValue.ClassName = typeof(ClickableAnimatedText).FullName;
            roundsValue.FontName = @"UI\ScottsFont";
            // The value text is read from the stored status once, when the screen is built. After
            // that only HandleOptionChanged rewrites it.
            roundsValue.Text = string.Format("{0} rounds", GameSettings.Instance.Status.DeathMatchRounds);
            roundsValue.Position = pos2;
            roundsValue.Tint = Color.Gold;
            roundsValue.FontScreenHeight = new Vector2(optionMenuFontSize);

            // Each Item pairs a label component with a value component. OnOptionChanged runs when
            // the value is changed and OnItemSelected runs when the row is chosen.
            Item item = new Item();
            item.Text = roundsLabel.Text;
            item.Data = DeathMatchScenarioType.Rounds;
            item.TextObj = roundsLabel.CreateComponent(this) as Component2DText;
            item.OptionObj = roundsValue.CreateComponent(this) as Component2DText;
            (item.TextObj as ClickableAnimatedText).DrawButtonBorder = false;
            (item.OptionObj as ClickableAnimatedText).DrawButtonBorder = false;
            // The settings field is passed by ref, so HandleOptionChanged writes the new round
            // count straight into GameSettings rather than into a local copy.
            item.OnOptionChanged = (i, increment) =>
            {
                HandleOptionChanged(ref GameSettings.Instance.Status.DeathMatchRounds, i, increment, "{0} round{1}");
            };
            item.OnItemSelected = (i) =>
            {
                // Selecting only records which scenario the match uses; the count itself was
                // already written by OnOptionChanged.
                GameSettings.Instance.DeathMatchScenario = DeathMatchScenarioType.Rounds;
            };
            // All three rows share the same LevelSelectDM screen, looked up by name from the
            // engine's screen collection.
            item.TargetState = Engine.Instance.GameScreens.GetScreen<LevelSelectScreen>("LevelSelectDM");
            Items.Add(item);

            pos1 += paddingBetweenItems;
            pos2 += paddingBetweenItems;

            OverlayTextSettings killsLabel = new OverlayTextSettings();
            killsLabel.ClassName = typeof(ClickableAnimatedText).FullName;
            killsLabel.FontName = @"UI\ScottsFont";
            killsLabel.Text = "Frag Race";
            killsLabel.Position = pos1;
            killsLabel.FontScreenHeight = new Vector2(optionMenuFontSize);

            OverlayTextSettings killsValue = new OverlayTextSettings();
            killsValue.ClassName = typeof(ClickableAnimatedText).FullName;
            killsValue.FontName = @"UI\ScottsFont";
            killsValue.Text = string.Format("{0} kills", GameSettings.Instance.Status.DeathMatchKillLimit);
            killsValue.Position = pos2;
            killsValue.Tint = Color.Gold;
            killsValue.FontScreenHeight = new Vector2(optionMenuFontSize);

            item = new Item();
            item.Text = killsLabel.Text;
            item.Data = DeathMatchScenarioType.Rounds;
            item.TextObj = killsLabel.CreateComponent(this) as Component2DText;
            item.OptionObj = killsValue.CreateComponent(this) as Component2DText;
            (item.TextObj as ClickableAnimatedText).DrawButtonBorder = false;
            (item.OptionObj as ClickableAnimatedText).DrawButtonBorder = false;
            item.OnOptionChanged = (i, increment) =>
            {
                // Same stepping as for rounds, writing DeathMatchKillLimit with the kill or kills
                // wording.
                HandleOptionChanged(ref GameSettings.Instance.Status.DeathMatchKillLimit, i, increment, "{0} kill{1}");
            };
            item.OnItemSelected = (i) =>
            {
                GameSettings.Instance.DeathMatchScenario = DeathMatchScenarioType.KillLimit;
            };
            item.TargetState = Engine.Instance.GameScreens.GetScreen<LevelSelectScreen>("LevelSelectDM");
            Items.Add(item);

            pos1 += paddingBetweenItems;
            pos2 += paddingBetweenItems;

            OverlayTextSettings timeLabel = new OverlayTextSettings();
            timeLabel.ClassName = typeof(ClickableAnimatedText).FullName;
            timeLabel.FontName = @"UI\ScottsFont";
            timeLabel.Text = "Time Limit";
            timeLabel.Position = pos1;
            timeLabel.FontScreenHeight = new Vector2(optionMenuFontSize);

            OverlayTextSettings timeValue = new OverlayTextSettings();
            timeValue.ClassName = typeof(ClickableAnimatedText).FullName;
            timeValue.FontName = @"UI\ScottsFont";
            // The second placeholder gets "s" unless the limit is exactly 1, so 1 shows as "1 min"
            // and 5 as "5 mins".
            timeValue.Text = string.Format("{0} min{1}", GameSettings.Instance.Status.DeathMatchTimeLimit, GameSettings.Instance.Status.DeathMatchTimeLimit == 1 ? "" : "s");
            timeValue.Position = pos2;
            timeValue.Tint = Color.Gold;
            timeValue.FontScreenHeight = new Vector2(optionMenuFontSize);

            item = new Item();
            item.Text = timeLabel.Text;
            item.Data = DeathMatchScenarioType.Rounds;
            item.TextObj = timeLabel.CreateComponent(this) as Component2DText;
            item.OptionObj = timeValue.CreateComponent(this) as Component2DText;
            (item.TextObj as ClickableAnimatedText).DrawButtonBorder = false;
            (item.OptionObj as ClickableAnimatedText).DrawButtonBorder = false;
            item.OnOptionChanged = (i, increment) =>
            {
                // Same stepping again for DeathMatchTimeLimit, with the min or mins wording.
                HandleOptionChanged(ref GameSettings.Instance.Status.DeathMatchTimeLimit, i, increment, "{0} min{1}");
            };
            item.OnItemSelected = (i) =>
            {
                GameSettings.Instance.DeathMatchScenario = DeathMatchScenarioType.TimeLimit;
            };
            item.TargetState = Engine.Instance.GameScreens.GetScreen<LevelSelectScreen>("LevelSelectDM");
            Items.Add(item);

            pos1 += paddingBetweenItems;
            pos2 += paddingBetweenItems;

            // base.Initialize is called only after all three rows have been added to Items.
            base.Initialize();
        }

        /// <summary>
        /// Steps a counter by one inside 1 to maxOptionValue with wrap-around, then rewrites the
        /// item's value text. Adding max ± 1 − 1 before the modulus keeps the sum non-negative for
        /// stored values from 1 up. Stepping up from 20 gives 40 % 20 = 0, plus 1 is 1. Stepping
        /// down from 1 gives 19 % 20 = 19, plus 1 is 20. Stepping up from 5 gives 25 % 20 + 1 = 6.
        /// </summary>
        private void HandleOptionChanged(ref int optionValue, Arands.GameState.MenuScreen.Item item, bool increment, string formatText)
        {
            optionValue = optionValue + (maxOptionValue + (increment ? 1 : -1) - 1);
            optionValue = optionValue % maxOptionValue;
            optionValue = optionValue + 1;

            if (optionValue < minOptionValue)
            {
                optionValue = minOptionValue;
            }

            // The second placeholder becomes "s" for any value other than 1, which is why each
            // format string ends with {1}.
            item.OptionObj.Text = string.Format(formatText, optionValue, optionValue == 1 ? "" : "s");
        }

        /// <summary>
        /// Clearing the components and items matters because Initialize appends to Items and adds
        /// new components every time it runs. SelectedId 0 puts the cursor back on the first row.
        /// </summary>
        protected override void OnDeactivate()
        {
            // clear the screen state for the next time the menu is activated...
            Components.Clear();
            Items.Clear();
            StateMachine.Clear();
            IsInitialized = false;
            SelectedId = 0;
            
            base.OnDeactivate();
            // The options are saved after base.OnDeactivate on every deactivation, including any
            // counters the ref callbacks changed.
            MainMenuScreen.SaveOptions();

        }

        private void ForwardClicked(Microsoft.Xna.Framework.Vector2 pos)
        {
        }
    }
}
