/*
 * Enumerates the advertising sources the game can select between.
 */
namespace Throng {
public enum AdProvider
{
    AdMob,
    RevMob,
    Inneractive,
    AdBuddiz,
    House
}
}
