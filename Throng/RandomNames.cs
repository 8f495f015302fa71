using System;

namespace Throng
{
    /// <summary>
    /// Names for profiles created before the player has entered one.
    /// </summary>
    public static class RandomNames
    {
        static readonly string[] names =
        {
            "Blobby", "Zapper", "Rollo", "Bouncer", "Squish", "Orbit", "Pebble", "Nova",
            "Wobble", "Sprocket", "Fizz", "Boomer"
        };

        static readonly Random rnd = new Random();

        public static string GetRandomName()
        {
            return names[rnd.Next(names.Length)];
        }
    }
}
