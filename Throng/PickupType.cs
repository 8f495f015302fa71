namespace Throng
{
    /// <summary>
    /// What a pickup gives. The first five refill the weapon whose settings name the same type;
    /// HitPoints heals; ThrusterBoost and Shield are timed effects handled by the player.
    /// </summary>
    public enum PickupType
    {
        Bullets,
        HeatSeeker,
        SpecialBomb,
        Shotgun,
        Lazor,
        HitPoints,
        ThrusterBoost,
        Shield
    }
}
