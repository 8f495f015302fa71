/*
 * Samples the keyboard, the mouse, four game pads and the touch twin-stick once per frame, and
 * answers button queries against the current and previous samples. Every physical button is packed
 * into one int range, so a mapped id can bind keys, the mouse and buttons on specific pads in a
 * single array. "Just down" and "just up" compare this frame with the previous one. Update must
 * run once per frame, before any query, because it moves the current state into the old state; it
 * also tracks the device used last and decays pad vibration.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Arands.Core
{
    /// <summary>
    /// A physical button. Keyboard keys keep their Keys value, mouse buttons start at 256, and a
    /// pad button is 512 + 32 * pad + the bit number of its XNA Buttons flag.
    /// </summary>
    public enum ButtonGeneric
    {
        // Android's Back key; on the desktop that is Escape.
        Back = (int)Keys.Escape,
        Tab = (int)Keys.Tab,
        Enter = (int)Keys.Enter,
        Space = (int)Keys.Space,
        Left = (int)Keys.Left,
        Up = (int)Keys.Up,
        Right = (int)Keys.Right,
        Down = (int)Keys.Down,
        D1 = (int)Keys.D1,
        D2 = (int)Keys.D2,
        D3 = (int)Keys.D3,
        E = (int)Keys.E,
        R = (int)Keys.R,
        NumPad0 = (int)Keys.NumPad0,
        RightShift = (int)Keys.RightShift,
        MouseLeft = 256,
        // Left stick press on pad 0 (Buttons.LeftStick is bit 6).
        LeftStick = 512 + 6,
    }

    /// <summary>Pad buttons, with the values of XNA's Buttons flags.</summary>
    public enum GamePadButton
    {
        DPadUp = (int)Buttons.DPadUp,
        DPadDown = (int)Buttons.DPadDown,
        DPadLeft = (int)Buttons.DPadLeft,
        DPadRight = (int)Buttons.DPadRight,
        Start = (int)Buttons.Start,
        Back = (int)Buttons.Back,
        LeftShoulder = (int)Buttons.LeftShoulder,
        RightShoulder = (int)Buttons.RightShoulder,
        A = (int)Buttons.A,
        B = (int)Buttons.B,
        X = (int)Buttons.X,
        Y = (int)Buttons.Y,
        LeftTrigger = (int)Buttons.LeftTrigger,
        RightTrigger = (int)Buttons.RightTrigger,
        LeftThumbstickUp = (int)Buttons.LeftThumbstickUp,
        LeftThumbstickDown = (int)Buttons.LeftThumbstickDown,
        LeftThumbstickLeft = (int)Buttons.LeftThumbstickLeft,
        LeftThumbstickRight = (int)Buttons.LeftThumbstickRight,
    }

    /// <summary>
    /// Keyboard, mouse, pad and touch input, read once per frame. Mapped buttons are ids bound to
    /// lists of physical buttons in ButtonMappings: the menu buttons of ButtonID are bound here,
    /// players bind their own ids.
    /// </summary>
    public static class Input
    {
        /// <summary>The menu buttons; the values are their mapped ids.</summary>
        public enum ButtonID
        {
            Action = 0,
            Cancel = 1,
            Start = 7,
        }

        /// <summary>
        /// Values below 256 are keyboard Keys and 256 to 511 the mouse; from 512 up, each pad takes
        /// 32 values, so pad 3 ends at 639.
        /// </summary>
        const int MouseFirst = 256, PadFirst = 512;

        public static bool Enabled = true;
        public static bool UseControllers = true;
        public static bool VibrationEnabled = true;
        /// <summary>Controller of the last input: a pad number, 8 for keyboard and mouse, 0 for touch.</summary>
        public static int lastPlayerId;
        /// <summary>
        /// Vibration strength per pad; callers set it, and Update sends it to the pad and lowers it
        /// by 4 per second, so 1 fades to 0 in 0.25 s.
        /// </summary>
        public static float[] PadVibrate = new float[4];
        public static event Action<int> PadDisconnected;

        /// <summary>
        /// The pad buttons are bound on all four pads, so any pad can drive the menus; Action, for
        /// example, is Enter and Space followed by A on pads 0 to 3.
        /// </summary>
        public static Dictionary<int, ButtonGeneric[]> ButtonMappings = new Dictionary<int, ButtonGeneric[]>
        {
            { (int)ButtonID.Action, MenuButtons(new[] { ButtonGeneric.Enter, ButtonGeneric.Space }, GamePadButton.A) },
            { (int)ButtonID.Cancel, MenuButtons(new[] { ButtonGeneric.Back }, GamePadButton.B, GamePadButton.Back) },
            { (int)ButtonID.Start, MenuButtons(new[] { ButtonGeneric.Tab }, GamePadButton.Start, GamePadButton.Y) },
        };

        static KeyboardState keys, oldKeys;
        static MouseState mouse, oldMouse;
        static GamePadState[] pads = new GamePadState[4], oldPads = new GamePadState[4];

        public static int MouseX { get { return mouse.X; } }
        public static int MouseY { get { return mouse.Y; } }
        public static int MouseDX { get { return mouse.X - oldMouse.X; } }
        public static int MouseDY { get { return mouse.Y - oldMouse.Y; } }

        static ButtonGeneric[] MenuButtons(ButtonGeneric[] keyButtons, params GamePadButton[] padButtons)
        {
            // Keys come first, then the given pad buttons for pad 0, pad 1 and so on.
            List<ButtonGeneric> list = new List<ButtonGeneric>(keyButtons);
            for (int pad = 0; pad < 4; pad++)
                foreach (GamePadButton b in padButtons)
                    list.Add(PadButtonToGeneric(pad, b));
            return list.ToArray();
        }

        /// <summary>
        /// The library is bound by this name on the first call, so Update needs SDL2's shared
        /// library under that name.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        static extern uint SDL_GetMouseState(out int x, out int y);

        public static ButtonGeneric PadButtonToGeneric(int controller, GamePadButton b)
        {
            // Log2 of the single-bit flag gives its bit number; LeftStick, bit 6, on pad 2 gives
            // 512 + 64 + 6 = 582.
            return (ButtonGeneric)(PadFirst + 32 * controller + BitOperations.Log2((uint)b));
        }

        public static void Update(float dt)
        {
            // Saving the previous state before sampling is what makes the just-down and just-up
            // queries work; the pad states are copied into the separate old array.
            oldKeys = keys;
            oldMouse = mouse;
            Array.Copy(pads, oldPads, pads.Length);
            if (Enabled)
            {
                keys = Keyboard.GetState();
                // MonoGame reads the position from SDL's global mouse state, which X11 leaves stale
                // while a button is held; SDL's own window state follows the drag.
                mouse = Mouse.GetState();
                SDL_GetMouseState(out int x, out int y);
                // Only x and y come from SDL; the buttons and wheel are kept from MonoGame's
                // state.
                mouse = new MouseState(x, y, mouse.ScrollWheelValue, mouse.LeftButton, mouse.MiddleButton, mouse.RightButton, mouse.XButton1, mouse.XButton2);
                if (UseControllers)
                    for (int i = 0; i < pads.Length; i++)
                        pads[i] = GamePad.GetState(i);
            }
            else
            {
                // When disabled, every button reads released, so held buttons fire just-up once;
                // the mouse keeps its position, so MouseDX and MouseDY read 0.
                keys = default(KeyboardState);
                mouse = new MouseState(mouse.X, mouse.Y, mouse.ScrollWheelValue, ButtonState.Released,
                    ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
                // Cleared pads read as disconnected; the Enabled check below keeps this from
                // raising PadDisconnected.
                Array.Clear(pads);
            }

            // Only a rise in the number of pressed keys counts, so releasing a key does not switch
            // to the keyboard.
            if (keys.GetPressedKeyCount() > oldKeys.GetPressedKeyCount())
                lastPlayerId = 8;
            for (int i = 0; i < pads.Length; i++)
            {
                // Any change, press or release, marks that pad; when several pads change, the
                // highest-numbered wins, and a touch below overrides them all.
                if (pads[i].IsConnected && pads[i].Buttons != oldPads[i].Buttons)
                    lastPlayerId = i;
                if (oldPads[i].IsConnected && !pads[i].IsConnected && Enabled && PadDisconnected != null)
                    PadDisconnected(i);
                if (UseControllers && pads[i].IsConnected)
                    GamePad.SetVibration(i, VibrationEnabled ? PadVibrate[i] : 0, VibrationEnabled ? PadVibrate[i] : 0);
                // Vibration decays even while the pad is disconnected.
                PadVibrate[i] = Math.Max(0, PadVibrate[i] - 4 * dt);
            }

            // The touch sticks are driven from the same mouse samples.
            TouchTwinStick.Update(dt, mouse, oldMouse);
            if (TouchTwinStick.JustTouched)
                lastPlayerId = 0;
        }

        static bool IsDown(ButtonGeneric b, KeyboardState k, MouseState m, GamePadState[] p)
        {
            int v = (int)b;
            // Any value from 256 to 511 reads only the left mouse button.
            if (v < MouseFirst)
                return k.IsKeyDown((Keys)v);
            if (v < PadFirst)
                return m.LeftButton == ButtonState.Pressed;
            v -= PadFirst;
            // Decodes the value: 582 becomes 70, which is pad 70 / 32 = 2, bit 70 % 32 = 6.
            return p[v / 32].IsButtonDown((Buttons)(1 << (v % 32)));
        }

        static bool MappedDown(int id, KeyboardState k, MouseState m, GamePadState[] p)
        {
            // An unknown id is never down; any single bound button is enough.
            if (ButtonMappings.TryGetValue(id, out ButtonGeneric[] buttons))
                foreach (ButtonGeneric b in buttons)
                    if (IsDown(b, k, m, p))
                        return true;
            return false;
        }

        public static bool KeyDown(Keys k)
        {
            return keys.IsKeyDown(k);
        }

        public static bool ButtonDownGeneric(ButtonGeneric b)
        {
            return IsDown(b, keys, mouse, pads);
        }

        public static bool ButtonJustDownGeneric(ButtonGeneric b)
        {
            return IsDown(b, keys, mouse, pads) && !IsDown(b, oldKeys, oldMouse, oldPads);
        }

        /// <summary>True every frame the button is held.</summary>
        public static bool ButtonDownMapped(int b)
        {
            return MappedDown(b, keys, mouse, pads);
        }

        public static bool ButtonJustDownMapped(int b)
        {
            // Compares the mapping as a whole: with two keys bound, pressing the second while the
            // first is held is not just-down.
            return MappedDown(b, keys, mouse, pads) && !MappedDown(b, oldKeys, oldMouse, oldPads);
        }

        public static bool ButtonJustUpMapped(int b)
        {
            return !MappedDown(b, keys, mouse, pads) && MappedDown(b, oldKeys, oldMouse, oldPads);
        }

        public static bool ButtonDownMapped(ButtonID b)
        {
            return ButtonDownMapped((int)b);
        }

        public static bool ButtonJustDownMapped(ButtonID b)
        {
            return ButtonJustDownMapped((int)b);
        }

        // An XNA pad button on any pad; Back is also the Escape key (Android's Back).
        static bool XnaDown(Buttons b, KeyboardState k, GamePadState[] p)
        {
            if (b == Buttons.Back && k.IsKeyDown(Keys.Escape))
                return true;
            // Checks all four pads, whatever the caller's pad.
            foreach (GamePadState pad in p)
                if (pad.IsButtonDown(b))
                    return true;
            return false;
        }

        public static bool ButtonDownMapped(Buttons b)
        {
            return XnaDown(b, keys, pads);
        }

        public static bool ButtonJustDownMapped(Buttons b)
        {
            return XnaDown(b, keys, pads) && !XnaDown(b, oldKeys, oldPads);
        }

        /// <summary>Pad stick, or the left touch stick while it is held (Y up).</summary>
        public static Vector2 PadThumbStickLeft(int c)
        {
            // The touch stick takes priority over every pad, whatever c is; c of 4 or more gives
            // zero, and a negative c throws.
            if (TouchTwinStick.UsingLeftStick)
                return TouchTwinStick.leftStickDirection * TouchTwinStick.leftStickMagnitude;
            return c < pads.Length ? pads[c].ThumbSticks.Left : Vector2.Zero;
        }

        public static Vector2 PadThumbStickRight(int c)
        {
            if (TouchTwinStick.UsingRightStick)
                return TouchTwinStick.rightStickDirection * TouchTwinStick.rightStickMagnitude;
            return c < pads.Length ? pads[c].ThumbSticks.Right : Vector2.Zero;
        }
    }
}
