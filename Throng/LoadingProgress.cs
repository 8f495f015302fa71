/*
 * Smooths a loading bar: LogProgress sets the allowed range, and each Update advances Position
 * toward the top of that range while clamping it inside.
 */
using System;
using Microsoft.Xna.Framework;

namespace Throng
{
    public static class LoadingProgress
    {
        public static float Position { get; private set; }
        public static float CurrentMax { get { return maxProgress; } }

        static float minSpeed = 1f / 30f;
        static float maxSpeed = 1f;
        static float currentSpeed = minSpeed;

        static float minProgress = 0f;
        static float maxProgress = 0f;

        public static void Start()
        {
            Position = 0;
            minProgress = 0;
            maxProgress = 0;
        }

        public static void Update(float dt)
        {
            Position = Math.Min(maxProgress, Math.Max(minProgress, Position + currentSpeed * dt));
            // Speed eases from 1/30 to 1 as Position moves a unit past minProgress; 0.5 past, it
            // is about 0.52.
            currentSpeed = MathHelper.SmoothStep(minSpeed, maxSpeed, Position - minProgress);
        }
        
        public static void LogProgress(float min, float max)
        {
            minProgress = MathHelper.Clamp(min, 0f, 1f);
            maxProgress = MathHelper.Clamp(max, 0f, 1f);
            maxProgress = Math.Max(maxProgress, minProgress);
            // A zero step only clamps Position into the new range.
            Update(0);
        }

    }
}
