using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Arands.Core
{
    public enum TouchStickStyle
    {
        // The centre is where the touch starts and is dragged along when the finger goes past the rim.
        FreeFloating,
        // The centre is where the touch starts.
        Floating,
        // The centre is fixed near the bottom corner.
        Fixed,
        // As Fixed, and the HUD draws the stick even when it is not held.
        DrawOnly,
    }

    /// <summary>
    /// Touch state of the frame and two virtual sticks: a touch starting on the left half of the
    /// screen drives the left (move) stick, one on the right half the right (aim) stick. Positions
    /// are screen pixels; stick directions are unit vectors with Y up. The mouse is a touch.
    /// </summary>
    public static class TouchTwinStick
    {
        public static TouchStickStyle LeftStickStyle, RightStickStyle;
        public static Vector2 leftStartLocation, rightStartLocation;
        public static Vector2 leftStickDirection, rightStickDirection;
        public static float leftStickMagnitude, rightStickMagnitude;
        /// <summary>Areas where a touch does not start the right stick; the HUD refills it.</summary>
        public static List<Rectangle> rightStickStartExcludeRegions = new List<Rectangle>();

        /// <summary>The touches of this frame, read once per frame.</summary>
        public static TouchCollection Touches { get; private set; }
        public static bool UsingLeftStick { get; private set; }
        public static bool UsingRightStick { get; private set; }
        /// <summary>A touch ended this frame; LastTapTime is how long it was held, in seconds.</summary>
        public static bool JustTapped { get; private set; }
        public static double LastTapTime { get; private set; }
        /// <summary>A touch started this frame, at TouchStartPos with id TouchStartId.</summary>
        public static bool JustTouched { get; private set; }
        public static Vector2 TouchStartPos { get; private set; }
        public static int TouchStartId { get; private set; }
        public static int TouchCount { get; private set; }
        public static Vector2 FirstTouch { get; private set; }

        static int leftId = -1, rightId = -1;
        static double time;
        static readonly Dictionary<int, double> pressTimes = new Dictionary<int, double>();

        // MonoGame's desktop build never hands the mouse to TouchPanel, whatever
        // EnableMouseTouchPoint says; its internal AddEvent is what its Windows build calls for that.
        static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        /// <summary>Called from Input.Update with this and the previous frame's mouse.</summary>
        internal static void Update(float dt, MouseState mouse, MouseState oldMouse)
        {
            // Set here, not in a static constructor: it needs the game window, which a use of
            // the stick styles before the game exists would not find.
            TouchPanel.EnableMouseTouchPoint = true;
            time += dt;
            bool down = mouse.LeftButton == ButtonState.Pressed, wasDown = oldMouse.LeftButton == ButtonState.Pressed;
            if (down || wasDown)
            {
                TouchLocationState state = !wasDown ? TouchLocationState.Pressed : down ? TouchLocationState.Moved : TouchLocationState.Released;
                addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
            }
            Touches = TouchPanel.GetState();
            int width = Engine.Instance.ScreenWidth, height = Engine.Instance.ScreenHeight;
            float radius = 0.125f * height;
            JustTapped = JustTouched = false;
            TouchCount = 0;
            bool leftHeld = false, rightHeld = false;

            foreach (TouchLocation touch in Touches)
            {
                if (touch.State == TouchLocationState.Released)
                {
                    JustTapped = true;
                    LastTapTime = pressTimes.TryGetValue(touch.Id, out double start) ? time - start : 0;
                    pressTimes.Remove(touch.Id);
                    continue;
                }
                if (TouchCount++ == 0)
                    FirstTouch = touch.Position;
                bool pressed = touch.State == TouchLocationState.Pressed;
                if (pressed)
                {
                    pressTimes[touch.Id] = time;
                    if (!JustTouched)
                    {
                        JustTouched = true;
                        TouchStartPos = touch.Position;
                        TouchStartId = touch.Id;
                    }
                }

                if (touch.Id == leftId)
                    leftHeld = true;
                else if (touch.Id == rightId)
                    rightHeld = true;
                else if (pressed && leftId < 0 && touch.Position.X < width / 2)
                {
                    leftId = touch.Id;
                    leftHeld = true;
                    if (LeftStickStyle == TouchStickStyle.FreeFloating || LeftStickStyle == TouchStickStyle.Floating)
                        leftStartLocation = touch.Position;
                }
                else if (pressed && rightId < 0 && touch.Position.X >= width / 2 && !Excluded(touch.Position))
                {
                    rightId = touch.Id;
                    rightHeld = true;
                    if (RightStickStyle == TouchStickStyle.FreeFloating || RightStickStyle == TouchStickStyle.Floating)
                        rightStartLocation = touch.Position;
                }
                else
                    continue;

                if (touch.Id == leftId)
                    Steer(touch.Position, LeftStickStyle, radius, ref leftStartLocation, out leftStickDirection, out leftStickMagnitude);
                else
                    Steer(touch.Position, RightStickStyle, radius, ref rightStartLocation, out rightStickDirection, out rightStickMagnitude);
            }

            // A stick that is not held rests at its fixed place, where DrawOnly shows it.
            Vector2 corner = new Vector2(1.6f * radius, height - 1.6f * radius);
            if (!leftHeld)
            {
                leftId = -1;
                leftStartLocation = corner;
                leftStickDirection = Vector2.Zero;
                leftStickMagnitude = 0;
            }
            if (!rightHeld)
            {
                rightId = -1;
                rightStartLocation = new Vector2(width - corner.X, corner.Y);
                rightStickDirection = Vector2.Zero;
                rightStickMagnitude = 0;
            }
            UsingLeftStick = leftHeld;
            UsingRightStick = rightHeld;
        }

        static bool Excluded(Vector2 pos)
        {
            foreach (Rectangle r in rightStickStartExcludeRegions)
                if (r.Contains(pos))
                    return true;
            return false;
        }

        static void Steer(Vector2 pos, TouchStickStyle style, float radius, ref Vector2 centre, out Vector2 direction, out float magnitude)
        {
            Vector2 d = pos - centre;
            float length = d.Length();
            if (style == TouchStickStyle.FreeFloating && length > radius)
            {
                centre += d * (1 - radius / length);
                length = radius;
            }
            direction = length > 0 ? Vector2.Normalize(new Vector2(d.X, -d.Y)) : Vector2.Zero;
            magnitude = Math.Min(1, length / radius);
        }

        /// <summary>A touch that started this frame inside r: its id and position.</summary>
        public static bool TryGetTouch(Rectangle r, ref int index, ref Vector2 pos)
        {
            foreach (TouchLocation touch in Touches)
                if (touch.State == TouchLocationState.Pressed && r.Contains(touch.Position))
                {
                    index = touch.Id;
                    pos = touch.Position;
                    return true;
                }
            return false;
        }

        /// <summary>Position of the touch with this id while it is held.</summary>
        public static bool TryGetTouchPos(int id, ref Vector2 pos)
        {
            foreach (TouchLocation touch in Touches)
                if (touch.Id == id && touch.State != TouchLocationState.Released)
                {
                    pos = touch.Position;
                    return true;
                }
            return false;
        }
    }
}
