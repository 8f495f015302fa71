/*
 * Runs a menu screen whose items are states of a finite-state machine, so entering an item's state
 * highlights its text and leaving it removes the highlight. Initialize collects items from the
 * layout, registers each with the state machine and its click handlers, then selects SelectedId
 * clamped into range. Each Update shows or hides the options, then does exactly one of: advance
 * the transition out, advance the transition in, or handle input. Input and clicks count only
 * while AcceptsInput holds; choosing an item plays the forward sound, calls OnItemSelected, then
 * activates TargetState.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Arands.GameState
{
    using Arands.Core;
    using Arands.Fsm;

    /// <summary>
    /// A screen of menu items. Items are added in code before base.Initialize, or come from the
    /// layout: each text component named "MenuItem..." is an item, in layout order, and one named
    /// the same plus "_Option" is its option text. While the menu is on top and not in a
    /// transition, up/down selects, left/right changes the option, the Action button (or a click
    /// on the item) selects it and Cancel navigates back. Activation runs a transition in over
    /// TransitionTime, a timed Deactivate a transition out; both fade the item texts.
    /// </summary>
    public class MenuScreen : GameScreen
    {
        public class Item : FState
        {
            public object Data;
            public string Text;
            /// <summary>The option text is shown only while the item is selected.</summary>
            public bool HideUnselectedOption = true;
            public Action<Item> OnItemSelected;
            public Action<Item, bool> OnOptionChanged;
            public Component2DText TextObj;
            public Component2DText OptionObj;
            /// <summary>Activated after OnItemSelected.</summary>
            public GameScreen TargetState;

            public override void OnEnter(FState lastState)
            {
                base.OnEnter(lastState);
                Highlight(true);
            }

            public override void OnExit(FState newState)
            {
                base.OnExit(newState);
                Highlight(false);
            }

            void Highlight(bool on)
            {
                // Only AnimatedText shows a highlight; other text types are left unchanged.
                AnimatedText text = TextObj as AnimatedText;
                if (text != null)
                    text.Highlighted = on;
            }
        }

        /// <summary>
        /// -1 means no transition in is running; 0 or more is the seconds since it started.
        /// </summary>
        float transitionTimer = -1;
        bool transitionForwards;

        public int SelectedId;
        public bool HandleInput = true;
        public string SfxItemChanged, SfxOptionChanged, SfxScreenBack, SfxScreenForward;
        public List<Item> Items { get; } = new List<Item>();
        public FSMachine StateMachine { get; } = new FSMachine();

        /// <summary>The clickable component being pressed, or null.</summary>
        protected Component CurrentClickable
        {
            get
            {
                foreach (Component c in Components)
                {
                    ClickableSprite s = c as ClickableSprite;
                    ClickableAnimatedText t = c as ClickableAnimatedText;
                    // The first pressed component in component order wins.
                    if ((s != null && s.click.Pressed) || (t != null && t.click.Pressed))
                        return c;
                }
                return null;
            }
        }

        /// <summary>The item whose text component has that name, or null.</summary>
        protected Item GetMenuItem(string name)
        {
            return Items.Find(i => i.TextObj != null && i.TextObj.Name == name);
        }

        protected Item GetMenuItemEndsWith(string name)
        {
            // When several names share the ending, the first item in list order is returned.
            return Items.Find(i => i.TextObj != null && i.TextObj.Name.EndsWith(name));
        }

        public override void Initialize()
        {
            base.Initialize();

            foreach (Component c in DefaultComponents)
            {
                Component2DText text = c as Component2DText;
                // Skips option texts and texts already given to an item in code; OptionObj may be
                // null, which every later use allows.
                if (text != null && text.Name.StartsWith("MenuItem") && !text.Name.EndsWith("_Option")
                    && Items.Find(i => i.TextObj == text) == null)
                {
                    Items.Add(new Item { TextObj = text, OptionObj = Get<Component2DText>(text.Name + "_Option") });
                }
            }

            foreach (Item item in Items)
            {
                // Skipping items already in the machine keeps a repeated Initialize from adding
                // states and click handlers twice.
                if (StateMachine.States.Contains(item))
                    continue;
                StateMachine.AddState(item);
                // Each loop pass captures its own item, so every handler acts on the item it was
                // registered for.
                Register(item.TextObj, p => ItemClicked(item));
                Register(item.OptionObj, p => ChangeOption(item, true));
            }
            if (Items.Count > 0)
                Select(Math.Max(0, Math.Min(SelectedId, Items.Count - 1)), false);
        }

        void Register(Component2DText text, Action<Vector2> clicked)
        {
            if (text == null)
                return;
            AddComponent(text);
            if (!text.IsInitialized)
                text.Initialize();
            ClickableAnimatedText button = text as ClickableAnimatedText;
            if (button != null)
                button.ClickedAction += clicked;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            TransitionIn(true);
        }

        public virtual void TransitionIn(bool forwards)
        {
            transitionForwards = forwards;
            // A set skipTransitionIn starts the timer at the end, so the next Update completes it
            // at once; the flag is reset so it affects only this activation.
            transitionTimer = skipTransitionIn ? TransitionTime : 0;
            skipTransitionIn = false;
            // The screen may be drawn before its next update.
            UpdateTransitionIn(transitionTimer > 0 ? 1 : 0, forwards);
        }

        public virtual void UpdateTransitionIn(float amount, bool forwards)
        {
            // amount 0 to 1 maps to alpha 0 to 255; 0.5 gives 127, since the cast truncates 127.5.
            SetItemAlpha((byte)(255 * amount));
        }

        public virtual void UpdateTransitionOut(float amount, bool forwards)
        {
            SetItemAlpha((byte)(255 * (1 - amount)));
        }

        protected virtual void OnTransitionInComplete()
        {
        }

        void SetItemAlpha(byte alpha)
        {
            foreach (Item item in Items)
            {
                if (item.TextObj != null)
                    item.TextObj.Alpha = alpha;
                if (item.OptionObj != null)
                    item.OptionObj.Alpha = alpha;
            }
        }

        public override void Update()
        {
            base.Update();

            // An option stays visible only on the item at SelectedId.
            for (int i = 0; i < Items.Count; i++)
                if (Items[i].HideUnselectedOption && Items[i].OptionObj != null)
                    Items[i].OptionObj.Visible = i == SelectedId;

            // The transition out takes precedence and blocks input until deactivation ends.
            if (IsDeactivating)
            {
                UpdateTransitionOut(DeactivateAmount, true);
            }
            else if (transitionTimer >= 0)
            {
                transitionTimer += Engine.Instance.TimeDelta;
                // With TransitionTime 0.5, a timer of 0.2 gives 0.4; a zero TransitionTime
                // finishes on the first Update.
                float amount = TransitionTime > 0 ? Math.Min(1, transitionTimer / TransitionTime) : 1;
                UpdateTransitionIn(amount, transitionForwards);
                if (amount >= 1)
                {
                    // The timer is reset before the callback, so an override may start another
                    // transition.
                    transitionTimer = -1;
                    OnTransitionInComplete();
                }
            }
            else if (AcceptsInput)
            {
                if (Input.ButtonJustDownGeneric(ButtonGeneric.Up))
                    Select((SelectedId + Items.Count - 1) % Items.Count, true);
                else if (Input.ButtonJustDownGeneric(ButtonGeneric.Down))
                    Select((SelectedId + 1) % Items.Count, true);
                else if (Input.ButtonJustDownGeneric(ButtonGeneric.Left) || Input.ButtonJustDownGeneric(ButtonGeneric.Right))
                    ChangeOption(Items[SelectedId], Input.ButtonJustDownGeneric(ButtonGeneric.Right));
                else if (Input.ButtonJustDownMapped(Input.ButtonID.Action))
                    Choose(Items[SelectedId]);
                else if (Input.ButtonJustDownMapped(Input.ButtonID.Cancel))
                {
                    PlaySfx(SfxScreenBack);
                    NavigateBack();
                }
            }
        }

        bool AcceptsInput
        {
            get
            {
                // The PeekState check lets only the top screen react, so a covered menu ignores
                // keys and clicks.
                return HandleInput && Items.Count > 0 && transitionTimer < 0 && !IsDeactivating
                    && SelectedId >= 0 && SelectedId < Items.Count && Engine.Instance.GameScreens.PeekState() == this;
            }
        }

        void Select(int id, bool sound)
        {
            if (sound && id != SelectedId)
                PlaySfx(SfxItemChanged);
            SelectedId = id;
            // The same index goes to the state machine, whose states Initialize added in Items
            // order.
            StateMachine.SetState(id);
        }

        void ItemClicked(Item item)
        {
            if (!AcceptsInput)
                return;
            // A click selects the item silently, then chooses it.
            Select(Items.IndexOf(item), false);
            Choose(item);
        }

        void ChangeOption(Item item, bool increment)
        {
            // Items without an option handler ignore left, right and option clicks, and play no
            // sound.
            if (item.OnOptionChanged == null || !AcceptsInput)
                return;
            PlaySfx(SfxOptionChanged);
            item.OnOptionChanged(item, increment);
        }

        void Choose(Item item)
        {
            // The forward sound plays even when the item has neither a callback nor a target.
            PlaySfx(SfxScreenForward);
            if (item.OnItemSelected != null)
                item.OnItemSelected(item);
            if (item.TargetState != null)
                item.TargetState.Activate();
        }

        static void PlaySfx(string name)
        {
            // A null or empty name plays nothing.
            if (!string.IsNullOrEmpty(name))
                Engine.Instance.Audio.Play(name);
        }
    }
}
